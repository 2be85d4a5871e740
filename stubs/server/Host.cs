// Stand-in for the real server: hosts Mono's System.Web in-process and feeds it the requests of an
// HttpListener on 127.0.0.1. CommonService.asmx goes to System.Web; the pages come from Pages.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace LearningCenter.Server
{
    public class Host : MarshalByRefObject
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            string dir = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')).FullName;
            Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/LearningCenter", dir);
            host.Run(port);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Run(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/LearningCenter/");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                if (ctx.Request.Url.AbsolutePath.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase))
                    HttpRuntime.ProcessRequest(new ListenerWorkerRequest(ctx));
                else
                    Pages.Serve(ctx);
            }
        }
    }

    class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private HttpListenerContext ctx;

        public ListenerWorkerRequest(HttpListenerContext ctx)
            : base(ctx.Request.Url.AbsolutePath.Substring("/LearningCenter/".Length), ctx.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            this.ctx = ctx;
        }

        public override string GetHttpVerbName() { return ctx.Request.HttpMethod; }
        public override string GetKnownRequestHeader(int index) { return ctx.Request.Headers[GetKnownRequestHeaderName(index)]; }
        public override string[][] GetUnknownRequestHeaders()
        {
            return ctx.Request.Headers.AllKeys.Where(k => GetKnownRequestHeaderIndex(k) < 0).Select(k => new[] { k, ctx.Request.Headers[k] }).ToArray();
        }
        public override bool IsEntireEntityBodyIsPreloaded() { return false; }
        public override byte[] GetPreloadedEntityBody() { return null; }
        public override int ReadEntityBody(byte[] buffer, int size) { return ctx.Request.InputStream.Read(buffer, 0, size); }
        public override string GetServerName() { return ctx.Request.Url.Host; }
        public override int GetLocalPort() { return ctx.Request.Url.Port; }
        public override string GetRemoteAddress() { return ctx.Request.RemoteEndPoint.Address.ToString(); }
        public override void SendStatus(int statusCode, string statusDescription) { ctx.Response.StatusCode = statusCode; }
        public override void SendUnknownResponseHeader(string name, string value) { ctx.Response.AddHeader(name, value); }
        public override void SendResponseFromMemory(byte[] data, int length) { ctx.Response.OutputStream.Write(data, 0, length); }
        public override void FlushResponse(bool finalFlush) { ctx.Response.OutputStream.Flush(); }
        public override void EndOfRequest() { ctx.Response.Close(); }

        public override void SendKnownResponseHeader(int index, string value)
        {
            if (index == HeaderContentLength) ctx.Response.ContentLength64 = long.Parse(value);
            else if (index == HeaderContentType) ctx.Response.ContentType = value;
            else if (index != HeaderTransferEncoding) ctx.Response.AddHeader(GetKnownResponseHeaderName(index), value);
        }
    }
}
