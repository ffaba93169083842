/*
 * Base page that sends any request without a login to the forms login page, and logs unhandled
 * page errors through NLog. It also offers static helpers that read the current user from
 * HttpContext and ask RoleService about roles. Each role check gets a new RoleService from
 * ServiceFactory. HasRole calls IsAdmin first, so a user holding role 1000 or 1001 gets 0 without
 * a lookup for the role asked about.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Dalravik.Framework.Service;
using Dalravik.Data.Service;
using NLog;
using Dalravik.Framework.Utility;
namespace Dalravik.Web
{
    public class PageBase : Page
    {
        /// <summary>
        /// One static logger, shared by every page that derives from PageBase.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
        protected override void OnError(EventArgs e)
        {
            // Server.GetLastError gives the exception for the current request; it is logged before
            // base.OnError so the normal error handling still runs afterwards.
            logger.Error(LogUtility.BuildExceptionMessage(Server.GetLastError()));
            base.OnError(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Any file path containing "Login.aspx" is let through without a login, so the login
            // page itself doesn't loop back on its own redirect; extra path info doesn't count.
            if (HttpContext.Current.User.Identity.IsAuthenticated == false && Request.FilePath.IndexOf("Login.aspx") < 0)
            {
                // RedirectToLoginPage does not end the response, so it is ended here and the page
                // is neither loaded nor rendered.
                FormsAuthentication.RedirectToLoginPage();
                Response.End();
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Returns 0 for an admin without checking roleid, -1 for an anonymous user, and otherwise
        /// whatever RoleService returns; IsAdmin counts any result above -1 as holding the role.
        /// </summary>
        public static int HasRole(int roleid)
        {
            if (IsAdmin())
            {
                return 0;
            }
            if (HttpContext.Current.User.Identity.IsAuthenticated)
            {
                RoleService roleser = ServiceFactory.CreateService<RoleService>();
                return roleser.HasRole(HttpContext.Current.User.Identity.Name, roleid);
            }
            return -1;
        }

        /// <summary>
        /// Same lookup as HasRole but with no admin shortcut, so an admin who lacks roleID gets
        /// RoleService's own answer.
        /// </summary>
        public static int IsSystemUser(int roleID)
        {
            if (HttpContext.Current.User.Identity.IsAuthenticated)
            {
                RoleService roleser = ServiceFactory.CreateService<RoleService>();
                return roleser.HasRole(HttpContext.Current.User.Identity.Name, roleID);
            }
            return -1;
        }
        /// <summary>
        /// 用户角色
        /// </summary>
        /// <param name="roleid">角色id数组</param>
        /// <returns></returns>
        public static int HasRole(int[] roleid)
        {
            // Same order as the single-id form: admin first, then anonymous, then one RoleService
            // call with the whole array.
            if (IsAdmin())
            {
                return 0;
            }
            if (HttpContext.Current.User.Identity.IsAuthenticated)
            {
                RoleService roleser = ServiceFactory.CreateService<RoleService>();
                return roleser.HasRole(HttpContext.Current.User.Identity.Name, roleid);
            }
            return -1;
        }
        public static bool IsAdmin()
        {
            if (HttpContext.Current.User.Identity.IsAuthenticated)
            {
                RoleService roleser = ServiceFactory.CreateService<RoleService>();
                // Because || short-circuits, role 1001 is only looked up when the check for 1000
                // returns -1, so this makes one or two service calls.
                if (roleser.HasRole(HttpContext.Current.User.Identity.Name, 1000) > -1 || roleser.HasRole(HttpContext.Current.User.Identity.Name, 1001) > -1)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        public static bool IsAuthenticated()
        {
            return HttpContext.Current.User.Identity.IsAuthenticated;
        }
        public static string CurrUserName()
        {
            if (HttpContext.Current.User.Identity.IsAuthenticated)
            {
                return HttpContext.Current.User.Identity.Name;
            }
            // Anonymous users get an empty string, not null.
            return "";
        }
    }
}
