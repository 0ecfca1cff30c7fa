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
    /// Productos recomendados por el servicio de recomendaciones (RecommendationUrl). Cada respuesta es el JSON
    /// { Message, ServiceResponse, MessagesResponse }.
    /// </summary>
    public class Product
    {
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
            var skus = JObject.Parse(recommendation)["Skus"].Select(s => (string)s).ToList();
            var products = new Lanlanix.BLCart.Product.Product().GetProductsLandingBySKU(skus).OrderBy(p => skus.IndexOf(p.SKU)).ToList();
            return ResponseObject.Serialize(new
            {
                Message = products.Count == 0 ? "INF0001" : "OK0001",
                ServiceResponse = products.Count == 0 ? "" : ResponseObject.Serialize(products),
                MessagesResponse = "[]"
            });
        }

        public string GetRecommendedProductsBySku(string sku, int top)
        {
            return Answer(Call("sku/" + Uri.EscapeDataString(sku ?? "") + "?top=" + top, null));
        }

        // Recomendaciones para los productos del carrito; INF0001 si el carrito no existe
        public string GetRecommendedProductsByIDCart(string idCart, int top)
        {
            Guid id;
            var cart = Guid.TryParse(idCart, out id) ? Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(id) : null;
            if (cart == null)
                return ResponseObject.Serialize(new { Message = "INF0001", ServiceResponse = "", MessagesResponse = "[]" });
            return Answer(Call("cart", ResponseObject.Serialize(new { Skus = cart.ProductQueue.Select(l => l.Sku), Top = top })));
        }

        // Registra en el servicio que se mostró o escogió una recomendación (el argumento)
        public string InsertRecommendedProductLog(string argument)
        {
            string answer = Call("log", ResponseObject.Serialize(new { Argument = argument, Date = DateTime.Now }));
            return ResponseObject.Serialize(new { Message = "OK0001", ServiceResponse = answer, MessagesResponse = "[]" });
        }
    }
}
