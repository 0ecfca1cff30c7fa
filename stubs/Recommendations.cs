// Stand-in for the product recommendation service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class Recommendations
    {
        // SKU -> the SKUs recommended with it, best first; read once from recommendations.json beside the exe.
        static readonly Dictionary<string, List<string>> BySku = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(
            File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "recommendations.json")));

        static long lastLog;

        // GET /recommendations/sku/{sku}?top=N, POST /recommendations/cart, POST /recommendations/log
        public static void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            string method = ctx.Request.HttpMethod;
            if (method == "GET" && path.StartsWith("/recommendations/sku/", StringComparison.Ordinal))
            {
                string sku = Uri.UnescapeDataString(path.Substring("/recommendations/sku/".Length));
                int top;
                string topText = ctx.Request.QueryString["top"];
                if (string.IsNullOrEmpty(topText)) top = 0;
                else if (!int.TryParse(topText, NumberStyles.Integer, CultureInfo.InvariantCulture, out top) || top < 0)
                {
                    Fail(ctx, 400, "top debe ser un entero no negativo");
                    return;
                }
                List<string> skus;
                if (!BySku.TryGetValue(sku, out skus)) skus = new List<string>();
                Program.ReplyJson(ctx, 200, JsonConvert.SerializeObject(new { Ok = true, Skus = Top(skus, top) }));
                return;
            }
            if (method == "POST" && path == "/recommendations/cart")
            {
                JObject body = ReadObject(ctx);
                JArray given = body == null ? null : body["Skus"] as JArray;
                JToken topToken = body == null ? null : body["Top"];
                if (given == null || given.Any(t => t.Type != JTokenType.String)
                    || (topToken != null && topToken.Type != JTokenType.Integer && topToken.Type != JTokenType.Null))
                {
                    Fail(ctx, 400, "Se espera {\"Skus\":[...],\"Top\":N}");
                    return;
                }
                var skus = given.Select(t => (string)t).ToList();
                var union = new List<string>();
                foreach (string sku in skus)
                {
                    List<string> recs;
                    if (BySku.TryGetValue(sku, out recs))
                        union.AddRange(recs.Where(r => !skus.Contains(r) && !union.Contains(r)));
                }
                int top = topToken == null || topToken.Type == JTokenType.Null ? 0 : (int)topToken;
                Program.ReplyJson(ctx, 200, JsonConvert.SerializeObject(new { Ok = true, Skus = Top(union, top) }));
                return;
            }
            if (method == "POST" && path == "/recommendations/log")
            {
                if (ReadObject(ctx) == null)
                {
                    Fail(ctx, 400, "El cuerpo no es un objeto JSON");
                    return;
                }
                Program.ReplyJson(ctx, 200, JsonConvert.SerializeObject(new { Ok = true, Id = Interlocked.Increment(ref lastLog) }));
                return;
            }
            Fail(ctx, 404, "Operación desconocida");
        }

        // The first top ones when top > 0, else all.
        static List<string> Top(List<string> skus, int top)
        {
            return top > 0 ? skus.Take(top).ToList() : skus;
        }

        // The body as a JSON object, or null when it is not one.
        static JObject ReadObject(HttpListenerContext ctx)
        {
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            try { return JToken.Parse(body) as JObject; }
            catch (JsonException) { return null; }
        }

        static void Fail(HttpListenerContext ctx, int status, string message)
        {
            Program.ReplyJson(ctx, status, JsonConvert.SerializeObject(new { Ok = false, Message = message }));
        }
    }
}
