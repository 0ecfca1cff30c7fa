/*
 * Builds the JSON body for an Uber delivery quote from a cart's address and the shop that address
 * belongs to, and posts request bodies to the configured UberUrl. It also records each request and
 * response as an UberLog row. POSTCalledUberServices returns either the success body or the error
 * body prefixed with ReplaceERROR, and callers check for that prefix.
 */
using Lanlanix.DALCart;
using Lanlanix.DALCart.Models;
using Lanlanix.Shared.Request;
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;

namespace Lanlanix.BLCart.Cart.CartUberEstimation
{
    /// <summary>
    /// Cotización de envío con Uber (UberUrl) desde la tienda del carrito hasta su dirección.
    /// </summary>
    public static class UBERProvider
    {
        // Cuerpo de delivery_quotes con la tienda y la dirección del carrito
        public static string GetExternalShippingRequest(string cartId)
        {
            var cart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(Guid.Parse(cartId));
            var address = cart.Address;
            using (var db = new LanlanixBaseCartEntities())
            {
                // A cart without an address skips the shop lookup. If no shop has the address's
                // IdShop, the pickup fields are null. With no address, all six fields are null.
                var shop = address == null ? null : db.Shops.FirstOrDefault(s => s.IDShop == address.IdShop);
                return ResponseObject.Serialize(new
                {
                    pickup_address = shop?.Address,
                    pickup_latitude = shop?.Latitude,
                    pickup_longitude = shop?.Longitude,
                    dropoff_address = address?.Address,
                    dropoff_latitude = address?.Latitude,
                    dropoff_longitude = address?.Longitude
                });
            }
        }

        /// <summary>
        /// Each call opens its own context and writes exactly one row, stamped with local time.
        /// Requests are stored with a null RequestId and IsResponse false; responses keep the
        /// RequestId and set IsResponse true.
        /// </summary>
        private static void Log(string body, string cartId, string requestId, bool isResponse, string user, string prog)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                db.UberLogs.Add(new UberLog { IdCart = cartId, RequestId = requestId, IsResponse = isResponse, Body = body, CreateUserId = user, CreateProgId = prog, CreateDate = DateTime.Now });
                db.SaveChanges();
            }
        }

        public static void SaveRequest(string body, string cartId, string user, string prog)
        {
            Log(body, cartId, null, false, user, prog);
        }

        public static void SaveResponse(string body, string cartId, string requestId, string user, string prog)
        {
            Log(body, cartId, requestId, true, user, prog);
        }

        // POST a Uber; una respuesta de error vuelve con la marca ReplaceERROR delante
        public static string POSTCalledUberServices(string body, string path)
        {
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                try
                {
                    // The path is concatenated directly onto the UberUrl setting, so any
                    // separating slash must come from one side or the other. A non-success HTTP
                    // status makes UploadString throw WebException.
                    return client.UploadString(ConfigurationManager.AppSettings["UberUrl"] + path, body);
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    using (var reader = new System.IO.StreamReader(ex.Response.GetResponseStream()))
                        return "ReplaceERROR" + reader.ReadToEnd();
                }
            }
        }
    }
}
