/*
 * Extends the BLBomba inventory types and adds calls to the service whose base address is the
 * DokkaUrl app setting. Base results become this namespace's types through a JSON round trip. Only
 * properties that survive that round trip carry over, and the added fields keep their defaults.
 * Raw service answers are returned as strings. SaveDokkaResponse stores the inventory rows in
 * TempInventories under a cart id, and DeleteTempData passes a cart id to the context method of
 * the same name.
 */
using Lanlanix.BLPrilevo.Model;
using Lanlanix.Shared.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;

namespace Lanlanix.BLPrilevo.Inventory
{
    /// <summary>
    /// Disponibilidad de una línea del carrito (LocalCartProductId) según el inventario de Dokka (DokkaUrl).
    /// NoComboForShop marca la línea cuyo combo no se puede dar en la tienda.
    /// </summary>
    public class InventoryResponse : Lanlanix.BLBomba.Inventory.InventoryResponse
    {
        /// <summary>
        /// Filled only by GetProductInventoryJSON, so a caller can match each result to the cart
        /// line it was asked for.
        /// </summary>
        public int LocalCartProductId { get; set; }
        public bool NoComboForShop { get; set; }

        /// <summary>
        /// Serializing the base list and deserializing it as the derived type converts the whole
        /// list in one step. Fields that exist only in the derived type, such as NoComboForShop,
        /// come back with their defaults.
        /// </summary>
        private static List<InventoryResponse> Copy(List<Lanlanix.BLBomba.Inventory.InventoryResponse> lines)
        {
            return ResponseObject.Deserialize<List<InventoryResponse>>(ResponseObject.Serialize(lines));
        }

        public static new List<InventoryShopsResponse> GetInventoryShopsPoints(string idCart, int idAddress)
        {
            return ResponseObject.Deserialize<List<InventoryShopsResponse>>(ResponseObject.Serialize(Lanlanix.BLBomba.Inventory.InventoryResponse.GetInventoryShopsPoints(idCart, idAddress)));
        }

        /// <summary>
        /// Declared with new, so these hide the base statics. A call made through the BLBomba type
        /// still returns the base types.
        /// </summary>
        public static new List<InventoryResponse> GetProductInventory(int idShop, int idAddress, int idDeliveryMethod, string skus, string quantities, string idCart)
        {
            return Copy(Lanlanix.BLBomba.Inventory.InventoryResponse.GetProductInventory(idShop, idAddress, idDeliveryMethod, skus, quantities, idCart));
        }

        public static new List<InventoryResponse> GetProductsInventoryWithoutInventory(int idShop, int idAddress, int idDeliveryMethod, string skus, string quantities, string idCart)
        {
            return Copy(Lanlanix.BLBomba.Inventory.InventoryResponse.GetProductsInventoryWithoutInventory(idShop, idAddress, idDeliveryMethod, skus, quantities, idCart));
        }

        /// <summary>
        /// Sends a synchronous POST with a JSON body. The path is appended directly to DokkaUrl, so
        /// the setting must already end with a separator. WebClient throws WebException on an HTTP
        /// error status, and this method lets it propagate to the caller.
        /// </summary>
        private static string Post(string path, string body)
        {
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return client.UploadString(ConfigurationManager.AppSettings["DokkaUrl"] + path, body);
            }
        }

        // Inventario de Dokka para el criterio (JSON como texto): JSON de { Ok, Value: filas, Messages }
        public static string GetDokkaInventory(string criterio)
        {
            // The criterio text is sent as the request body exactly as given, with no parsing.
            return Post("inventory", criterio);
        }

        // Solicitud del inventario de la cadena para los SKUs del carrito
        public static string GetDokkaInventoryRequest(string idCart, string skus)
        {
            // Trims the entries and drops blank ones, so " A, ,B" becomes ["A","B"] and null
            // becomes an empty list. The box SKUs that the base finds for the same raw string are
            // then appended without removing duplicates.
            var list = (skus ?? "").Split(',').Select(s => s.Trim()).Where(s => s != "").ToList();
            list.AddRange((Lanlanix.BLBomba.Inventory.InventoryResponse.GetBoxInventorySkus(skus) ?? "").Split(',').Where(s => s != ""));
            return ResponseObject.Serialize(new { IdCart = idCart, Skus = list });
        }

        public static string GetInventoryByChain(string request)
        {
            return Post("chaininventory", request);
        }

        public static void DeleteTempData(Guid idCart)
        {
            using (var db = new PELNEVOCartEntities())
                db.DeleteTempData(idCart);
        }

        // Guarda las filas de inventario (JSON) del carrito; false si no hay ninguna
        public static bool SaveDokkaResponse(string idCart, string rows)
        {
            // Accepts either a JSON array or a JSON string that holds an array. The second form is
            // unwrapped and parsed again. Malformed input throws here, before any row is added.
            var list = JToken.Parse(rows).Type == JTokenType.String ? JArray.Parse((string)JToken.Parse(rows)) : JArray.Parse(rows);
            using (var db = new PELNEVOCartEntities())
            {
                foreach (var row in list)
                    db.TempInventories.Add(new TempInventory
                    {
                        Sku = (string)row["Sku"], CodigoFarmacia = (string)row["CodigoFarmacia"], Farmacia = (string)row["Farmacia"],
                        Cantidad = (int)(decimal)row["Cantidad"], IDCart = idCart, CreateDate = DateTime.Now, CreateProgId = "SERVICE", CreateUserId = "SERVICE"
                    });
                return db.SaveChanges() > 0;
            }
        }

        // Una respuesta por línea (JSON de las líneas del carrito: LocalCartProductId, Sku o la variante en SelectedAttributes, Quantity)
        public static List<InventoryResponse> GetProductInventoryJSON(int idShop, int idAddress, int idDeliveryMethod, string productsJson, string idCart)
        {
            // A null deserialization result turns into an empty list, which gives an empty result.
            var lines = ResponseObject.Deserialize<List<Lanlanix.BLCart.Cart.Product.CartProduct>>(productsJson) ?? new List<Lanlanix.BLCart.Cart.Product.CartProduct>();
            var results = new List<InventoryResponse>();
            foreach (var line in lines)
            {
                // The base is called once per line, with the line's selling SKU and its quantity
                // as strings. Only the first response is used, so an empty base response throws.
                var found = Lanlanix.BLBomba.Inventory.InventoryResponse.GetProductInventory(idShop, idAddress, idDeliveryMethod, line.SellingSku(), line.Quantity.ToString(), idCart)[0];
                // Only the listed fields are copied. NoComboForShop stays false.
                results.Add(new InventoryResponse
                {
                    LocalCartProductId = line.LocalCartProductId, Sku = found.Sku, Name = found.Name, Quantity = found.Quantity,
                    Price = found.Price, InventoryDetailList = found.InventoryDetailList
                });
            }
            return results;
        }
    }

    /// <summary>
    /// These empty subclasses expose the base inventory types under this namespace and add no
    /// members.
    /// </summary>
    public class SearchInventory : Lanlanix.BLBomba.Inventory.SearchInventory
    {
    }

    public class InventoryShopsResponse : Lanlanix.BLBomba.Inventory.InventoryShopsResponse
    {
    }

    public class ApiInventoryResponse : Lanlanix.BLBomba.Inventory.ApiInventoryResponse
    {
    }

    public class DeletedProductCartWithoutInventory : Lanlanix.BLBomba.Inventory.DeletedProductCartWithoutInventory
    {
    }

    /// <summary>
    /// The lowercase property names mirror the JSON keys of the response, and each row holds a list
    /// of elements with their own status, distance and duration.
    /// </summary>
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
        public Lanlanix.BLBomba.Inventory.GoogleApiValue distance { get; set; }
        public Lanlanix.BLBomba.Inventory.GoogleApiValue duration { get; set; }
    }
}
