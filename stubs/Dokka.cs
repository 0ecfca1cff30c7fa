// Stand-in for the combo (bundle) service Dokka: answers from its own data which packs a SKU has.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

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

        // GET /dokka/combos?sku=X&shop=Y&cart=GUID[&pack=N]
        public static void Handle(HttpListenerContext ctx)
        {
            var q = ctx.Request.QueryString;
            if (ctx.Request.Url.AbsolutePath != "/dokka/combos")
            {
                Program.ReplyJson(ctx, 404, JsonConvert.SerializeObject(new { Ok = false, Message = "Operación desconocida" }));
                return;
            }
            foreach (string required in new[] { "shop", "cart" })
                if (string.IsNullOrEmpty(q[required]))
                {
                    Program.ReplyJson(ctx, 400, JsonConvert.SerializeObject(new { Ok = false, Message = "Falta el parámetro " + required }));
                    return;
                }
            List<Pack> packs;
            if (!Packs.TryGetValue(q["sku"] ?? "", out packs)) packs = new List<Pack>();
            string pack = q["pack"];
            if (!string.IsNullOrEmpty(pack)) packs = packs.Where(p => p.IdPack == pack).ToList();
            string json = packs.Count > 0
                ? JsonConvert.SerializeObject(new { Ok = true, Value = packs })
                : JsonConvert.SerializeObject(new { Ok = false, Message = "Sin combos para el SKU", Value = packs });
            Program.ReplyJson(ctx, 200, json);
        }
    }
}
