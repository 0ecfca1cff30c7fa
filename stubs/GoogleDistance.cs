// Stand-in for the Google Distance Matrix API: distance and duration per destination from the coordinates in the URL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace Stubs
{
    public static class GoogleDistance
    {
        // Average speed of the trip, km/h.
        const double Speed = 30;

        // GET /google/distancematrix/json?origins=lat,lng&destinations=lat1,lng1|lat2,lng2[&key=...]
        public static void Handle(HttpListenerContext ctx)
        {
            // The key parameter is ignored, while the real Distance Matrix API answers
            // REQUEST_DENIED without a valid key.
            if (ctx.Request.Url.AbsolutePath != "/google/distancematrix/json" || ctx.Request.HttpMethod != "GET")
            {
                Program.ReplyJson(ctx, 404, JsonConvert.SerializeObject(new { status = "NOT_FOUND", error_message = "Operación desconocida" }));
                return;
            }
            List<string> originTexts, destinationTexts;
            List<double[]> origins = Points(ctx.Request.QueryString["origins"], out originTexts);
            List<double[]> destinations = Points(ctx.Request.QueryString["destinations"], out destinationTexts);
            if (origins == null || destinations == null)
            {
                Program.ReplyJson(ctx, 200, JsonConvert.SerializeObject(new { status = "INVALID_REQUEST", rows = new object[0] }));
                return;
            }
            var rows = origins.Select(o => new { elements = destinations.Select(d => Element(o, d)).ToList() }).ToList();
            // The address lists echo the coordinate texts as sent, where the real API returns
            // resolved addresses.
            Program.ReplyJson(ctx, 200, JsonConvert.SerializeObject(new
            {
                status = "OK",
                origin_addresses = originTexts,
                destination_addresses = destinationTexts,
                rows,
            }));
        }

        // One origin-destination pair: meters rounded, seconds at Speed (at least a minute).
        static object Element(double[] from, double[] to)
        {
            // Distance here is great-circle and duration assumes a fixed speed, unlike the real
            // API's road distance and routed travel time.
            double km = Haversine(from[0], from[1], to[0], to[1]);
            long meters = (long)Math.Round(km * 1000, MidpointRounding.AwayFromZero);
            long seconds = Math.Max(60, (long)Math.Round(km / Speed * 3600, MidpointRounding.AwayFromZero));
            return new
            {
                status = "OK",
                distance = new { text = (meters / 1000.0).ToString("0.0", CultureInfo.InvariantCulture) + " km", value = meters },
                duration = new { text = ((seconds + 59) / 60).ToString(CultureInfo.InvariantCulture) + " mins", value = seconds },
            };
        }

        // "lat,lng|lat,lng" -> the points (and their texts), or null when missing or not all of them are coordinates.
        static List<double[]> Points(string value, out List<string> texts)
        {
            texts = new List<string>();
            if (string.IsNullOrWhiteSpace(value)) return null;
            var points = new List<double[]>();
            foreach (string part in value.Split('|'))
            {
                string[] ll = part.Split(',');
                double lat, lng;
                if (ll.Length != 2
                    || !double.TryParse(ll[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                    || !double.TryParse(ll[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lng)
                    || lat < -90 || lat > 90 || lng < -180 || lng > 180) return null;
                points.Add(new[] { lat, lng });
                texts.Add(part.Trim());
            }
            return points;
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
    }
}
