using Lanlanix.DALCart;
using Lanlanix.DALCart.Models;
using Lanlanix.Shared.Request;
using Newtonsoft.Json.Linq;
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

        // Respuesta de Dokka para el SKU en la tienda y el carrito: { "Ok": true, "Value": [combos] }, todos los paquetes del SKU;
        // idPack no filtra (quien llama escoge su paquete de la lista)
        public static string GetCombosFromDokka(string sku, string shopCode, Guid idCart, int? idPack = null)
        {
            string url = ConfigurationManager.AppSettings["DokkaUrl"] + "combos?sku=" + Uri.EscapeDataString(sku ?? "")
                + "&shop=" + Uri.EscapeDataString(shopCode ?? "") + "&cart=" + idCart;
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
    
        // El paquete vigente idCombo que Dokka ofrece para el SKU en el carrito; null si no hay
        private static Combos FindPack(string sku, Guid idCart, int idCombo)
        {
            string answer = GetCombosFromDokka(sku, Lanlanix.BLCart.Setting.Settings.DefaultCombosShop, idCart, idCombo);
            if (!answer.Contains("\"Ok\":true"))
                return null;
            var packs = ResponseObject.Deserialize<List<Combos>>(JObject.Parse(answer)["Value"].ToString());
            return ValidateCombos(packs).FirstOrDefault(c => c.IdPack == idCombo.ToString());
        }

        // Código de error de una línea de combo: ERRCOM0004 si Dokka no ofrece el paquete para el SKU, ERRCOM0005 si la
        // cantidad no es la del paquete (sus unidades del mismo SKU, o una, por comboQuantity); "" si sirve o no es de combo
        public static string ValidateComboProduct(string sku, int quantity, Guid idCart, int comboQuantity, int idCombo, bool isItForCombo)
        {
            if (!isItForCombo)
                return "";
            var pack = FindPack(sku, idCart, idCombo);
            if (pack == null)
                return "ERRCOM0004";
            int perCombo = pack.Sku == sku ? pack.Quantity : 1;
            return comboQuantity > 0 && quantity == perCombo * comboQuantity ? "" : "ERRCOM0005";
        }

        // La misma validación para una línea que se edita en su lugar (localCartProductId)
        public static string ValidateComboProductOpen(string sku, int quantity, Guid idCart, int comboQuantity, int idCombo, bool isItForCombo, int localCartProductId)
        {
            return ValidateComboProduct(sku, quantity, idCart, comboQuantity, idCombo, isItForCombo);
        }

        // La línea de combo se puede revisar en la tienda de la dirección del carrito: esa tienda vende el producto del SKU
        public static bool ValidateAddressProduct(string sku, Guid idCart)
        {
            var cart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(idCart);
            if (cart == null || cart.Address == null || cart.Address.IdShop == 0)
                return false;
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.ProductShops.Any(s => s.IDShop == cart.Address.IdShop
                    && db.Products.Any(p => p.IDProduct == s.IDProduct && (p.SKU == sku || db.ProductAttributes.Any(a => a.IDProduct == p.IDProduct && a.SKU == sku))));
            }
        }

        // Aplica al carrito el precio del paquete idCombo de cada SKU (uno, o una lista JSON) cuyas unidades son del mismo SKU;
        // false si alguno no tiene el paquete
        public static bool ProcessExternalCombos(string skus, string idCart, int idCombo)
        {
            var list = skus.TrimStart().StartsWith("[") ? ResponseObject.Deserialize<List<string>>(skus) : new List<string> { skus };
            bool applied = true;
            using (var db = new LanlanixBaseCartEntities())
            {
                foreach (var sku in list)
                {
                    var pack = FindPack(sku, Guid.Parse(idCart), idCombo);
                    applied &= pack != null;
                    if (pack != null && pack.Sku == sku)
                        db.CartCombos.Add(new CartCombo { IdCart = Guid.Parse(idCart), IdCombo = idCombo, Sku = sku, PackPrice = pack.Price, PackQuantity = pack.Quantity });
                }
                db.SaveChanges();
            }
            return applied;
        }
    }
}
