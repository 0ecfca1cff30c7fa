using Lanlanix.DALCart;
using Lanlanix.DALCart.Models;
using Lanlanix.Shared.Request;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;

namespace Lanlanix.BLCart.Cart.Purchase.PaymentMethod
{
    /// <summary>
    /// Llamadas a las pasarelas de pago Credomatic, FAC y PowerTranz, cuyas direcciones son CredomaticUrl, FACUrl y PowerTranzUrl.
    /// </summary>
    internal static class Gateway
    {
        private static string Url(string gateway)
        {
            return ConfigurationManager.AppSettings[gateway + "Url"];
        }

        private static string Send(string url, string json)
        {
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                try
                {
                    if (json == null)
                        return client.DownloadString(url);
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    return client.UploadString(url, json);
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    using (var reader = new System.IO.StreamReader(ex.Response.GetResponseStream()))
                        return reader.ReadToEnd();
                }
            }
        }

        private static string CardRequest(string orderId, CreditCard card, decimal amount)
        {
            return ResponseObject.Serialize(new { OrderId = orderId, card.CardNumber, card.ExpirationDate, card.CVV, Amount = amount });
        }

        // Autoriza el cobro de la tarjeta
        public static global::Credomatic.CredomaticResponseAPP Authorize(string gateway, string orderId, CreditCard card, decimal amount)
        {
            return ResponseObject.Deserialize<global::Credomatic.CredomaticResponseAPP>(Send(Url(gateway) + "authorize", CardRequest(orderId, card, amount)));
        }

        // Inicia el 3-D Secure de la orden: la pasarela decide el cobro y devuelve la página que el cliente debe enviar
        public static string ThreeDS(string gateway, string orderId, CreditCard card, decimal amount)
        {
            return Send(Url(gateway) + "3ds", CardRequest(orderId, card, amount));
        }

        // Resultado del cobro de la orden que pasó por 3-D Secure
        public static global::Credomatic.CredomaticResponseAPP Transaction(string gateway, string orderId)
        {
            return ResponseObject.Deserialize<global::Credomatic.CredomaticResponseAPP>(Send(Url(gateway) + "transaction/" + Uri.EscapeDataString(orderId), null));
        }

        public static void SaveHtml(string gateway, long? idPurchase, string orderId, string html)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                db.GatewayHtmls.Add(new GatewayHtml { Gateway = gateway, IDPurchase = idPurchase, OrderId = orderId, Html = html, CreateDate = DateTime.Now });
                db.SaveChanges();
            }
        }

        // Última página 3-D Secure guardada de la pasarela para la preorden o la orden; null si no hay
        public static string Html(string gateway, long? idPurchase, string orderId)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.GatewayHtmls.Where(h => h.Gateway == gateway && (idPurchase == null || h.IDPurchase == idPurchase) && (orderId == null || h.OrderId == orderId))
                    .OrderByDescending(h => h.IDGatewayHtml).Select(h => h.Html).FirstOrDefault();
            }
        }
    }
}

namespace Lanlanix.BLCart.Cart.Purchase.PaymentMethod.FAC
{
    /// <summary>
    /// Campos con que la pasarela devuelve al comercio el resultado del 3-D Secure.
    /// </summary>
    public class FACRedirect3DSecureResponse
    {
        public string OrderID { get; set; }
        public string ResponseCode { get; set; }
        public string ReasonCode { get; set; }
        public string ReasonCodeDesc { get; set; }
        public string AuthCode { get; set; }
        public string ReferenceNo { get; set; }
    }

    /// <summary>
    /// Páginas 3-D Secure de Credomatic y FAC guardadas por compra o por orden de la APP.
    /// </summary>
    public static class Authorize3DSResponse
    {
        public static string GetHTMLResponseByPurchaseID(long idPurchase)
        {
            return Gateway.Html("Credomatic", idPurchase, null) ?? Gateway.Html("FAC", idPurchase, null);
        }

        public static string GetAPPHTMLResponseByOrderID(string orderId)
        {
            return Gateway.Html("FAC", null, orderId);
        }
    }
}

namespace Lanlanix.BLCart.Cart.Purchase.PaymentMethod.PowerTranz
{
    /// <summary>
    /// Páginas 3-D Secure de PowerTranz guardadas por compra o por orden externa.
    /// </summary>
    public static class ThreeDSecureAuthenticationResponse
    {
        public static string GetPowerTranzHTMLResponseByPurchaseID(long idPurchase)
        {
            return Gateway.Html("PowerTranz", idPurchase, null);
        }

        public static string GetExternalPowerTranzHTMLResponseByOrderID(string orderId)
        {
            return Gateway.Html("PowerTranz", null, orderId);
        }
    }
}

namespace Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Credomatic
{
    /// <summary>
    /// Marca de tarjeta aceptada.
    /// </summary>
    public class CardType
    {
        [Key]
        public int IDCardType { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public static List<CardType> GetAllActiveCardTypes()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.CardTypes.Where(t => t.IsActive).OrderBy(t => t.Name).ToList();
            }
        }
    }

    /// <summary>
    /// Tarjeta guardada de un cliente: la máscara y la tarjeta cifrada como la envió el cliente.
    /// </summary>
    public class SavedCard
    {
        [Key]
        public Guid IDSavedCard { get; set; }
        public int IDClient { get; set; }
        public string CardMask { get; set; }
        public string CardName { get; set; }
        public string CardText { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreateDate { get; set; }

        // Las tarjetas activas del cliente, sin la tarjeta cifrada
        public static List<SavedCard> GetAllActiveSavedCardsByIDClient(int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var cards = db.SavedCards.Where(c => c.IDClient == idClient && c.IsActive).OrderBy(c => c.CreateDate).ToList();
                cards.ForEach(c => c.CardText = null);
                return cards;
            }
        }

        public static bool InactivateSavedCard(Guid? idSavedCard)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var card = db.SavedCards.FirstOrDefault(c => c.IDSavedCard == idSavedCard && c.IsActive);
                if (card == null)
                    return false;
                card.IsActive = false;
                return db.SaveChanges() == 1;
            }
        }

        internal static Guid Save(int idClient, CreditCard card, string cardText)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var saved = new SavedCard { IDSavedCard = Guid.NewGuid(), IDClient = idClient, CardMask = card.MaskedNumber(), CardName = card.CardName, CardText = cardText, IsActive = true, CreateDate = DateTime.Now };
                db.SavedCards.Add(saved);
                db.SaveChanges();
                return saved.IDSavedCard;
            }
        }
    }
}
