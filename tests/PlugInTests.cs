/*
 * Runs the album plug-ins end to end against a local Python HTTP server started for each test. The
 * program reaches that server through WebRequest.DefaultWebProxy. The constructor writes pictures,
 * a question file and an account file into a temporary folder the server serves, starts the server
 * on a free loopback port and points the save settings into that folder. Dispose restores the
 * proxy, stops the server and deletes the folder. Load builds a plug-in from its XML template,
 * Crawl walks its pages breadth first, and AssertPictures downloads every resource link and
 * compares bytes with the files on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Landeria.CommonLib.App;
using Landeria.CommonLib.App.Cryptography;
using Obremex.Download.Drill;
using Obremex.Download.Gather;
using Obremex.Download.PlugIn;
using Obremex.Download.PlugIn.Obremex.Album;
using Obremex.Download.PlugIn.Obremex.Tools;
using Obremex.Download.Template;
using Xunit;

namespace Landeria.Tests
{
    /// <summary>
    /// Parallel runs are disabled because these tests replace process-wide state: the default
    /// proxy, Global.config values, the download cookie container and the JSPManager instance.
    /// </summary>
    [CollectionDefinition("QQSites", DisableParallelization = true)]
    public class QQSitesCollection { }

    /// <summary>
    /// The album plug-ins (012) against the site stand-in stubs/QQSites/qqsites.py, reached as the
    /// program reaches it: through the default HTTP proxy.
    /// </summary>
    [Collection("QQSites")]
    public class PlugInTests : IDisposable
    {
        /// <summary>
        /// Computed once per process by climbing from the test binaries to the folder that holds
        /// the server script.
        /// </summary>
        static readonly string Repo = FindRepo();
        readonly string data = Path.Combine(Path.GetTempPath(), "qqsites-" + Guid.NewGuid().ToString("N"));
        readonly Process server;
        /// <summary>
        /// Captured before the constructor replaces the proxy, so Dispose can put it back.
        /// </summary>
        readonly IWebProxy oldProxy = WebRequest.DefaultWebProxy;

        public PlugInTests()
        {
            // Each seed gives a different byte pattern, e.g. seed 1 gives 0..63 and seed 2 gives
            // 0, 2, ..., 126. This lets AssertPictures tell every picture apart by content.
            WritePicture("风景", "山.jpg", 1);
            WritePicture("风景", "水.png", 2);
            WritePicture("Family", "home.jpg", 3);
            WritePicture("Secret", "cat.jpg", 4);
            // The Secret album gets a question file. Its second line is the answer the sign-in
            // tests pass to AnswerDialogs.
            File.WriteAllText(Path.Combine(data, "Secret", "question.txt"), "我的猫叫什么\n咪咪\n");
            // The account and password that AnswerDialogs types into the sign-in dialog.
            File.WriteAllText(Path.Combine(data, "accounts.txt"), "10001 secret\n");

            // Binding port 0 makes the OS choose a free port. The listener is stopped at once so
            // the Python server can take that port.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            server = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" --root \"{1}\" --port {2}",
                Path.Combine(Repo, "stubs", "QQSites", "qqsites.py"), data, port))
            { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading the first output line blocks until the server prints its banner, so no
            // request is sent before it listens.
            Assert.StartsWith("qqsites: serving", server.StandardOutput.ReadLine());
            // BypassProxyOnLocal sends loopback addresses directly. Every other host name the
            // plug-ins request goes to the local server acting as proxy.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port) { BypassProxyOnLocal = true };

            // Saved files land under the temporary folder, which QQGroupSignsInAndNamesTheGroup
            // checks through each resource's filepath.
            Global.config.setValue("ResourceSaveRenameMode", "NumberAsFolder", false);
            Global.config.setValue("SaveFolder", Path.Combine(data, "save"), false);
            // A fresh cookie container keeps sign-in cookies from one test out of the next.
            Landeria.CommonLib.Net.Download.Instance.mCC = new CookieContainer();
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = oldProxy;
            server.Kill();
            server.WaitForExit();
            Directory.Delete(data, true);
        }

        void WritePicture(string album, string name, byte seed)
        {
            Directory.CreateDirectory(Path.Combine(data, album));
            File.WriteAllBytes(Path.Combine(data, album, name), Enumerable.Range(0, 64).Select(i => (byte)(i * seed)).ToArray());
        }

        static string FindRepo()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one directory per step. TrimEnd matters because GetDirectoryName of a path
            // ending in a separator returns that same directory.
            while (!File.Exists(Path.Combine(dir, "stubs", "QQSites", "qqsites.py")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }

        static T Load<T>(string materialNumber) where T : SpiderPlugIn, new()
        {
            // JSPManager reads JS\QQTools.js beside the exe; the test host's folder is elsewhere.
            JSPManager script = new JSPManager();
            // Loads the script from the repository, since the plug-ins would otherwise look for it
            // beside the test host.
            script.MSScriptControl.Language = "JavaScript";
            script.MSScriptControl.AddCode(File.ReadAllText(Path.Combine(Repo, "012_ObremexDownloadPlugIn", "JS", "QQTools.js")));
            // Replacing the private static _Instance makes the plug-ins use this script host
            // instead of building their own.
            typeof(JSPManager).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, script);

            TemplateObject template = new TemplateObject();
            // Each plug-in's template XML is named after its material number.
            Assert.True(template.loadFromXml(Path.Combine(Repo, "001_ObremexDownload", "Template", materialNumber + ".xml")));
            T plugIn = new T();
            // The plug-in gets its template before load, and the template and TemplateManager get
            // the plug-in afterwards. Code that reaches the plug-in through the current template
            // then finds this instance.
            plugIn.CurrentTemplate = template;
            plugIn.load();
            template.PlugInEntity = plugIn;
            TemplateManager.CurrentTemplate = template;
            return plugIn;
        }

        /// <summary>The drill's walk: fetch each page, take its children and, on gather pages, its resources.</summary>
        static List<ResourceSaveInfo> Crawl(SpiderPlugIn plugIn, string input)
        {
            Assert.True(plugIn.CheckUserInput(input));
            List<ResourceSaveInfo> resources = new List<ResourceSaveInfo>();
            // Each start URL becomes a root spider keyed by the MD5 of the URL.
            Queue<SpiderObject> queue = new Queue<SpiderObject>(plugIn.getStartURL(input).Select(u => SpiderObject.createRoot(u, MD5.Encrypt(u))));
            while (queue.Count > 0)
            {
                SpiderObject spider = queue.Dequeue();
                using (WebClient client = new WebClient())
                {
                    // The URL is the assertion message, so a page that fails to parse is named.
                    Assert.True(spider.downloaded(new DownloadEntity { url = spider.url, data = client.DownloadData(spider.url) }), spider.url);
                }
                foreach (SpiderObject child in plugIn.getSpiderChildren(spider))
                {
                    queue.Enqueue(child);
                }
                // Only pages marked as gather pages contribute resource links. Other pages only
                // add children to the queue.
                if (spider.regex.IsGatherPage)
                {
                    resources.AddRange(plugIn.getResourceLink(spider));
                }
            }
            return resources;
        }

        /// <summary>Each resource link gives back the bytes of the picture file the stand-in serves.</summary>
        void AssertPictures(List<ResourceSaveInfo> resources, params string[] albumAndName)
        {
            // The counts must match, and each expected file must be served by some link, compared
            // byte for byte.
            Assert.Equal(albumAndName.Length, resources.Count);
            using (WebClient client = new WebClient())
            {
                foreach (string picture in albumAndName)
                {
                    byte[] expected = File.ReadAllBytes(Path.Combine(data, picture));
                    Assert.Contains(resources, r => client.DownloadData(r.resourceURL).SequenceEqual(expected));
                }
            }
        }

        /// <summary>Fills and confirms the QQ dialogs a plug-in opens while it runs.</summary>
        static Timer AnswerDialogs(string qq, string password, string answer)
        {
            // A WinForms timer ticks only while a message loop runs, such as inside the ShowDialog
            // of a dialog the plug-in opens.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                // The list is copied because clicking a button can close a form and change
                // OpenForms mid-loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    List<TextBox> boxes = form.Controls.OfType<TextBox>().ToList();
                    if (form is QQLoginForm)
                    {
                        // Relies on the first two TextBoxes in Controls order being the account
                        // and then the password.
                        boxes[0].Text = qq;
                        boxes[1].Text = password;
                        ((Button)form.AcceptButton).PerformClick();
                    }
                    else if (form is QQQuestionForm4Album)
                    {
                        boxes[0].Text = answer;
                        ((Button)form.AcceptButton).PerformClick();
                    }
                }
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void QQSpaceListsThePublicAlbumsPictures()
        {
            QQSpace plugIn = Load<QQSpace>("QQSpace");
            // Input with a letter is rejected before any crawl.
            Assert.False(plugIn.CheckUserInput("10001a"));
            // The public listing yields the two 风景 pictures and the Family picture but not the
            // Secret album.
            AssertPictures(Crawl(plugIn, "10001"), "风景/山.jpg", "风景/水.png", "Family/home.jpg");
        }

        [Fact]
        public void QQSpaceExSignsInAndAnswersTheAlbumQuestion()
        {
            QQSpaceEx plugIn = Load<QQSpaceEx>("QQSpaceEx");
            // Disposing the timer at the end of the using block stops it answering dialogs.
            using (AnswerDialogs("10001", "secret", "咪咪"))
            {
                AssertPictures(Crawl(plugIn, "10001"), "风景/山.jpg", "风景/水.png", "Family/home.jpg", "Secret/cat.jpg");
            }
        }

        [Fact]
        public void QQQuestionFormSendsAnAnswerHoldingFormDelimiters()
        {
            // The answer contains & and =, so it must reach the server encoded as one value to
            // match.
            File.WriteAllText(Path.Combine(data, "question.txt"), "我的猫叫什么\n咪咪&喵=1\n");
            QQQuestionForm form = new QQQuestionForm { QQ = "10001" };
            Timer timer = new Timer { Interval = 200 };
            int ticks = 0;
            timer.Tick += delegate
            {
                // The first tick fills the fields and posts the click with BeginInvoke, so the
                // tick handler returns before the click handler runs.
                if (ticks++ == 0)
                {
                    form.Controls.OfType<ComboBox>().Single().Text = "我的猫叫什么";
                    form.Controls.OfType<TextBox>().Single().Text = "咪咪&喵=1";
                    Button ok = form.Controls.OfType<Button>().Single(b => b.Text == "确定");
                    form.BeginInvoke(new Action(ok.PerformClick));
                    return;
                }
                // Still open: close the error message and give up.
                Application.OpenForms.Cast<Form>().Where(f => f != form).ToList().ForEach(f => f.Close());
                form.DialogResult = DialogResult.Cancel;
            };
            timer.Start();
            using (timer)
            {
                Assert.Equal(DialogResult.OK, form.ShowDialog());
            }
        }

        [Fact]
        public void QQGroupSignsInAndNamesTheGroup()
        {
            QQGroup plugIn = Load<QQGroup>("QQGroup");
            List<ResourceSaveInfo> resources;
            using (AnswerDialogs("10001", "secret", ""))
            {
                resources = Crawl(plugIn, "20002");
            }
            AssertPictures(resources, "风景/山.jpg", "风景/水.png", "Family/home.jpg", "Secret/cat.jpg");
            // Every save path lies under the temporary folder set as SaveFolder in the
            // constructor.
            Assert.All(resources, r => Assert.Contains(Path.GetFileName(data), r.filepath));
        }

        [Fact]
        public void SinaWeiBoFindsTheUidAndListsEachAlbum()
        {
            SinaWeiBo plugIn = Load<SinaWeiBo>("SinaWeiBo");
            Assert.False(plugIn.CheckUserInput("weibo.com/someone"));
            // Without a scheme the address is rejected, while the full http URL is accepted by
            // Crawl.
            AssertPictures(Crawl(plugIn, "http://weibo.com/someone"), "风景/山.jpg", "风景/水.png", "Family/home.jpg", "Secret/cat.jpg");
        }

        [Fact]
        public void AlibabaWalksTheShopAlbumsPictureByPicture()
        {
            Alibaba plugIn = Load<Alibaba>("Alibaba");
            Assert.False(plugIn.CheckUserInput("http://www.example.com/"));
            List<ResourceSaveInfo> resources = Crawl(plugIn, "http://shop1234.1688.com/page/albumlist.htm");
            AssertPictures(resources, "风景/山.jpg", "风景/水.png", "Family/home.jpg", "Secret/cat.jpg");
            // Two saved files share a name in that album, so one is kept with a (2) suffix.
            Assert.Contains(resources, r => r.filepath.Replace('\\', '/').EndsWith("/风景/水(2).png"));
        }
    }
}
