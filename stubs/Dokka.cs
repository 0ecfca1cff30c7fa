// Stand-in for the combo (bundle) service Dokka: answers from its own data which packs a SKU has, the stock per shop and the discounts of a cart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class Dokka
    {
        public class Pack
        {
            public string IdPack { get; set; }
            public string Name { get; set; }
            public string Sku { get; set; }
            public int Quantity { get; set; }
            public decimal Price { get; set; }
            public DateTime? StartDate { get; set; }
            public DateTime? EndDate { get; set; }
        }

        // SKU -> its packs, read once from dokka-packs.json beside the exe.
        static readonly Dictionary<string, List<Pack>> Packs = JsonConvert.DeserializeObject<Dictionary<string, List<Pack>>>(
            File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dokka-packs.json")));

        public class Promotion
        {
            public string Codigo { get; set; }
            public string Sku { get; set; }
            public decimal MinQuantity { get; set; }
            public decimal Percent { get; set; }
        }

        public class Line
        {
            public string Sku { get; set; }
            public decimal Quantity { get; set; }
            public decimal Price { get; set; }
        }

        public class DiscountRequest
        {
            public string IdCart { get; set; }
            public List<Line> Lines { get; set; }
            public List<string> Coupons { get; set; }
            public bool Senior { get; set; }
        }

        public class ChainInventoryRequest
        {
            public string IdCart { get; set; }
            public List<string> Skus { get; set; }
        }

        // The promotions a cart line can earn, read once from dokka-promotions.json beside the exe.
        static readonly List<Promotion> Promotions = JsonConvert.DeserializeObject<List<Promotion>>(
            File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dokka-promotions.json")));

        // GET /dokka/combos, POST /dokka/inventory, POST /dokka/chaininventory, POST /dokka/discounts
        public static void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            bool post = ctx.Request.HttpMethod == "POST";
            if (path == "/dokka/combos") Combos(ctx);
            else if (path == "/dokka/inventory" && post) Inventory(ctx);
            else if (path == "/dokka/chaininventory" && post) ChainInventory(ctx);
            else if (path == "/dokka/discounts" && post) Discounts(ctx);
            else Program.ReplyJson(ctx, 404, JsonConvert.SerializeObject(new { Ok = false, Message = "Operación desconocida" }));
        }

        // GET /dokka/combos?sku=X&shop=Y&cart=GUID
        static void Combos(HttpListenerContext ctx)
        {
            var q = ctx.Request.QueryString;
            foreach (string required in new[] { "shop", "cart" })
                if (string.IsNullOrEmpty(q[required]))
                {
                    Program.ReplyJson(ctx, 400, JsonConvert.SerializeObject(new { Ok = false, Message = "Falta el parámetro " + required }));
                    return;
                }
            List<Pack> packs;
            if (!Packs.TryGetValue(q["sku"] ?? "", out packs)) packs = new List<Pack>();
            string json = packs.Count > 0
                ? JsonConvert.SerializeObject(new { Ok = true, Value = packs })
                : JsonConvert.SerializeObject(new { Ok = false, Message = "Sin combos para el SKU", Value = packs });
            Program.ReplyJson(ctx, 200, json);
        }

        // POST /dokka/inventory: the body is a JSON string holding the Criterio JSON (or the Criterio object itself).
        static void Inventory(HttpListenerContext ctx)
        {
            List<string> skus = null;
            try
            {
                JToken body = JToken.Parse(ReadBody(ctx));
                if (body.Type == JTokenType.String) skus = InventoryBus.ParseCriterio((string)body);
                else if (body.Type == JTokenType.Object) skus = InventoryBus.ParseCriterio(body.ToString());
            }
            catch (JsonException) { }
            if (skus == null) InventoryError(ctx, "Criterio inválido");
            else InventoryAnswer(ctx, skus);
        }

        // POST /dokka/chaininventory: {"IdCart","Skus":[...]}
        static void ChainInventory(HttpListenerContext ctx)
        {
            ChainInventoryRequest req = null;
            try { req = JsonConvert.DeserializeObject<ChainInventoryRequest>(ReadBody(ctx)); }
            catch (JsonException) { }
            if (req == null || req.Skus == null) InventoryError(ctx, "Falta la lista de Skus");
            else InventoryAnswer(ctx, req.Skus.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }

        static void InventoryAnswer(HttpListenerContext ctx, IEnumerable<string> skus)
        {
            Program.ReplyJson(ctx, 200, JsonConvert.SerializeObject(new { Ok = true, Value = InventoryBus.Rows(skus), Messages = new object[0] }));
        }

        static void InventoryError(HttpListenerContext ctx, string description)
        {
            Program.ReplyJson(ctx, 400, JsonConvert.SerializeObject(new
            {
                Ok = false,
                Value = new object[0],
                Messages = new[] { new { Code = "DKINV0001", Description = description } },
            }));
        }

        // POST /dokka/discounts: each promotion whose SKU is in the cart is applied when the quantity reaches its minimum.
        static void Discounts(HttpListenerContext ctx)
        {
            DiscountRequest req = null;
            try { req = JsonConvert.DeserializeObject<DiscountRequest>(ReadBody(ctx)); }
            catch (JsonException) { }
            if (req == null || (req.Lines != null && req.Lines.Any(l => l == null)))
            {
                Program.ReplyJson(ctx, 400, JsonConvert.SerializeObject(new { Ok = false, Message = "El cuerpo no es una solicitud de descuentos válida" }));
                return;
            }
            List<Line> lines = req.Lines ?? new List<Line>();
            var validated = new List<object>();
            foreach (Promotion p in Promotions)
            {
                List<Line> mine = lines.Where(l => l.Sku == p.Sku).ToList();
                if (mine.Count == 0) continue;
                decimal quantity = mine.Sum(l => l.Quantity), amount = mine.Sum(l => l.Price * l.Quantity);
                bool applied = quantity >= p.MinQuantity;
                validated.Add(new
                {
                    p.Codigo,
                    p.Sku,
                    Aplicado = applied ? 1 : 0,
                    Descuento = applied ? Math.Round(amount * p.Percent / 100, 2, MidpointRounding.AwayFromZero) : 0m,
                });
            }
            var rejected = (req.Coupons ?? new List<string>())
                .Where(c => !Promotions.Any(p => p.Codigo == c))
                .Select(c => (object)new { Codigo = c, Estado = new { Mensaje = "Cupón no reconocido por Dokka" } })
                .ToList();
            Program.ReplyJson(ctx, 200, JsonConvert.SerializeObject(new
            {
                ImpulsoComercialValidado = validated,
                ImpulsoComercialRechazado = rejected,
                ConvenioCodigo = req.Senior ? "9700" : null,
            }));
        }

        static string ReadBody(HttpListenerContext ctx)
        {
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) return reader.ReadToEnd();
        }
    }
}
