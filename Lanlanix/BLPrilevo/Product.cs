/*
 * Gives Prilevo's Product the BLBomba product searches with Prilevo result types, and reads
 * recommendations from an HTTP service. Searches call the base method and convert its list through
 * Copy. Recommendation methods send a request to the configured service through Call, then Answer
 * looks up the returned SKUs as landing products through BLCart and wraps them in the JSON
 * envelope. The cart variant first loads the cart to send its SKUs, and the log variant returns
 * the service's raw reply inside the same envelope.
 */
using Lanlanix.Shared.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;

namespace Lanlanix.BLPrilevo.Product
{
    /// <summary>
    /// Producto resumido de Prilevo, y los productos recomendados por el servicio de recomendaciones (RecommendationUrl),
    /// cuyas respuestas son el JSON { Message, ServiceResponse, MessagesResponse }.
    /// </summary>
    public class Product : Lanlanix.BLBomba.Product.Product
    {
        /// <summary>
        /// A JSON round trip through ResponseObject that rebuilds each base product as a Prilevo
        /// Product.
        /// </summary>
        private static List<Product> Copy(List<Lanlanix.BLBomba.Product.Product> products)
        {
            return ResponseObject.Deserialize<List<Product>>(ResponseObject.Serialize(products));
        }

        public new List<Product> GetAllReducedProductsByFilter(short idProductCategory, int idShop, int idDeliveryMethod, int idProduct, int top)
        {
            return Copy(base.GetAllReducedProductsByFilter(idProductCategory, idShop, idDeliveryMethod, idProduct, top));
        }

        // Los mismos cuyo nombre o marca contiene el argumento, del producto idProduct (0 = todos)
        public List<Product> GetAllActiveReducedProductByCategoryAndBrand(string argument, short idProductCategory, int idShop, int idDeliveryMethod, int idProduct)
        {
            // The base call takes no product id, so this filter runs in memory after the copy.
            return Copy(base.GetAllActiveReducedProductByCategoryAndBrand(argument, idProductCategory, idShop, idDeliveryMethod)).Where(p => idProduct == 0 || p.IDProduct == idProduct).ToList();
        }

        public new List<Product> GetProductsByPhoneticSearch(string argument, int idProductCategory)
        {
            return Copy(base.GetProductsByPhoneticSearch(argument, idProductCategory));
        }

        public new List<Product> GetProductsByPhoneticSearchAPIS(string argument, int idProductCategory)
        {
            return Copy(base.GetProductsByPhoneticSearchAPIS(argument, idProductCategory));
        }

        public new List<Product> PhoneticSearchReducedProductLink(string argument, int idProductCategory)
        {
            return Copy(base.PhoneticSearchReducedProductLink(argument, idProductCategory));
        }

        /// <summary>
        /// The path is appended to RecommendationUrl with no separator added. A null body sends a
        /// GET; otherwise the body is POSTed as JSON. WebClient throws on HTTP errors, and nothing
        /// here catches them.
        /// </summary>
        private static string Call(string path, string body)
        {
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                string url = ConfigurationManager.AppSettings["RecommendationUrl"] + path;
                if (body == null)
                    return client.DownloadString(url);
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return client.UploadString(url, body);
            }
        }

        // Los productos activos de los SKUs recomendados, en su orden
        private static string Answer(string recommendation)
        {
            // Expects a Skus array in the reply and reads each element as a string.
            var skus = JObject.Parse(recommendation)["Skus"].Select(s => (string)s).ToList();
            // Sorts by position in the service's list, so for Skus [B, A] the result is B, then A.
            // A product whose SKU is not in the list gets index -1 and sorts first.
            var products = new Lanlanix.BLCart.Product.Product().GetProductsLandingBySKU(skus).OrderBy(p => skus.IndexOf(p.SKU)).ToList();
            // ServiceResponse is itself serialized JSON, so callers decode twice. When no product
            // was found, the result is INF0001 with an empty string.
            return ResponseObject.Serialize(new
            {
                Message = products.Count == 0 ? "INF0001" : "OK0001",
                ServiceResponse = products.Count == 0 ? "" : ResponseObject.Serialize(products),
                MessagesResponse = "[]"
            });
        }

        public string GetRecommendedProductsBySku(string sku, int top)
        {
            // A null sku becomes empty, and the value is escaped so slashes or spaces stay inside
            // one path segment.
            return Answer(Call("sku/" + Uri.EscapeDataString(sku ?? "") + "?top=" + top, null));
        }

        // Recomendaciones para los productos del carrito; INF0001 si el carrito no existe
        public string GetRecommendedProductsByIDCart(string idCart, int top)
        {
            Guid id;
            // An id that is not a Guid skips the load and gives the same INF0001 as an unknown
            // cart.
            var cart = Guid.TryParse(idCart, out id) ? Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(id) : null;
            if (cart == null)
                return ResponseObject.Serialize(new { Message = "INF0001", ServiceResponse = "", MessagesResponse = "[]" });
            return Answer(Call("cart", ResponseObject.Serialize(new { Skus = cart.ProductQueue.Select(l => l.Sku), Top = top })));
        }

        // Registra en el servicio que se mostró o escogió una recomendación (el argumento)
        public string InsertRecommendedProductLog(string argument)
        {
            // Message is OK0001 whenever the call returns, and the service's reply text is passed
            // through without being decoded.
            string answer = Call("log", ResponseObject.Serialize(new { Argument = argument, Date = DateTime.Now }));
            return ResponseObject.Serialize(new { Message = "OK0001", ServiceResponse = answer, MessagesResponse = "[]" });
        }
    }
}
