/*
 * Tests PageBase's static user and role helpers, and LogUtility's exception text. Before each role
 * check, SignIn installs a bare HttpContext for one user name. The helpers answer -1 when no role
 * matches.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Web;
using Dalravik.Framework.Utility;
using Xunit;

namespace Dalravik.Web.Tests
{
    /// <summary>
    /// PageBase's role checks as a page calls them, with the users of App_Data/UserRole.xml:
    /// admin holds role 1000, alice role 2.
    /// </summary>
    public class PageBaseTests
    {
        private static void SignIn(string userName)
        {
            HttpContext.Current = new HttpContext(new HttpRequest("x.aspx", "http://localhost/x.aspx", ""), new HttpResponse(new StringWriter()));
            // The principal's role list stays empty, so any role the helpers report must come from
            // the roles file.
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(userName), new string[0]);
        }

        [Fact]
        public void UserGetsTheRolesTheyHold()
        {
            SignIn("alice");
            Assert.Equal(0, PageBase.HasRole(2));
            Assert.Equal(-1, PageBase.HasRole(3));
            // Alice holds only role 2, which sits at index 1 of { 3, 2 }, so the answer is 1.
            // Neither role in { 3, 1000 } matches, so that answer is -1.
            Assert.Equal(1, PageBase.HasRole(new int[] { 3, 2 }));
            Assert.Equal(-1, PageBase.HasRole(new int[] { 3, 1000 }));
            Assert.Equal(0, PageBase.IsSystemUser(2));
            Assert.False(PageBase.IsAdmin());
            Assert.True(PageBase.IsAuthenticated());
            Assert.Equal("alice", PageBase.CurrUserName());
        }

        [Fact]
        public void AdminHoldsEveryRoleButIsSystemUserOnlyForTheirOwn()
        {
            SignIn("admin");
            Assert.True(PageBase.IsAdmin());
            // Admin is listed only with role 1000, yet gets 0 for role 2 and for { 3 }.
            // IsSystemUser gives 0 only for the listed 1000 and -1 for 2.
            Assert.Equal(0, PageBase.HasRole(2));
            Assert.Equal(0, PageBase.HasRole(new int[] { 3 }));
            Assert.Equal(0, PageBase.IsSystemUser(1000));
            Assert.Equal(-1, PageBase.IsSystemUser(2));
        }

        [Fact]
        public void AnonymousRequestHoldsNoRole()
        {
            // With an empty name, GenericIdentity reports itself unauthenticated. The checks below
            // read that as holding no role and having an empty user name.
            SignIn("");
            Assert.Equal(-1, PageBase.HasRole(2));
            Assert.Equal(-1, PageBase.HasRole(new int[] { 2 }));
            Assert.Equal(-1, PageBase.IsSystemUser(2));
            Assert.False(PageBase.IsAdmin());
            Assert.False(PageBase.IsAuthenticated());
            Assert.Equal("", PageBase.CurrUserName());
        }

        [Fact]
        public void ExceptionMessageHoldsTheInnerException()
        {
            Exception caught = null;
            try
            {
                // Thrown rather than only constructed, so the outer exception gets a stack trace
                // for the check below.
                throw new InvalidOperationException("outer", new ArgumentException("inner"));
            }
            catch (Exception e)
            {
                caught = e;
            }
            string message = LogUtility.BuildExceptionMessage(caught);
            Assert.Contains("System.InvalidOperationException: outer", message);
            Assert.Contains(caught.StackTrace, message);
            Assert.Contains("System.ArgumentException: inner", message);
        }
    }
}
