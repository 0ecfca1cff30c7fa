using Lanlanix.BLPrilevo.Model;
using Lanlanix.DALCart;
using Lanlanix.Shared.Request;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Globalization;
using System.Linq;

namespace Lanlanix.BLBomba.Inventory
{
    /// <summary>
    /// Consulta de inventario del carrito: SKUs y cantidades separados por coma (o las líneas en ProductsJson),
    /// tienda (0 = todas), dirección del cliente y método de entrega (2 = retiro: tiendas por cercanía).
    /// </summary>
    public class SearchInventory
    {
        public string Skus { get; set; }
        public string Quantities { get; set; }
        public string IDCart { get; set; }
        public int IDShop { get; set; }
        public int IDAddress { get; set; }
        public int IDDeliveryMethod { get; set; }
        public string ProductsJson { get; set; }
    }

    /// <summary>
    /// Existencias de un SKU en una tienda, con su distancia a la dirección del cliente cuando se calculó.
    /// </summary>
    public class InventoryDetail
    {
        public string ProductSKU { get; set; }
        public string ShopCode { get; set; }
        public string ShopName { get; set; }
        public int Quantity { get; set; }
        public int? Distance { get; set; }
        public string DistanceText { get; set; }
        public string Duration { get; set; }
    }

    /// <summary>
    /// Tienda candidata y la dirección (URL) de la matriz de distancias hasta ella.
    /// </summary>
    public class InventoryShopsResponse
    {
        public string Alias { get; set; }
        public string URL { get; set; }
    }

    public class GoogleApiResponse
    {
        public string status { get; set; }
        public List<GoogleApiRow> rows { get; set; }
    }

    public class GoogleApiRow
    {
        public List<GoogleApiElement> elements { get; set; }
    }

    public class GoogleApiElement
    {
        public string status { get; set; }
        public GoogleApiValue distance { get; set; }
        public GoogleApiValue duration { get; set; }
    }

    public class GoogleApiValue
    {
        public string text { get; set; }
        public int value { get; set; }
    }

    /// <summary>
    /// Existencias de un SKU en una tienda, en unidades y en cajas.
    /// </summary>
    public class ApiInventoryResponse
    {
        public string ShopCode { get; set; }
        public string ShopName { get; set; }
        public string Address { get; set; }
        public int UnitsQuantity { get; set; }
        public int BoxesQuantity { get; set; }
    }

    /// <summary>
    /// Producto que se quitó del carrito porque no había existencias.
    /// </summary>
    public class DeletedProductCartWithoutInventory
    {
        [Key]
        public int IDDeletedProductCartWithoutInventory { get; set; }
        public string IDCart { get; set; }
        public string Sku { get; set; }
        public int Quantity { get; set; }
        public string ShopCode { get; set; }
        public DateTime CreateDate { get; set; }

        public bool AddDeletedProductCartWithoutInventory(DeletedProductCartWithoutInventory row)
        {
            if (row == null || string.IsNullOrEmpty(row.Sku))
                return false;
            using (var db = new LanlanixBaseCartEntities())
            {
                db.DeletedProductsCartWithoutInventory.Add(new DeletedProductCartWithoutInventory
                    { IDCart = row.IDCart, Sku = row.Sku, Quantity = row.Quantity, ShopCode = row.ShopCode, CreateDate = DateTime.Now });
                return db.SaveChanges() == 1;
            }
        }
    }

    /// <summary>
    /// Disponibilidad de una línea del carrito: las tiendas con existencias suficientes para la cantidad pedida.
    /// </summary>
    public class InventoryResponse
    {
        public string Sku { get; set; }
        public string Name { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public List<InventoryDetail> InventoryDetailList { get; set; }

        private static List<string> Split(string text)
        {
            return (text ?? "").Split(',').Select(s => s.Trim()).Where(s => s != "").ToList();
        }

        // Los SKUs hermanos (unidad o caja) de los SKUs que no vienen en la lista, como ",sku1,sku2"; "" si no hay
        public static string GetBoxInventorySkus(string skus)
        {
            var list = Split(skus);
            var siblings = list.SelectMany(s => Split(Lanlanix.BLCart.Product.Product.GetProductAttributesSku(s))).Where(s => !list.Contains(s)).Distinct();
            return string.Concat(siblings.Select(s => "," + s));
        }

        // Tiendas con inventario temporal del carrito, cada una con la URL de la matriz de distancias desde la dirección del cliente
        public static List<InventoryShopsResponse> GetInventoryShopsPoints(string idCart, int idAddress)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var address = db.ClientAddresses.FirstOrDefault(a => a.IDClientAddress == idAddress);
                var codes = db.TempInventories.Where(t => t.IDCart == idCart).Select(t => t.CodigoFarmacia).Distinct().ToList();
                var shops = db.Shops.Where(s => codes.Contains(s.Code)).OrderBy(s => s.Code).ToList();
                if (address == null || shops.Count == 0)
                    return new List<InventoryShopsResponse>();
                Func<decimal, decimal, string> point = (lat, lng) => lat.ToString(CultureInfo.InvariantCulture) + "," + lng.ToString(CultureInfo.InvariantCulture);
                string url = ConfigurationManager.AppSettings["GoogleDistanceMatrixUrl"] + "?origins=" + point(address.Latitude, address.Longitude) + "&destinations=";
                return shops.Select(s => new InventoryShopsResponse { Alias = s.Code, URL = url + point(s.Latitude, s.Longitude) }).ToList();
            }
        }

        // Una respuesta por SKU con las tiendas del inventario temporal del carrito que tienen la cantidad; la tienda IDShop si viene,
        // y para retiro en tienda (2) la más cercana primero
        public static List<InventoryResponse> GetProductInventory(int idShop, int idAddress, int idDeliveryMethod, string skus, string quantities, string idCart)
        {
            var quantityList = Split(quantities);
            using (var db = new LanlanixBaseCartEntities())
            {
                var rows = db.TempInventories.Where(t => t.IDCart == idCart).ToList();
                var distances = db.TempShopInventories.Where(t => t.IDCart == idCart).ToList();
                string shopCode = db.Shops.Where(s => s.IDShop == idShop).Select(s => s.Code).FirstOrDefault();
                return Split(skus).Select((sku, i) =>
                {
                    int quantity = i < quantityList.Count ? int.Parse(quantityList[i]) : 1;
                    var details = rows.Where(r => r.Sku == sku && r.Cantidad >= quantity && (idShop == 0 || r.CodigoFarmacia == shopCode))
                        .Select(r =>
                        {
                            var distance = distances.FirstOrDefault(d => d.Alias == r.CodigoFarmacia);
                            return new InventoryDetail { ProductSKU = sku, ShopCode = r.CodigoFarmacia, ShopName = r.Farmacia, Quantity = r.Cantidad,
                                Distance = distance?.Distance, DistanceText = distance?.DistanceText, Duration = distance?.Duration };
                        });
                    details = idDeliveryMethod == 2 ? details.OrderBy(d => d.Distance ?? int.MaxValue) : details.OrderByDescending(d => d.Quantity);
                    return Line(sku, quantity, details.ToList());
                }).ToList();
            }
        }

        private static InventoryResponse Line(string sku, int quantity, List<InventoryDetail> details)
        {
            var product = new Lanlanix.BLCart.Product.Product().GetFullProductBySKU(0, 0, 0, sku).FirstOrDefault();
            var attribute = product?.ProductAttributes.FirstOrDefault(a => a.SKU == sku);
            return new InventoryResponse
            {
                Sku = sku, Quantity = quantity, InventoryDetailList = details,
                Name = product == null ? null : product.Name + (attribute != null ? " " + attribute.Value : ""),
                Price = attribute?.Price ?? product?.Price ?? 0
            };
        }

        // La misma consulta sobre las existencias por tienda del catálogo (sin carrito)
        public static List<InventoryResponse> GetProductInventoryII(int idShop, int idAddress, int idDeliveryMethod, string skus, string quantities)
        {
            var quantityList = Split(quantities);
            using (var db = new LanlanixBaseCartEntities())
            {
                return Split(skus).Select((sku, i) =>
                {
                    int quantity = i < quantityList.Count ? int.Parse(quantityList[i]) : 1;
                    var details = (from ps in db.ProductShops
                                   join s in db.Shops on ps.IDShop equals s.IDShop
                                   join p in db.Products on ps.IDProduct equals p.IDProduct
                                   where p.SKU == sku && ps.Stock >= quantity && (idShop == 0 || s.IDShop == idShop)
                                   orderby ps.Stock descending
                                   select new InventoryDetail { ProductSKU = sku, ShopCode = s.Code, ShopName = s.Name, Quantity = ps.Stock }).ToList();
                    return Line(sku, quantity, details);
                }).ToList();
            }
        }

        // Las líneas con nombre y precio y, sin revisar la cantidad, las tiendas del inventario temporal del carrito que tienen el SKU;
        // la tienda IDShop si viene
        public static List<InventoryResponse> GetProductsInventoryWithoutInventory(int idShop, int idAddress, int idDeliveryMethod, string skus, string quantities, string idCart)
        {
            var quantityList = Split(quantities);
            using (var db = new LanlanixBaseCartEntities())
            {
                var rows = db.TempInventories.Where(t => t.IDCart == idCart).ToList();
                string shopCode = db.Shops.Where(s => s.IDShop == idShop).Select(s => s.Code).FirstOrDefault();
                return Split(skus).Select((sku, i) => Line(sku, i < quantityList.Count ? int.Parse(quantityList[i]) : 1, rows.Where(r => r.Sku == sku && (idShop == 0 || r.CodigoFarmacia == shopCode))
                    .Select(r => new InventoryDetail { ProductSKU = sku, ShopCode = r.CodigoFarmacia, ShopName = r.Farmacia, Quantity = r.Cantidad }).ToList())).ToList();
            }
        }

        // Borra el inventario temporal y las distancias del carrito
        public static void DeleteProductInventotyByIDCart(string idCart)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                db.TempInventories.RemoveRange(db.TempInventories.Where(t => t.IDCart == idCart));
                db.TempShopInventories.RemoveRange(db.TempShopInventories.Where(t => t.IDCart == idCart));
                db.SaveChanges();
            }
        }
    }
}
