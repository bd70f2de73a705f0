/*
 * Runs end-to-end and in-process tests of the Landeria web example. WebSite copies example/web to
 * a temp folder, starts a TdsServer on a free port, writes that server's connection string into
 * the copy's config.xml, then launches the WebHost under mono on another free port and waits for
 * its first output line. Browser sends requests to that host with its own cookies, carrying the
 * last page's hidden fields into each post so postbacks work. Through IClassFixture, one WebSite
 * and its database serve every test in WebTests, so rows that one test inserts stay visible to the
 * tests after it. The grid tests drive LanderiaDataGrid directly through the Grid subclass, with
 * no host involved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Landeria.CommonLib.Web.Controls;
using Landeria.Stubs.SqlServer;
using Xunit;

namespace Landeria.Tests
{
    /// <summary>
    /// The web example (example/web) served by the host stand-in (stubs/WebHost) from a copy whose
    /// config.xml points at a SQL Server stand-in of its own, on free 127.0.0.1 ports.
    /// </summary>
    public sealed class WebSite : IDisposable
    {
        /// <summary>
        /// Its data file sits next to the site copy (site + ".db"), and Dispose stops the server
        /// before deleting that file.
        /// </summary>
        readonly TdsServer db;
        readonly Process host;
        /// <summary>
        /// A temp folder that is unique to each fixture through a GUID; it is deleted in Dispose.
        /// </summary>
        readonly string site;
        public readonly string ConnectString;
        public readonly string Url;

        public WebSite()
        {
            // Starts at the test binaries' folder and climbs one parent at a time until a folder
            // holds example/web/Default.aspx.
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "example", "web", "Default.aspx"))) repo = Path.GetDirectoryName(repo.TrimEnd('/', '\\'));
            site = Path.Combine(Path.GetTempPath(), "landeria-web-" + Guid.NewGuid().ToString("N"));
            // The tests work on a copy, so config.xml can be overwritten without touching the
            // example.
            CopyFolder(Path.Combine(repo, "example", "web"), site);

            db = new TdsServer(site + ".db", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Landeria.sql"));
            // Port 0 is passed here, and the actual port is read back from db.Port on the next
            // line.
            db.Start(0);
            ConnectString = string.Format("Data Source=127.0.0.1,{0};Initial Catalog=Landeria;User ID=landeria;Password=landeria", db.Port);
            File.WriteAllText(Path.Combine(site, "config.xml"), string.Format(
                "<Configuration><Item Key=\"ConnectStringForLanderia\" Value=\"{0}\" /><Item Key=\"ProductID\" Value=\"2\" /></Configuration>", ConnectString));

            // Binding to port 0 makes the OS pick a free port; the listener is stopped again so
            // the host can bind that same port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Url = "http://127.0.0.1:" + port;
            // Runs the host executable from the copy's bin folder, serving the copy as its root;
            // stdout is redirected so the next line can read it.
            host = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --address 127.0.0.1 --port {1} --root \"{2}\"",
                Path.Combine(site, "bin", "Landeria.WebHost.exe"), port, site)) { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the host prints its first line, which serves as the sign that it is
            // listening. If the host exits without printing, ReadLine returns null and the
            // constructor goes on.
            host.StandardOutput.ReadLine();
        }

        /// <summary>
        /// Copies files and subfolders recursively, leaving out any folder named obj at any depth.
        /// </summary>
        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                if (Path.GetFileName(d) != "obj") CopyFolder(d, Path.Combine(to, Path.GetFileName(d)));
        }

        /// <summary>
        /// The host is killed before the folder is deleted because it runs from that folder; the
        /// database is stopped before its file is removed.
        /// </summary>
        public void Dispose()
        {
            // Kill would throw on a process that has already exited, hence the check.
            if (!host.HasExited) host.Kill();
            host.WaitForExit();
            db.Stop();
            Directory.Delete(site, true);
            File.Delete(site + ".db");
        }
    }

    /// <summary>A browser's part: cookies, the page's hidden fields posted back, redirects not followed.</summary>
    public class Browser
    {
        readonly string url;
        readonly CookieContainer cookies = new CookieContainer();
        /// <summary>
        /// Replaced only by 200 responses, so after a redirect or an error it still holds the last
        /// OK page, whose hidden fields the next Post reuses.
        /// </summary>
        public string Page = "";
        public HttpStatusCode Status;
        public string Location;

        public Browser(string url) { this.url = url; }

        public Browser Get(string path) { return Send(path, null); }

        /// <summary>
        /// nameValues alternates names and values; an odd count makes nameValues[i + 1] throw.
        /// </summary>
        public Browser Post(string path, params string[] nameValues)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Matches only hidden inputs written with the attributes in the order type, name, id,
            // value; other hidden inputs are not posted back.
            foreach (Match m in Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
            // Caller pairs override hidden fields of the same name, such as __EVENTTARGET and
            // __EVENTARGUMENT.
            for (int i = 0; i < nameValues.Length; i += 2) form[nameValues[i]] = nameValues[i + 1];
            return Send(path, string.Join("&", form.Select(kv => HttpUtility.UrlEncode(kv.Key) + "=" + HttpUtility.UrlEncode(kv.Value))));
        }

        /// <summary>
        /// A null body sends a GET; any other body is sent as a form-encoded POST.
        /// </summary>
        Browser Send(string path, string body)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + path);
            req.CookieContainer = cookies;
            // Redirects are not followed, so tests can assert the 302 and read Location
            // themselves.
            req.AllowAutoRedirect = false;
            req.Timeout = 120000;
            if (body != null)
            {
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (Stream s = req.GetRequestStream()) s.Write(data, 0, data.Length);
            }
            HttpWebResponse resp;
            try { resp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException ex) when (ex.Response != null) { resp = (HttpWebResponse)ex.Response; }
            using (resp)
            using (StreamReader r = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
            {
                Status = resp.StatusCode;
                Location = resp.Headers["Location"];
                string text = r.ReadToEnd();
                if (Status == HttpStatusCode.OK) Page = text;
            }
            return this;
        }

        /// <summary>
        /// The GET comes first so the post carries the login page's hidden fields and cookies;
        /// btnLogin is sent with its caption so the server sees the button as clicked.
        /// </summary>
        public Browser SignIn(string login, string password)
        {
            Get("/Login.aspx?returnURL=/Default.aspx");
            return Post("/Login.aspx?returnURL=/Default.aspx", "txtLogin", login, "txtPassword", password, "btnLogin", "登录");
        }

        /// <summary>
        /// Returns the text from begin (included) up to the first end after it (excluded), or ""
        /// when begin is absent. If end is missing after begin, IndexOf gives -1 and Substring
        /// throws.
        /// </summary>
        public string Between(string begin, string end)
        {
            int b = Page.IndexOf(begin);
            return b < 0 ? "" : Page.Substring(b, Page.IndexOf(end, b) - b);
        }
    }

    /// <summary>
    /// xUnit does not run tests of one collection in parallel with each other.
    /// </summary>
    [Collection("SqlServerStandIn")]
    public class WebTests : IClassFixture<WebSite>
    {
        readonly WebSite site;

        public WebTests(WebSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// Asserts that login answered with a redirect, then follows Location resolved against the
        /// site URL, so Page holds the landing page.
        /// </summary>
        Browser SignedIn(string login, string password)
        {
            Browser b = new Browser(site.Url).SignIn(login, password);
            Assert.Equal(HttpStatusCode.Found, b.Status);
            return b.Get(new Uri(new Uri(site.Url), b.Location).PathAndQuery);
        }

        [Fact]
        public void AnonymousPageGoesToLoginAndOnlyTheRightPasswordSignsIn()
        {
            Browser b = new Browser(site.Url).Get("/Default.aspx");
            Assert.Equal(HttpStatusCode.Found, b.Status);
            Assert.EndsWith("/Login.aspx?returnURL=/Default.aspx", b.Location);

            // A wrong password answers 200 with the error alert instead of a redirect.
            b.SignIn("admin", "wrong");
            Assert.Equal(HttpStatusCode.OK, b.Status);
            Assert.Contains("alert('用户名或密码错误')", b.Page);

            b.SignIn("admin", "admin123");
            Assert.Equal(HttpStatusCode.Found, b.Status);
            Assert.EndsWith("/Default.aspx", b.Location);
            Assert.Equal(HttpStatusCode.OK, b.Get("/Default.aspx").Status);
            Assert.Contains("<div class=\"title\">菜单一览</div>", b.Page);
        }

        [Fact]
        public void MenuShowsWhatTheUserHasTheRightFor()
        {
            Browser admin = SignedIn("admin", "admin123");
            // Cuts out the markup between the root menu bar and the left menu so the asserts only
            // look at root menus.
            string roots = admin.Between("<div class=\"rootmenubar\">", "<div class=\"leftmenu\">");
            Assert.Contains(">示例</a>", roots);
            Assert.Contains(">管理</a>", roots);
            Assert.Contains(">用户与菜单树</a>", admin.Between("<div class=\"leftmenu\">", "<div class=\"main\">"));

            Browser guest = SignedIn("guest", "guest123");
            roots = guest.Between("<div class=\"rootmenubar\">", "<div class=\"leftmenu\">");
            Assert.Contains(">示例</a>", roots);
            Assert.DoesNotContain("管理", roots);
            string children = guest.Between("<div class=\"leftmenu\">", "<div class=\"main\">");
            Assert.Contains(">菜单一览</a>", children);
            Assert.DoesNotContain("用户与菜单树", children);
        }

        [Fact]
        public void MenuIdOfARootMenuShowsThatRootsChildren()
        {
            Browser admin = SignedIn("admin", "admin123");
            // Takes the RootID from the link whose text is the admin root menu; without a match
            // Groups[1] is "" and MenuID is sent empty.
            string rootId = Regex.Match(admin.Page, "RootID=(\\d+)\" target=\"_self\">管理<").Groups[1].Value;
            admin.Get("/Default.aspx?MenuID=" + rootId);
            string children = admin.Between("<div class=\"leftmenu\">", "<div class=\"main\">");
            Assert.Contains(">用户</a>", children);
            Assert.DoesNotContain("菜单一览", children);
        }

        [Fact]
        public void GridViewPagesAfterAPostBack()
        {
            // Inserts a third user straight into the shared database, so Tree.aspx has 3 users
            // from here on for the rest of this class's tests.
            using (System.Data.SqlClient.SqlConnection db = new System.Data.SqlClient.SqlConnection(site.ConnectString))
            {
                db.Open();
                new System.Data.SqlClient.SqlCommand("INSERT INTO tUser (fLoginName, fNickName, fPassword) VALUES (N'third', N'third', N'x')", db).ExecuteNonQuery();
            }
            Browser admin = SignedIn("admin", "admin123");
            admin.Get("/Tree.aspx");
            Assert.Contains("<td>admin</td>", admin.Page);
            // ctl00$Main$users is the grid's UniqueID, and Page$2 asks for the second page,
            // counted from 1.
            admin.Post("/Tree.aspx", "__EVENTTARGET", "ctl00$Main$users", "__EVENTARGUMENT", "Page$2");
            Assert.Equal(HttpStatusCode.OK, admin.Status);
            Assert.Contains("<td>guest</td>", admin.Page);
            Assert.DoesNotContain("<td>admin</td>", admin.Page);

            // Next and Prev move one page from the current one.
            admin.Post("/Tree.aspx", "__EVENTTARGET", "ctl00$Main$users", "__EVENTARGUMENT", "Page$Next");
            Assert.Contains("<td>third</td>", admin.Page);
            admin.Post("/Tree.aspx", "__EVENTTARGET", "ctl00$Main$users", "__EVENTARGUMENT", "Page$Prev");
            Assert.Contains("<td>guest</td>", admin.Page);

            // A postback that does not bind again keeps the page and the stored total.
            admin.Post("/Tree.aspx", "btnShow", "显示选中");
            Assert.Contains("<td>guest</td>", admin.Page);
            Assert.Contains("共3条记录", admin.Page);
        }

        [Fact]
        public void ViewBusinessObjectsReadTheirView()
        {
            // The sign-in result is not used.
            new Browser(site.Url).SignIn("admin", "admin123");
            // Points this test process's own global config at the fixture's database, so the
            // business object below queries it.
            Landeria.CommonLib.App.Global.config.setValue("ConnectStringForLanderia", site.ConnectString, false);
            // Expects exactly one row granting the WEB_USERS right.
            ArrayList rights = new Landeria.Framework.BLL.Admin.viewUserGroupRightMap().getList("", "fRightCode = 'WEB_USERS'", "");
            Assert.Single(rights);
        }

        /// <summary>
        /// A concrete subclass that provides an instance for calling jumpURLByQueryString.
        /// </summary>
        class PlainPage : Landeria.CommonLib.Web.Common.BasePage { }

        [Fact]
        public void PageScriptsEncodeTheirValuesAndRedirectsStayOnTheSite()
        {
            PlainPage page = new PlainPage();
            StringWriter output = new StringWriter();
            try
            {
                // A hand-built context whose response writes into output, so the written script
                // can be inspected.
                HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/a.aspx", ""), new HttpResponse(output));
                Landeria.CommonLib.Web.Client.Script.callOpenerFunction("done", "O'Neil</script>");
                HttpContext.Current.Response.Flush();
                Assert.Contains("window.opener.done('O\\u0027Neil\\u003c/script\\u003e');", output.ToString());

                // //other.example/x is a protocol-relative URL to another host; no redirect
                // location may be set for it.
                HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/a.aspx", "next=//other.example/x"), new HttpResponse(output));
                page.jumpURLByQueryString("next");
                Assert.Null(HttpContext.Current.Response.RedirectLocation);
            }
            finally
            {
                // Cleared so later tests do not run with this fake context.
                HttpContext.Current = null;
            }
        }

        // The grid, bound outside a page: 16 rows, 10 a page.
        class Grid : LanderiaDataGrid
        {
            /// <summary>
            /// Counts AutoDataBind calls, so a test can tell that the grid rebound itself.
            /// </summary>
            public int Binds;

            public Grid(PagerShowMode mode, bool showPageSize = true)
            {
                DataTable t = new DataTable();
                t.Columns.Add("fID", typeof(int));
                for (int i = 1; i <= 16; i++) t.Rows.Add(i);
                AllowPaging = true;
                PageSize = 10;
                MultiPageShowMode = mode;
                ShowPageSize = showPageSize;
                // Called by hand because the grid sits on no page that would run it.
                OnInit(EventArgs.Empty);
                // Every rebind uses the same 16-row table; the grid calls this itself when paging.
                AutoDataBind = () => { Binds++; DataSource = t; DataBind(); };
                AutoDataBind();
            }

            public void Command(string name)
            {
                // Raises the command the way a pager button would, with no item and no argument.
                OnItemCommand(new DataGridCommandEventArgs(null, this, new CommandEventArgs(name, null)));
            }

            public T Pager<T>() where T : Control
            {
                // The deepest and last control of type T, meaning the last pager's control.
                return All(this).OfType<T>().Last();
            }

            public static void Raise(Control c, string method)
            {
                // Calls a protected On…(EventArgs) handler through reflection; if no such method
                // exists, GetMethod returns null and Invoke throws.
                c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(EventArgs) }, null).Invoke(c, new object[] { EventArgs.Empty });
            }
        }

        [Fact]
        public void GridPagesStayWithinThePageCount()
        {
            Grid grid = new Grid(LanderiaDataGrid.PagerShowMode.DropListMode);
            // 16 rows at 10 a page make 2 pages.
            Assert.Equal(2, grid.PageCount);
            grid.Command("NextPAGE");
            grid.Command("NextPAGE");
            // The second NextPAGE stays on the last page, index 1, which shows 16 − 10 = 6 rows.
            Assert.Equal(1, grid.CurrentPageIndex);
            Assert.Equal(6, grid.Items.Count);
            grid.Command("PrevPAGE");
            grid.Command("PrevPAGE");
            Assert.Equal(0, grid.CurrentPageIndex);
            grid.Command("LastPAGE");
            Assert.Equal(1, grid.CurrentPageIndex);
        }

        [Fact]
        public void GridJumpBoxTakesOneBasedPagesAndClampsThem()
        {
            Grid grid = new Grid(LanderiaDataGrid.PagerShowMode.JumpMode);
            TextBox box = grid.Pager<TextBox>();
            // Page 9 is past the 2 pages, so it is clamped to the last one, index 1.
            box.Text = "9";
            Grid.Raise(grid.Pager<Button>(), "OnClick");
            Assert.Equal(1, grid.CurrentPageIndex);

            box = grid.Pager<TextBox>();
            // After the rebind the box shows the current page counted from 1; "0" then clamps to
            // index 0.
            Assert.Equal("2", box.Text);
            box.Text = "0";
            Grid.Raise(grid.Pager<Button>(), "OnClick");
            Assert.Equal(0, grid.CurrentPageIndex);
        }

        [Fact]
        public void GridJumpBoxIgnoresTextThatIsNoNumber()
        {
            Grid grid = new Grid(LanderiaDataGrid.PagerShowMode.JumpMode);
            grid.Command("NextPAGE");
            // "-" parses as no page, so the grid stays at index 1, where NextPAGE left it.
            grid.Pager<TextBox>().Text = "-";
            Grid.Raise(grid.Pager<Button>(), "OnClick");
            Assert.Equal(1, grid.CurrentPageIndex);
        }

        [Fact]
        public void GridShowsThePageSizeListOnlyWhenAsked()
        {
            // The page-size list is the DropDownList without an ID; showPageSize defaults to true.
            Assert.Contains(All(new Grid(LanderiaDataGrid.PagerShowMode.JumpMode)).OfType<DropDownList>(), d => d.ID == null);
            Assert.DoesNotContain(All(new Grid(LanderiaDataGrid.PagerShowMode.JumpMode, false)).OfType<DropDownList>(), d => d.ID == null);
        }

        [Fact]
        public void SortableGridBindsANewSourceInTheSameRequest()
        {
            Grid grid = new Grid(LanderiaDataGrid.PagerShowMode.DropListMode) { AllowSorting = true };
            // A second bind under sorting comes first; the three-row source bound right after it
            // must still be the one shown.
            grid.AutoDataBind();
            DataTable three = new DataTable();
            three.Columns.Add("fID", typeof(int));
            three.Rows.Add(1); three.Rows.Add(2); three.Rows.Add(3);
            grid.DataSource = three;
            grid.DataBind();
            Assert.Equal(3, grid.Items.Count);
        }

        [Fact]
        public void GridPageSizeChangeGoesBackToTheFirstPage()
        {
            Grid grid = new Grid(LanderiaDataGrid.PagerShowMode.DropListMode);
            grid.Command("LastPAGE");
            int binds = grid.Binds;
            // The page-size list is picked by its null ID, as the drop-list pager has a list of
            // its own.
            DropDownList sizes = All(grid).OfType<DropDownList>().Last(d => d.ID == null);
            // With 20 a page all 16 rows fit on one page, so the index returns to 0 and the grid
            // rebinds.
            sizes.SelectedValue = "20";
            Grid.Raise(sizes, "OnSelectedIndexChanged");
            Assert.Equal(20, grid.PageSize);
            Assert.Equal(0, grid.CurrentPageIndex);
            Assert.Equal(1, grid.PageCount);
            Assert.True(grid.Binds > binds);
            Assert.Equal(16, grid.Items.Count);
        }

        /// <summary>
        /// Lazily yields every descendant depth-first, each control before its children.
        /// </summary>
        static IEnumerable<Control> All(Control c)
        {
            foreach (Control d in c.Controls)
            {
                yield return d;
                foreach (Control e in All(d)) yield return e;
            }
        }
    }
}
