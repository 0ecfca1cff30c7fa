using Lanlanix.BLCart.Cart;
using Lanlanix.DALCart;
using Lanlanix.Shared.Request;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;

namespace Lanlanix.BLPrilevo.CartProcess
{
    /// <summary>
    /// Carrito de Prilevo: el de la tienda en línea, más el pago con millas (MilesUrl), las calificaciones de compra y los
    /// descuentos de Dokka (DokkaUrl) guardados en el carrito.
    /// </summary>
    public class CartCheckoutPrilevo : Lanlanix.BLBomba.CartProcess.CartCheckoutPrilevo
    {
        // Millas que cuesta un monto: una milla por cada MilesColonValue colones, hacia arriba
        public static int ConvertPurchaseAmountToMiles(decimal amount)
        {
            return (int)Math.Ceiling(amount / decimal.Parse(BLEcommerce.Config.Settings.getConfigValue("MilesColonValue"), System.Globalization.CultureInfo.InvariantCulture));
        }

        // Paga el carrito con millas: el proveedor valida el código de un solo uso (otp) del teléfono y descuenta las millas.
        // Aprobado: la compra queda procesada y el carrito comprado; si no, Messages lleva LFMCART004
        public void MilesPaymentCheckoutProcess(bool saveCart, string msisdn, string otp)
        {
            Messages = new List<string>();
            long idPurchase = SavePurchase(Lanlanix.BLCart.Purchase.Purchase.New, "Millas", null);
            string answer;
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                answer = client.UploadString(ConfigurationManager.AppSettings["MilesUrl"] + "redeem", ResponseObject.Serialize(new
                    { Msisdn = msisdn, Otp = otp, Miles = ConvertPurchaseAmountToMiles(PurchaseInfo.TotalWithDiscount), OrderId = idPurchase.ToString() }));
            }
            if ((bool)Newtonsoft.Json.Linq.JObject.Parse(answer)["Ok"])
            {
                UpdatePurchaseStatus(idPurchase, Lanlanix.BLCart.Purchase.Purchase.Processed);
                Lanlanix.BLCart.Cart.Purchase.PurchaseManager.UpdateFlags(Lanlanix.BLCart.Cart.Purchase.PurchaseManager.PurchaseFlags.Authorized, idPurchase, true);
                CartStatus = 2;
                IDPurchase = idPurchase;
            }
            else
            {
                UpdatePurchaseStatus(idPurchase, Lanlanix.BLCart.Purchase.Purchase.Declined);
                Messages.Add("LFMCART004");
            }
            if (saveCart)
                UpdateCartToDB();
        }

        // Envía a Prilevo (PrilevoUrl) la compra procesada; false si no existe o no está procesada
        public static bool SendToPrilevoWCF(long idPurchase)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var purchase = db.Purchases.FirstOrDefault(p => p.IDPurchase == idPurchase && p.Status == Lanlanix.BLCart.Purchase.Purchase.Processed);
                if (purchase == null)
                    return false;
                var details = db.PurchaseDetails.Where(d => d.IDPurchase == idPurchase).ToList();
                using (var client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.UploadString(ConfigurationManager.AppSettings["PrilevoUrl"] + "orders", ResponseObject.Serialize(new
                        { purchase.IDPurchase, purchase.InvoiceNumber, purchase.IDClient, purchase.IdShop, purchase.Total, Details = details }));
                }
                purchase.SentToPrilevo = true;
                return db.SaveChanges() == 1;
            }
        }

        public static new Lanlanix.BLPrilevo.srv_Discount.InfoArticulo GETProductDiscountFromDB(string coupon, int idProduct, string sku, Guid idCart)
        {
            return ResponseObject.Deserialize<Lanlanix.BLPrilevo.srv_Discount.InfoArticulo>(ResponseObject.Serialize(
                Lanlanix.BLBomba.CartProcess.CartCheckoutPrilevo.GETProductDiscountFromDB(coupon, idProduct, sku, idCart)));
        }

        public static void GetProductsDiscount(string idCart, List<Lanlanix.BLPrilevo.srv_Discount.InfoArticulo> lines)
        {
            Lanlanix.BLBomba.CartProcess.CartCheckoutPrilevo.GetProductsDiscount(idCart, ResponseObject.Deserialize<List<Lanlanix.BLBomba.srv_Discount.InfoArticulo>>(ResponseObject.Serialize(lines)));
        }

        // La calificación (1 a 5) de una compra del cliente; false si la compra no es suya
        public static bool SavePurchaseRating(SurveyPurchaseRating rating)
        {
            if (rating == null || rating.Rating < 1 || rating.Rating > 5)
                return false;
            using (var db = new LanlanixBaseCartEntities())
            {
                if (!db.Purchases.Any(p => p.IDPurchase == rating.IDPurchase && p.IDClient == rating.IDClient))
                    return false;
                rating.IDSurveyPurchaseRating = 0;
                rating.CreateDate = DateTime.Now;
                db.SurveyPurchaseRatings.Add(rating);
                return db.SaveChanges() == 1;
            }
        }

        // Pide a Dokka los descuentos de las líneas, cupones y convenio del carrito y guarda la respuesta en el carrito.
        // Devuelve la respuesta, o el mensaje del error de comunicación; "" si el carrito no existe
        public static string ApplyCouponsFromDokka(string idCart)
        {
            var cart = LoadCartById<Lanlanix.BLCart.Cart.Cart>(Guid.Parse(idCart));
            if (cart == null)
                return "";
            string body = ResponseObject.Serialize(new
            {
                IdCart = idCart,
                Lines = cart.ProductQueue.Select(l => new { Sku = l.SellingSku(), l.Quantity, Price = l.UnitPrice }),
                Coupons = cart.PurchaseInfo.GiftCertificateCouponList.Select(c => c.Code),
                Senior = cart.PurchaseInfo.IsSeniorDiscountApplied
            });
            try
            {
                using (var client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    cart.PurchaseInfo.ExternalDiscountResponse = client.UploadString(ConfigurationManager.AppSettings["DokkaUrl"] + "discounts", body);
                }
            }
            catch (WebException ex)
            {
                return ex.Message;
            }
            cart.UpdateCartToDB();
            return cart.PurchaseInfo.ExternalDiscountResponse;
        }

        // Aplica al carrito los descuentos de Dokka guardados (los aplicados); false si no hay respuesta guardada
        public static bool ProcessExternalDiscount(string idCart)
        {
            var cart = LoadCartById<Lanlanix.BLCart.Cart.Cart>(Guid.Parse(idCart));
            if (cart == null || string.IsNullOrEmpty(cart.PurchaseInfo.ExternalDiscountResponse))
                return false;
            var discount = ResponseObject.Deserialize<ExternalDiscount>(cart.PurchaseInfo.ExternalDiscountResponse);
            cart.PurchaseInfo.ExternalDiscount = (discount.ImpulsoComercialValidado ?? new List<ImpulsoComercialValidado>()).Where(d => d.Aplicado == 1).Sum(d => d.Descuento);
            return cart.UpdateCartToDB();
        }

        public static void CleanExternalDiscountResponse(Guid idCart)
        {
            var cart = LoadCartById<Lanlanix.BLCart.Cart.Cart>(idCart);
            if (cart == null)
                return;
            cart.PurchaseInfo.ExternalDiscountResponse = null;
            cart.PurchaseInfo.ExternalDiscount = 0;
            cart.UpdateCartToDB();
        }
    }

    public enum CouponsListType { ActiveNonApplied = 0, Rejected = 1 }

    /// <summary>
    /// Comprobante de una compra.
    /// </summary>
    public class Purchase : Lanlanix.BLBomba.CartProcess.Purchase
    {
        public static new Purchase GetPurchaseByIDPurchase(long idPurchase)
        {
            return ResponseObject.Deserialize<Purchase>(ResponseObject.Serialize(Lanlanix.BLBomba.CartProcess.Purchase.GetPurchaseByIDPurchase(idPurchase)));
        }
    }

    /// <summary>
    /// Cupón de la respuesta de Dokka: ListType 0 válido sin aplicar, 1 rechazado.
    /// </summary>
    public class CouponsResponse
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public int ListType { get; set; }
    }

    /// <summary>
    /// Respuesta de descuentos de Dokka: promociones validadas (aplicadas o no), cupones rechazados y el convenio del cliente.
    /// </summary>
    public class ExternalDiscount
    {
        public List<ImpulsoComercialValidado> ImpulsoComercialValidado { get; set; }
        public List<ImpulsoComercialRechazado> ImpulsoComercialRechazado { get; set; }
        public string ConvenioCodigo { get; set; }
    }

    public class ImpulsoComercialValidado
    {
        public string Codigo { get; set; }
        public string Sku { get; set; }
        public int Aplicado { get; set; }
        public decimal Descuento { get; set; }
    }

    public class ImpulsoComercialRechazado
    {
        public string Codigo { get; set; }
        public EstadoImpulso Estado { get; set; }
    }

    public class EstadoImpulso
    {
        public string Mensaje { get; set; }
    }
}
