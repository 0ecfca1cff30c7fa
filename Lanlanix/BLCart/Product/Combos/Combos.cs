using Lanlanix.DALCart;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;

namespace Lanlanix.BLCart.Product.Combos
{
    /// <summary>
    /// Combo (paquete) que ofrece el servicio de combos Dokka para un SKU: IdPack, el SKU, cuántas unidades y a qué precio, y su vigencia.
    /// </summary>
    public class Combos
    {
        public string IdPack { get; set; }
        public string Name { get; set; }
        public string Sku { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public Product Product { get; set; }

        // Respuesta de Dokka para el SKU en la tienda y el carrito: { "Ok": true, "Value": [combos] }; idPack filtra un paquete
        public static string GetCombosFromDokka(string sku, string shopCode, Guid idCart, int? idPack = null)
        {
            string url = ConfigurationManager.AppSettings["DokkaUrl"] + "combos?sku=" + Uri.EscapeDataString(sku ?? "")
                + "&shop=" + Uri.EscapeDataString(shopCode ?? "") + "&cart=" + idCart + (idPack.HasValue ? "&pack=" + idPack.Value : "");
            using (var client = new WebClient())
            {
                client.Encoding = System.Text.Encoding.UTF8;
                return client.DownloadString(url);
            }
        }

        // Deja los combos vigentes, con precio y cuyo SKU es de un producto activo
        public static List<Combos> ValidateCombos(List<Combos> combos)
        {
            DateTime now = DateTime.Now;
            using (var db = new LanlanixBaseCartEntities())
            {
                var products = db.Products.Where(p => p.Status == Product.ActiveStatus);
                var active = products.Select(p => p.SKU).ToList()
                    .Concat(db.ProductAttributes.Where(a => a.IsActive && products.Any(p => p.IDProduct == a.IDProduct)).Select(a => a.SKU).ToList());
                return combos.Where(c => c.Price > 0 && c.Quantity > 0 && active.Contains(c.Sku)
                    && (c.StartDate == null || c.StartDate <= now) && (c.EndDate == null || c.EndDate >= now)).ToList();
            }
        }
    }
}
