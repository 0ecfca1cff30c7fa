// Stand-in for the Uber Direct delivery quote: a fee computed from the distance between the two points.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class Uber
    {
        // POST /uber/delivery_quotes
        public static void Handle(HttpListenerContext ctx)
        {
            if (ctx.Request.Url.AbsolutePath != "/uber/delivery_quotes" || ctx.Request.HttpMethod != "POST")
            {
                Program.ReplyJson(ctx, 404, JsonConvert.SerializeObject(new { code = "not_found", message = "Operación desconocida" }));
                return;
            }
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            JObject q;
            try { q = JObject.Parse(body); }
            catch (JsonException)
            {
                Invalid(ctx, "El cuerpo no es un objeto JSON válido");
                return;
            }

            double? pickupLat = Number(q, "pickup_latitude"), pickupLng = Number(q, "pickup_longitude");
            double? dropoffLat = Number(q, "dropoff_latitude"), dropoffLng = Number(q, "dropoff_longitude");
            var missing = new List<string>();
            if (string.IsNullOrWhiteSpace((string)q["dropoff_address"])) missing.Add("dropoff_address");
            if (dropoffLat == null || dropoffLat == 0) missing.Add("dropoff_latitude");
            if (dropoffLng == null || dropoffLng == 0) missing.Add("dropoff_longitude");
            if (pickupLat == null) missing.Add("pickup_latitude");
            if (pickupLng == null) missing.Add("pickup_longitude");
            if (missing.Count > 0)
            {
                Invalid(ctx, (missing.Count == 1 ? "Falta el parámetro " : "Faltan los parámetros ") + string.Join(", ", missing));
                return;
            }

            double km = Haversine(pickupLat.Value, pickupLng.Value, dropoffLat.Value, dropoffLng.Value);
            long fee = (long)Math.Round((1000 + 350 * km) * 100, MidpointRounding.AwayFromZero);
            int duration = 15 + (int)Math.Ceiling(3 * km);
            Program.ReplyJson(ctx, 200, JsonConvert.SerializeObject(new
            {
                kind = "delivery_quote",
                id = "dqt_" + Hash16(body),
                fee,
                currency = "crc",
                duration,
                distance_km = Math.Round(km, 2),
            }));
        }

        static void Invalid(HttpListenerContext ctx, string message)
        {
            Program.ReplyJson(ctx, 400, JsonConvert.SerializeObject(new { code = "invalid_params", message }));
        }

        // A number field, or null when it is missing, null or not a number.
        static double? Number(JObject q, string name)
        {
            JToken t = q[name];
            if (t == null || t.Type == JTokenType.Null) return null;
            try { return (double)t; }
            catch (Exception) { return null; }
        }

        // Great-circle distance in km.
        static double Haversine(double lat1, double lng1, double lat2, double lng2)
        {
            double rad = Math.PI / 180;
            double dLat = (lat2 - lat1) * rad, dLng = (lng2 - lng1) * rad;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                     + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(a));
        }

        // 16 hex characters from the request body: the same body always gives the same quote id.
        static string Hash16(string body)
        {
            using (var sha = SHA256.Create())
            {
                byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(body));
                return BitConverter.ToString(h, 0, 8).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
