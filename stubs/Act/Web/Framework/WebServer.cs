// Stand-in for xsp4, the web server that Act! web runs under here: Debian 12's xsp4 (4.2) does not start under its
// Mono 6.8 (TypeLoadException: Mono.Security no longer holds Mono.Security.Protocol.Tls). ActWebServer.exe
// (stubs/Act/Web/Server) creates this object in the site's own application domain (System.Web.Hosting
// .ApplicationHost, the site's bin/ and web.config) and it hands each request of an HttpListener to ASP.NET.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Act.Web.Framework.Core
{
    public partial class WebServer : MarshalByRefObject
    {
        private HttpListener listener;

        public override object InitializeLifetimeService() { return null; }

        /// <summary>Serves the site on <paramref name="prefix"/> (e.g. http://127.0.0.1:8090/).</summary>
        public void Start(string prefix)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => HttpRuntime.ProcessRequest(new WorkerRequest(context)));
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Stops serving when <paramref name="stop"/>; else only shows that the site's domain is still there.</summary>
        public void Stop(bool stop) { if (stop) listener.Close(); }

        /// <summary>One request: read from the listener's request, the answer buffered and sent at its end.</summary>
        private class WorkerRequest : HttpWorkerRequest
        {
            private readonly HttpListenerContext context;
            private readonly byte[] body;
            private readonly MemoryStream output = new MemoryStream();

            public WorkerRequest(HttpListenerContext context)
            {
                this.context = context;
                MemoryStream input = new MemoryStream();
                context.Request.InputStream.CopyTo(input);
                body = input.ToArray();
            }

            private HttpListenerRequest Request { get { return context.Request; } }

            public override string GetUriPath() { return Uri.UnescapeDataString(Request.Url.AbsolutePath); }
            public override string GetQueryString() { return Request.Url.Query.TrimStart('?'); }
            public override string GetRawUrl() { return Request.RawUrl; }
            public override string GetHttpVerbName() { return Request.HttpMethod; }
            public override string GetHttpVersion() { return "HTTP/" + Request.ProtocolVersion; }
            public override string GetRemoteAddress() { return Request.RemoteEndPoint.Address.ToString(); }
            public override int GetRemotePort() { return Request.RemoteEndPoint.Port; }
            public override string GetLocalAddress() { return Request.LocalEndPoint.Address.ToString(); }
            public override int GetLocalPort() { return Request.LocalEndPoint.Port; }
            public override string GetServerName() { return Request.Url.Host; }
            public override string GetAppPath() { return HttpRuntime.AppDomainAppVirtualPath; }
            public override string GetAppPathTranslated() { return HttpRuntime.AppDomainAppPath; }
            public override string GetFilePath() { return GetUriPath(); }
            public override string GetFilePathTranslated() { return MapPath(GetFilePath()); }
            public override string GetPathInfo() { return ""; }

            public override string MapPath(string virtualPath)
            {
                string relative = virtualPath.Substring(Math.Min(virtualPath.Length, GetAppPath().TrimEnd('/').Length)).TrimStart('/');
                return Path.Combine(GetAppPathTranslated(), relative.Replace('/', Path.DirectorySeparatorChar));
            }

            public override string GetKnownRequestHeader(int index) { return Request.Headers[GetKnownRequestHeaderName(index)]; }
            public override string GetUnknownRequestHeader(string name) { return Request.Headers[name]; }

            public override string[][] GetUnknownRequestHeaders()
            {
                string[][] headers = new string[Request.Headers.Count][];
                for (int i = 0; i < headers.Length; i++)
                    headers[i] = new[] { Request.Headers.GetKey(i), Request.Headers.Get(i) };
                return headers;
            }

            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

            public override void SendStatus(int statusCode, string statusDescription)
            {
                context.Response.StatusCode = statusCode;
                context.Response.StatusDescription = statusDescription;
            }

            public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) context.Response.ContentType = value;
                else if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || name.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase)) { }
                else context.Response.Headers.Add(name, value);
            }

            public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }

            public override void SendResponseFromFile(string filename, long offset, long length)
            {
                using (FileStream f = File.OpenRead(filename))
                {
                    f.Seek(offset, SeekOrigin.Begin);
                    byte[] data = new byte[length < 0 ? f.Length - offset : length];
                    SendResponseFromMemory(data, f.Read(data, 0, data.Length));
                }
            }

            public override void SendResponseFromFile(IntPtr handle, long offset, long length) { throw new NotSupportedException(); }

            public override void FlushResponse(bool finalFlush) { }

            public override void EndOfRequest()
            {
                try
                {
                    context.Response.ContentLength64 = output.Length;
                    output.WriteTo(context.Response.OutputStream);
                    context.Response.Close();
                }
                catch (Exception e) { Console.Error.WriteLine(e.Message); }
            }
        }
    }
}
