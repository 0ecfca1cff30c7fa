using Lanlanix.DALCart;
using Lanlanix.Shared.Maps;
using Lanlanix.Shared.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net;

namespace Lanlanix.BLCart.Shop
{
    /// <summary>
    /// La tienda activa más cercana a un punto, a cuántos km, y sus áreas de entrega.
    /// </summary>
    public class NearestShopAndDeliveryAreaResult
    {
        public ShopView.ShopView Shop { get; set; }
        public decimal DistanceKm { get; set; }
        public List<DeliveryArea> DeliveryAreas { get; set; }

        // Distancia en línea recta, en km
        public static decimal Distance(decimal lat1, decimal lon1, decimal lat2, decimal lon2)
        {
            double rad = Math.PI / 180, dLat = (double)(lat2 - lat1) * rad, dLon = (double)(lon2 - lon1) * rad;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos((double)lat1 * rad) * Math.Cos((double)lat2 * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
            return Math.Round((decimal)(6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a))), 2);
        }

        private static NearestShopAndDeliveryAreaResult Result(ShopView.ShopView shop, decimal distance)
        {
            return new NearestShopAndDeliveryAreaResult { Shop = shop, DistanceKm = distance, DeliveryAreas = new DeliveryArea().GetDeliveryAreaByIDShop(shop.IDShop) };
        }

        // Entre las que tienen un área de entrega activa, la más cercana en línea recta; con pIsAPIS, por la distancia de manejo
        // de la matriz de distancias entre las tres más cercanas (si está habilitada). null si no hay tiendas
        public static NearestShopAndDeliveryAreaResult GetNearestShopAndDeliveryArea(MapPoint point, bool pIsAPIS)
        {
            var shops = ShopView.ShopView.GetShopsByLocation(0, 0, 0).Where(s => new DeliveryArea().GetDeliveryAreaByIDShop(s.IDShop).Count > 0)
                .Select(s => new { Shop = s, Km = Distance(point.Latitude, point.Longitude, s.Latitude, s.Longitude) }).OrderBy(s => s.Km).ToList();
            if (shops.Count == 0)
                return null;
            if (!pIsAPIS || !Setting.Settings.AllowDistanceMatrix)
                return Result(shops[0].Shop, shops[0].Km);
            var near = shops.Take(3).ToList();
            Func<decimal, decimal, string> text = (lat, lon) => lat.ToString(CultureInfo.InvariantCulture) + "," + lon.ToString(CultureInfo.InvariantCulture);
            string url = ConfigurationManager.AppSettings["GoogleDistanceMatrixUrl"] + "?origins=" + text(point.Latitude, point.Longitude)
                + "&destinations=" + string.Join("%7C", near.Select(s => text(s.Shop.Latitude, s.Shop.Longitude)));
            using (var client = new WebClient())
            {
                var elements = JObject.Parse(client.DownloadString(url))["rows"][0]["elements"].ToList();
                int best = Enumerable.Range(0, near.Count).OrderBy(i => (int)elements[i]["distance"]["value"]).First();
                return Result(near[best].Shop, Math.Round((int)elements[best]["distance"]["value"] / 1000m, 2));
            }
        }

        // La tienda que entrega en el distrito al menor costo; null si ninguna
        public static NearestShopAndDeliveryAreaResult GetNearestShopAndDeliveryArea(int idProvince, int idCanton, int idDistrict)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var area = db.DeliveryAreas.Where(a => a.IsActive && a.IDAddressProvince == idProvince && a.IDAddressCanton == idCanton && a.IDAddressDistrict == idDistrict
                    && db.Shops.Any(s => s.IDShop == a.IDShop && s.IsActive)).OrderBy(a => a.DeliveryCost).FirstOrDefault();
                if (area == null)
                    return null;
                var shop = ShopView.ShopView.GetShopsByLocation(0, 0, 0).First(s => s.IDShop == area.IDShop);
                return new NearestShopAndDeliveryAreaResult { Shop = shop, DeliveryAreas = new List<DeliveryArea> { area } };
            }
        }
    }
}
