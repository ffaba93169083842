/*
 * Runs the example site end to end. Site is an xUnit class fixture shared by all SiteTests: it
 * copies example/ into a fresh temp directory, adds a page that throws, and starts
 * example/start.sh on a free loopback port. Dispose stops that server and deletes the copy. Client
 * logs in through the real login form, and Post replays a form together with its hidden fields.
 * With these, the tests drive logins, pager commands and export the way a browser does, then check
 * the HTML, headers or error log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Dalravik.Web.Tests
{
    /// <summary>
    /// A copy of example/, with a page that throws, served by example/start.sh on a free port.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// A random name that does not exist yet, so the cp -r below creates it as the copy instead
        /// of nesting example inside it.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public readonly Uri Address;
        private readonly Process server;

        public Site()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' directory to the first directory holding
            // example/start.sh. TrimEnd makes GetDirectoryName drop the last folder rather than
            // only the trailing slash.
            while (!File.Exists(Path.Combine(repo, "example", "start.sh")))
            {
                repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            }
            Process.Start("cp", "-r \"" + Path.Combine(repo, "example") + "\" \"" + Root + "\"").WaitForExit();
            // A page on PageBase whose load throws an exception with an inner one, for
            // PageErrorIsLogged to find in the log.
            File.WriteAllText(Path.Combine(Root, "Throw.aspx"), "<%@ Page Language=\"C#\" Inherits=\"Dalravik.Web.PageBase\" %>\n"
                + "<script runat=\"server\">protected void Page_Load(object s, EventArgs e) { throw new InvalidOperationException(\"outer\", new ArgumentException(\"inner\")); }</script>\n");
            // Port 0 lets the system pick a free port. The listener stops at once so the server
            // can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Address = new Uri("http://127.0.0.1:" + port + "/");
            server = Process.Start("bash", "\"" + Path.Combine(repo, "example", "start.sh") + "\" " + port + " \"" + Root + "\"");
            // Polls once a second, up to 180 tries, and stops early when the server process exits
            // or Login.aspx answers 200. A refused connection surfaces through Result as an
            // AggregateException and is retried. The constructor returns either way.
            for (int tries = 0; tries < 180 && !server.HasExited; tries++)
            {
                try
                {
                    if (new HttpClient().GetAsync(new Uri(Address, "Login.aspx")).Result.StatusCode == HttpStatusCode.OK)
                    {
                        break;
                    }
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// A client whose cookies say it has logged in as userName, or an anonymous one for null.
        /// </summary>
        public HttpClient Client(string userName)
        {
            // Redirects are not followed, so tests see the 302 and its Location. The cookie
            // container keeps the login cookie for later requests.
            HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = Address };
            if (userName != null)
            {
                string login = client.GetStringAsync("Login.aspx").Result;
                // Logs in using the user name as the password too. A successful login must answer
                // 302 Found.
                HttpResponseMessage answer = Post(client, "Login.aspx", login, "UserName", userName, "Password", userName, "LoginButton", "Log in").Result;
                Assert.Equal(HttpStatusCode.Found, answer.StatusCode);
            }
            return client;
        }

        /// <summary>
        /// Posts the form of html back with its hidden fields and the given names and values.
        /// </summary>
        public static Task<HttpResponseMessage> Post(HttpClient client, string page, string html, params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Collects each hidden field whose name starts with two underscores, such as
            // __VIEWSTATE. It expects attributes in name, id, value order, and HTML-decodes the
            // values because the page encodes them.
            foreach (Match hidden in Regex.Matches(html, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
            {
                form[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            }
            // Fields come as name, value pairs and are applied after the hidden ones, so a pair
            // such as __EVENTTARGET overrides a scraped value. An odd count throws.
            for (int i = 0; i < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            return client.PostAsync(page, new FormUrlEncodedContent(form));
        }

        public void Dispose()
        {
            // kill sends the default terminate signal to the bash process. The copy is deleted
            // only after that process exits.
            Process.Start("kill", server.Id.ToString()).WaitForExit();
            server.WaitForExit();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Each job of the library as a user of the example site meets it.
    /// </summary>
    public class SiteTests : IClassFixture<Site>
    {
        private readonly Site site;

        public SiteTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// Posts a pager command of the grid on Default.aspx, with pageNumber in the page box.
        /// </summary>
        private Task<HttpResponseMessage> Pager(HttpClient client, string html, string command, string pageNumber)
        {
            // The box's full name carries the grid's naming-container prefix, so it is found by
            // its _pgNumber ending.
            string box = Regex.Match(html, "name=\"([^\"]*_pgNumber)\"").Groups[1].Value;
            return Site.Post(client, "Default.aspx", html, "__EVENTTARGET", "Grid", "__EVENTARGUMENT", command, box, pageNumber);
        }

        [Fact]
        public async Task LoginGateSendsAnonymousRequestsToTheLoginPage()
        {
            HttpClient anonymous = site.Client(null);
            HttpResponseMessage answer = await anonymous.GetAsync("Default.aspx");
            Assert.Equal(HttpStatusCode.Found, answer.StatusCode);
            Assert.Contains("Login.aspx", answer.Headers.Location.ToString());
            Assert.Equal(HttpStatusCode.OK, (await anonymous.GetAsync("Login.aspx")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await site.Client("alice").GetAsync("Default.aspx")).StatusCode);
        }

        [Fact]
        public async Task UsersSeeTheirRoles()
        {
            Assert.Contains("User: admin, IsAdmin: True, HasRole(2): 0, IsSystemUser(2): -1", await site.Client("admin").GetStringAsync("Default.aspx"));
            Assert.Contains("User: alice, IsAdmin: False, HasRole(2): 0, IsSystemUser(2): 0", await site.Client("alice").GetStringAsync("Default.aspx"));
        }

        [Fact]
        public async Task PagerJumpsToTheTypedPageOnly()
        {
            HttpClient client = site.Client("admin");
            string html = await client.GetStringAsync("Default.aspx");
            // On the first request, twelve records show, with page 1 of 3 current.
            Assert.Contains("总共<strong>12</strong>条记录", html);
            Assert.Contains("当前<strong>1</strong>/<strong>3</strong>页码", html);
            // The jump button's onclick first tests the box's value against a digits-only pattern.
            Assert.Matches("onclick=\"javascript:if\\(!/\\^\\\\d\\+\\$/.test\\(document.getElementById\\(&#39;[^&]*_pgNumber[^&]*&#39;\\)", html);
            html = await (await Pager(client, html, "GoPage$0", "3")).Content.ReadAsStringAsync();
            Assert.Contains("<td>12</td>", html);
            Assert.Contains("当前<strong>3</strong>/<strong>3</strong>页码", html);
            // 4 is past the last page and x is not a number. Posting them directly skips the
            // client check, and the grid must stay on page 3 with its total and export link
            // intact.
            foreach (string wrong in new string[] { "4", "x" })
            {
                string after = await (await Pager(client, html, "GoPage$0", wrong)).Content.ReadAsStringAsync();
                Assert.Contains("<td>12</td>", after);
                Assert.Contains("总共<strong>12</strong>条记录", after);
                Assert.Contains("当前<strong>3</strong>/<strong>3</strong>页码", after);
                Assert.Contains(">导出Excel</a>", after);
            }
        }

        [Fact]
        public async Task ExportSendsTheRowsAsAnExcelDownload()
        {
            HttpClient client = site.Client("admin");
            HttpResponseMessage answer = await Pager(client, await client.GetStringAsync("Default.aspx"), "ToExcel$", "");
            Assert.Equal("application/vnd.ms-excel", answer.Content.Headers.ContentType.MediaType);
            // The body holds rows as tab-separated text, here Id 12 followed by its text column.
            Assert.Contains("12\tRow 12", await answer.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task HtmlResourceLinksTheStylesheetByItsAbsoluteUrl()
        {
            Assert.Contains("<link rel=\"stylesheet\" href=\"/site.css\"", await site.Client("admin").GetStringAsync("Default.aspx"));
        }

        [Fact]
        public async Task UserControlIsRenderedWithItsParameter()
        {
            Assert.Contains("<p class=\"greeting\">Hello, alice!</p>", await site.Client("alice").GetStringAsync("Default.aspx"));
        }

        [Fact]
        public async Task PageErrorIsLogged()
        {
            await site.Client("admin").GetAsync("Throw.aspx");
            // The log is read from the temp copy's App_Data, not from example/.
            string log = File.ReadAllText(Path.Combine(site.Root, "App_Data", "error.log"));
            Assert.Contains("System.InvalidOperationException: outer", log);
            Assert.Contains("System.ArgumentException: inner", log);
        }
    }
}
