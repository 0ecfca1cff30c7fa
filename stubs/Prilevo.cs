// Stand-in for the Prilevo order system: accepts the orders pushed to it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class Prilevo
    {
        // IDPurchase -> the order JSON as received.
        static readonly Dictionary<long, string> Orders = new Dictionary<long, string>();

        // POST /prilevo/orders, GET /prilevo/orders/{IDPurchase or PRV-IDPurchase}
        public static void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            string method = ctx.Request.HttpMethod;
            if (method == "POST" && path == "/prilevo/orders")
            {
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                JObject order = null;
                try { order = JToken.Parse(body) as JObject; }
                catch (JsonException) { }
                long id = IdPurchase(order);
                if (id <= 0)
                {
                    Program.ReplyJson(ctx, 400, JsonConvert.SerializeObject(new { Ok = false, Message = "Falta IDPurchase" }));
                    return;
                }
                Orders[id] = body;
                Program.ReplyJson(ctx, 200, JsonConvert.SerializeObject(new { Ok = true, PrilevoOrderId = "PRV-" + id.ToString(CultureInfo.InvariantCulture) }));
                return;
            }
            if (method == "GET" && path.StartsWith("/prilevo/orders/", StringComparison.Ordinal))
            {
                string key = Uri.UnescapeDataString(path.Substring("/prilevo/orders/".Length));
                if (key.StartsWith("PRV-", StringComparison.Ordinal)) key = key.Substring(4);
                long id;
                string stored;
                if (long.TryParse(key, NumberStyles.None, CultureInfo.InvariantCulture, out id) && Orders.TryGetValue(id, out stored))
                    Program.ReplyJson(ctx, 200, stored);
                else Program.ReplyJson(ctx, 404, JsonConvert.SerializeObject(new { Ok = false, Message = "Orden desconocida" }));
                return;
            }
            Program.ReplyJson(ctx, 404, JsonConvert.SerializeObject(new { Ok = false, Message = "Operación desconocida" }));
        }

        // The order's IDPurchase when it is a whole number, else 0.
        static long IdPurchase(JObject order)
        {
            JToken t = order == null ? null : order["IDPurchase"];
            if (t == null || t.Type != JTokenType.Integer) return 0;
            try { return (long)t; }
            catch (OverflowException) { return 0; }
        }
    }
}
