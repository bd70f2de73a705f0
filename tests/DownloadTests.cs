/*
 * Integration checks for the download program, run against a small site served by an HttpListener
 * on a free loopback port inside the test process. The constructor copies the Template and PlugIn
 * folders beside the test host, starts the site and points saving at a fresh temp folder. Dispose
 * stops the drill and gather managers, resets the shared run status, closes the site and removes
 * what was created. The tests cover the shipped template, a template update from the served
 * TemplateServer files, an unlicensed crawl driven by the form's timer handler, link resolution, a
 * save that fails and the JSON plug-in's start address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Landeria.CommonLib.App;
using Obremex.Download;
using Obremex.Download.Drill;
using Obremex.Download.Gather;
using Obremex.Download.PlugIn;
using Obremex.Download.Template;
using Xunit;

namespace Landeria.Tests
{
    /// <summary>
    /// The download program's template loading and crawl, over a local HttpListener site. The
    /// managers are singletons, so these run one after another.
    /// </summary>
    [Collection("Download")]
    public class DownloadTests : IDisposable
    {
        private readonly HttpListener _site = new HttpListener();
        private readonly string _root;
        private readonly List<string> _created = new List<string>();
        private readonly List<string> _copied = new List<string>();
        private string _missingTemplate;
        private readonly string _saveFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dl-" + Guid.NewGuid().ToString("N"));

        public DownloadTests()
        {
            // The program reads Template\ and PlugIn\ beside the running executable, which here is
            // the test host: they are copied there for the test and removed afterwards.
            string from = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string folder in new[] { "Template", "PlugIn" })
            {
                string to = System.IO.Path.Combine(Application.StartupPath, folder);
                // Only folders that did not exist before are recorded, so Dispose deletes those
                // whole and, in folders that were already there, only the copied files.
                if (!Directory.Exists(to)) _created.Add(to);
                Directory.CreateDirectory(to);
                foreach (string file in Directory.GetFiles(System.IO.Path.Combine(from, folder)))
                {
                    _copied.Add(System.IO.Path.Combine(to, System.IO.Path.GetFileName(file)));
                    File.Copy(file, _copied.Last(), true);
                }
            }

            // Port 0 makes the system choose a free loopback port; it is read and the probe is
            // stopped so that the HttpListener can register its prefix on that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _site.Prefixes.Add(_root);
            _site.Start();
            // Requests are answered on a background thread, so the test thread stays free to drive
            // the run.
            new Thread(Serve) { IsBackground = true }.Start();

            // Files are saved to this per-test folder, and the ResourceFileURL rename mode names
            // each one after its resource URL, which the crawl and link tests check.
            Global.config.setValue("SaveFolder", _saveFolder, false);
            Global.config.setValue("ResourceSaveRenameMode", "ResourceFileURL", false);
        }

        /// <summary>
        /// index.html (images 1-2) links sub/p1.html (images 3-4), which links p2.html, that is
        /// sub/p2.html (images 5-8); links are page-relative, "../" and root-relative. Images are
        /// served slowly so a run can be stopped part way.
        /// </summary>
        private void Serve()
        {
            while (_site.IsListening)
            {
                HttpListenerContext context;
                // Close in Dispose makes GetContext throw, and that ends this thread.
                try { context = _site.GetContext(); } catch (Exception) { return; }
                string path = context.Request.Url.AbsolutePath;
                string body = path == "/index.html"
                    ? "<html><head><title>Home</title></head><a href=\"sub/p1.html\">1</a><img src=\"img/1.png\"><img src=\"/img/2.png\"></html>"
                    : path == "/sub/p1.html"
                    ? "<html><head><title>P1</title></head><a href=\"p2.html\">2</a><img src=\"../img/3.png\"><img src=\"/img/4.png\"></html>"
                    : path == "/sub/p2.html"
                    ? "<html><head><title>P2</title></head><img src=\"../img/5.png\"><img src=\"../img/6.png\"><img src=\"/img/7.png\"><img src=\"../img/8.png\"></html>"
                    : path.StartsWith("/img/") ? "image" + path
                    : path.StartsWith("/Template/") ? ServedTemplate(path.Substring("/Template/".Length)) : null;
                // The delay comes after the body is chosen and before any byte is sent, so each
                // image request keeps its gather thread busy for at least 150 ms.
                if (path.StartsWith("/img/")) Thread.Sleep(150);
                // Unknown paths and the left-out template get a 404 with an empty body.
                context.Response.StatusCode = body == null ? 404 : 200;
                byte[] data = System.Text.Encoding.UTF8.GetBytes(body ?? "");
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        /// <summary>The template host's file (the stand-in's, copied as TemplateServer\), null when it has none or it is the one left out.</summary>
        private string ServedTemplate(string name)
        {
            string file = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TemplateServer", name);
            // The name keeps the .xml it had in the request path, so the left-out template is
            // compared with .xml appended; while _missingTemplate is null, only a bare ".xml"
            // would match.
            return name != _missingTemplate + ".xml" && File.Exists(file) ? File.ReadAllText(file) : null;
        }

        public void Dispose()
        {
            DrillManager.Instance.Stop();
            GatherManager.Instance.Stop();
            // The run status is a singleton shared by all tests, so it is set back to Planing for
            // the next one.
            TaskRunStatusManager.Instance.Status = TaskRunStatus.Planing;
            _site.Close();
            if (Directory.Exists(_saveFolder)) Directory.Delete(_saveFolder, true);
            _copied.ForEach(File.Delete);
            // This runs after the file deletes; created folders are removed recursively along with
            // anything the run left in them.
            _created.ForEach(folder => Directory.Delete(folder, true));
        }

        private static TemplateObject LoadShipped()
        {
            // Single throws unless exactly one local usable template has the material number
            // Spider001.
            return TemplateManager.getLocalUsableTemplate().Single(t => t.MaterialNumber == "Spider001");
        }

        /// <summary>
        /// Starts the run as MainForm's Start button does (without its dialogs).
        /// </summary>
        private void StartRun(int gatherThreads)
        {
            TemplateObject template = LoadShipped();
            TemplateManager.CurrentTemplate = template;
            // The plug-in turns the index page address into the list of start URLs that seeds the
            // drill manager.
            List<string> urls = template.getPlugIn().getStartURL(_root + "index.html");
            DrillManager.Instance.Init();
            DrillManager.Instance.Start(urls, 2);
            GatherManager.Instance.Start(gatherThreads);
            TaskRunStatusManager.Instance.Status = TaskRunStatus.Searching;
        }

        private string[] SavedFiles()
        {
            // Only file names are returned, sorted, so the asserts do not depend on directory
            // order; a folder that does not exist means nothing was saved.
            return Directory.Exists(_saveFolder) ? Directory.GetFiles(_saveFolder).Select(f => System.IO.Path.GetFileName(f)).OrderBy(f => f).ToArray() : new string[0];
        }

        [Fact]
        public void ShippedTemplateLoadsWithItsPlugInAndIsUnlicensed()
        {
            TemplateObject template = LoadShipped();

            Assert.Equal("SpiderMode", template.getPlugIn().GetType().Name);
            Assert.False(template.hasLicense());
            Assert.EndsWith("(试用版)", template.Name);
            // The address is picked out of surrounding text, and the text around it is dropped.
            Assert.Equal(new List<string> { "http://example.test/a.html" }, template.getPlugIn().getStartURL("see http://example.test/a.html"));
        }

        [Fact]
        public void TemplateUpdateReplacesEachLocalTemplateOnlyWhenTheHostHasAll()
        {
            // Template downloads now request /Template/<name> from the local site, which serves
            // them from the TemplateServer folder.
            Global.config.setValue("CRMWebServiceHost", _root.TrimEnd('/'), false);
            Global.config.setValue("CRMWebServiceDownloadPath", "/Template/", false);

            _missingTemplate = "QQGroup";
            // With one template absent on the host, the update reports failure; the next pass has
            // all of them and must succeed.
            Assert.False(TemplateManager.downloadBuyTemplate());

            _missingTemplate = null;
            Assert.True(TemplateManager.downloadBuyTemplate());
            List<TemplateObject> reloaded = TemplateManager.getLocalUsableTemplate();
            // Six templates are reloaded after the update, and each must carry the host's version
            // 1.1.
            Assert.Equal(6, reloaded.Count);
            Assert.All(reloaded, t => Assert.Equal("1.1", t.Version));
        }

        [Fact]
        public void UnlicensedRunStopsAfterFiveItems()
        {
            using (MainForm form = new MainForm())
            {
                // The form's private timer handler is called through reflection, so the test
                // decides when the status check runs.
                MethodInfo tick = typeof(MainForm).GetMethod("timerCheck_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
                StartRun(1);

                // At most 600 ticks 20 ms apart, about 12 seconds, until the handler has put the
                // status back to Planing.
                for (int i = 0; i < 600 && TaskRunStatusManager.Instance.Status != TaskRunStatus.Planing; i++)
                {
                    Thread.Sleep(20);
                    tick.Invoke(form, new object[] { null, EventArgs.Empty });
                }

                Assert.Equal(TaskRunStatus.Planing, TaskRunStatusManager.Instance.Status);
                // A short wait so that saves already under way can finish before the folder is
                // counted.
                Thread.Sleep(500);
                string[] saved = SavedFiles();
                // Five is the item limit of an unlicensed run; one more save that was already in
                // progress when the stop came may also land.
                Assert.InRange(saved.Length, 5, 6);
                // Each saved picture is named after its URL in the chosen folder and holds what the site served.
                string host = new Uri(_root).Host + "：" + new Uri(_root).Port + "-img-";
                foreach (string file in saved)
                {
                    Assert.Matches("^" + System.Text.RegularExpressions.Regex.Escape(host) + @"[1-8]\.png$", file);
                    // Removing the prefix leaves "N.png", and the content must match what Serve
                    // returned for /img/N.png.
                    Assert.Equal("image/img/" + file.Substring(host.Length), File.ReadAllText(System.IO.Path.Combine(_saveFolder, file)));
                }
                Control label = form.Controls.Find("lblProgressInfo", true).Single();
                // The progress label must show this exact text once the run has stopped.
                Assert.Equal("程序出错，停止采集", label.Text);
            }
        }

        /// <summary>Reaches SpiderPlugIn's own link reader with a pattern of the test's.</summary>
        private class LinkReader : SpiderPlugIn
        {
            public List<ResourceSaveInfo> Links(SpiderObject spider, string pattern)
            {
                // getResourceLink is protected, so only a subclass can call it.
                return getResourceLink(spider, pattern);
            }
        }

        [Fact]
        public void ResourceLinksAreCompletedOnceAndNamedByTheirAddress()
        {
            TemplateManager.CurrentTemplate = LoadShipped();
            SpiderObject page = SpiderObject.createRoot("http://site.test/sub/p.html", "p");
            // The same relative image appears twice; the expected result has it once, resolved
            // against the page URL, and also includes the root-relative image.
            page.content = "<img src=\"../img/1.png\"><img src=\"../img/1.png\"><img src=\"/img/2.png\">";
            List<ResourceSaveInfo> links = new LinkReader().Links(page, "(?<=src=\")[^\"]+");
            Assert.Equal(new[] { "http://site.test/img/1.png", "http://site.test/img/2.png" }, links.Select(l => l.resourceURL));
            // The file name joins the host and the path segments with '-': "site.test/img/1.png"
            // becomes "site.test-img-1.png".
            Assert.EndsWith("site.test-img-1.png", links[0].filepath);

            Global.config.setValue("ResourceSaveFolder", _saveFolder, false);
            // An https address is named the same way, under ResourceSaveFolder with a backslash
            // before the file name.
            ResourceSaveInfo secure = ResourceSave.getResourceSaveInfo(new ResourceSaveInfo { resourceURL = "https://site.test/img/3.png" });
            Assert.EndsWith("\\site.test-img-3.png", secure.filepath);
        }

        [Fact]
        public void SaveThatThrowsIsRetriedThenCountedAsFailed()
        {
            TemplateManager.CurrentTemplate = LoadShipped();
            Directory.CreateDirectory(_saveFolder);
            // A plain file stands where the save path expects a folder, so every write to
            // blocker\1.png throws.
            string blocker = System.IO.Path.Combine(_saveFolder, "blocker");
            File.WriteAllText(blocker, "a file where the folder would be");
            GatherManager.Instance.Start(1);
            GatherManager.Instance.AppendData(new ResourceSaveInfo { resourceURL = _root + "img/1.png", filepath = blocker + "\\1.png" });
            // Waits up to about 5 seconds for the failure to be counted; one failed item and no
            // finished item are expected once the retries are used up.
            for (int i = 0; i < 100 && GatherManager.Instance.FailedCount == 0; i++) Thread.Sleep(50);
            Assert.Equal(1, GatherManager.Instance.FailedCount);
            Assert.Equal(0, GatherManager.Instance.FinishedCount);
        }

        [Fact]
        public void JsonModePlugInGivesItsInputAsStartAddress()
        {
            PlugInObject plugIn = new JsonMode();
            // JsonMode hands back its input unchanged as the only start URL.
            Assert.Equal(new List<string> { "http://site.test/a.json" }, plugIn.getStartURL("http://site.test/a.json"));
        }
    }
}
