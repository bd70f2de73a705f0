// Stand-in for xsp4 (Debian's mono-xsp4 4.2): that xsp4.exe does not start on Mono 6.8, whose
// Mono.Security no longer has the TLS types its Server and XSPWebSource classes name (TypeLoadException
// at start). This host does the same small job over plain HTTP: it makes an ASP.NET application domain
// for the site folder (System.Web.Hosting.ApplicationHost, as xsp does) and hands every request that an
// HttpListener takes to HttpRuntime.ProcessRequest. Same options as xsp4:
//     mono Landeria.WebHost.exe --address 127.0.0.1 --port 8080 --root example/web
// The site's bin folder must hold Landeria.WebHost.exe (the example's build puts it there).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Landeria.Stubs.WebHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string address = "127.0.0.1", root = ".";
            int port = 8080;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--address") address = args[i + 1];
                else if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--root") root = args[i + 1];
            }
            root = Path.GetFullPath(root);

            Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root);
            host.Start(address, port);
            Console.WriteLine("Listening on http://{0}:{1}/ (root {2})", address, port, root);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>Lives in the site's application domain and serves it.</summary>
    public class Host : MarshalByRefObject
    {
        private HttpListener listener;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Start(string address, int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://{0}:{1}/", address, port));
            listener.Start();
            Thread loop = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => HttpRuntime.ProcessRequest(new ListenerWorkerRequest(ctx)));
                }
            });
            loop.IsBackground = true;
            loop.Start();
        }
    }

    /// <summary>One request: reads from the listener's request, buffers the answer, sends it at the end.</summary>
    public class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext ctx;
        private readonly MemoryStream body = new MemoryStream();
        private readonly string path;

        public ListenerWorkerRequest(HttpListenerContext ctx)
            : base(PageOf(ctx), ctx.Request.Url.Query.TrimStart('?'), null)
        {
            this.ctx = ctx;
            path = "/" + PageOf(ctx);
        }

        // The page relative to the site; a folder asks for its Default.aspx.
        private static string PageOf(HttpListenerContext ctx)
        {
            string page = HttpUtility.UrlDecode(ctx.Request.Url.AbsolutePath).TrimStart('/');
            if (page == "" || page.EndsWith("/")) page += "Default.aspx";
            return page;
        }

        public override string GetHttpVerbName() { return ctx.Request.HttpMethod; }
        public override string GetHttpVersion() { return "HTTP/" + ctx.Request.ProtocolVersion; }
        public override string GetRawUrl() { return ctx.Request.RawUrl; }
        public override string GetUriPath() { return path; }
        public override string GetFilePath() { return path; }
        public override string GetPathInfo() { return ""; }
        public override string GetFilePathTranslated() { return Path.Combine(HttpRuntime.AppDomainAppPath, path.Substring(1)); }
        public override string GetQueryString() { return ctx.Request.Url.Query.TrimStart('?'); }
        public override byte[] GetQueryStringRawBytes() { return Encoding.ASCII.GetBytes(GetQueryString()); }
        public override string GetRemoteAddress() { return ctx.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return ctx.Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return ctx.Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return ctx.Request.LocalEndPoint.Port; }
        public override string GetServerName() { return ctx.Request.Url.Host; }

        public override string GetKnownRequestHeader(int index)
        {
            return ctx.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return ctx.Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            List<string[]> headers = new List<string[]>();
            foreach (string name in ctx.Request.Headers.AllKeys)
            {
                if (GetKnownRequestHeaderIndex(name) < 0)
                    headers.Add(new string[] { name, ctx.Request.Headers[name] });
            }
            return headers.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return null; }
        public override bool IsEntireEntityBodyIsPreloaded() { return false; }

        public override int ReadEntityBody(byte[] buffer, int size)
        {
            return ReadEntityBody(buffer, 0, size);
        }

        public override int ReadEntityBody(byte[] buffer, int offset, int size)
        {
            return ctx.Request.InputStream.Read(buffer, offset, size);
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            ctx.Response.StatusCode = statusCode;
            ctx.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            // The listener writes the length, the framing and the connection headers itself.
            switch (name.ToLowerInvariant())
            {
                case "content-length":
                case "transfer-encoding":
                case "connection":
                case "keep-alive":
                    return;
                case "content-type":
                    ctx.Response.ContentType = value;
                    return;
            }
            ctx.Response.AppendHeader(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            body.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream fs = File.OpenRead(filename))
            {
                if (length < 0) length = fs.Length - offset;
                fs.Seek(offset, SeekOrigin.Begin);
                byte[] data = new byte[length];
                int read = fs.Read(data, 0, data.Length);
                body.Write(data, 0, read);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// HttpWorkerRequest describes FlushResponse as sending pending output to the client, but
        /// this stub does nothing here: the answer stays in body and goes out, with its length,
        /// only in EndOfRequest.
        /// </summary>
        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            try
            {
                ctx.Response.ContentLength64 = body.Length;
                if (ctx.Request.HttpMethod != "HEAD")
                    body.WriteTo(ctx.Response.OutputStream);
            }
            finally
            {
                ctx.Response.Close();
            }
        }
    }
}
