// Stand-ins for outside servers: one HttpListener on http://127.0.0.1:{port}/, each request sent to a handler by its path prefix.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace Stubs
{
    public static class Program
    {
        // Path prefix -> handler; each new stand-in adds one line here.
        static readonly Dictionary<string, Action<HttpListenerContext>> Handlers = new Dictionary<string, Action<HttpListenerContext>>
        {
            { "/dokka/", Dokka.Handle },
            { "/credomatic/", CardGateway.Handle },
            { "/fac/", CardGateway.Handle },
            { "/powertranz/", CardGateway.Handle },
            { "/uber/", Uber.Handle },
            { "/google/", GoogleDistance.Handle },
            { "/recommendations/", Recommendations.Handle },
            { "/prilevo/", Prilevo.Handle },
            { "/miles/", Miles.Handle },
        };

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            // The SOAP inventory bus is a WCF host of its own, one port above.
            InventoryBus.Start(port + 1);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("stubs listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    Action<HttpListenerContext> handler = null;
                    foreach (var h in Handlers)
                        if (ctx.Request.Url.AbsolutePath.StartsWith(h.Key, StringComparison.Ordinal)) handler = h.Value;
                    if (handler == null) Reply(ctx, 404, "text/plain; charset=utf-8", "Not found: " + ctx.Request.Url.AbsolutePath);
                    else handler(ctx);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    try { Reply(ctx, 500, "text/plain; charset=utf-8", ex.Message); } catch { }
                }
            }
        }

        public static void Reply(HttpListenerContext ctx, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        public static void ReplyJson(HttpListenerContext ctx, int status, string json)
        {
            Reply(ctx, status, "application/json; charset=utf-8", json);
        }
    }
}
