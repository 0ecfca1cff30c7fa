using System;
using System.ComponentModel.DataAnnotations;

namespace Lanlanix.DALCart.Models
{
    /// <summary>
    /// Carrito guardado como XML. Status: 0 abierto, 1 con una preorden 3-D Secure pendiente (InvoiceNumber), 2 comprado.
    /// </summary>
    public class StoredCart
    {
        [Key]
        public Guid IdCart { get; set; }
        public int IdClient { get; set; }
        public byte Status { get; set; }
        public string InvoiceNumber { get; set; }
        public string CartXML { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime UpdateDate { get; set; }
    }

    /// <summary>
    /// Combo de Dokka aplicado a líneas de un carrito: el paquete cuesta PackPrice por PackQuantity unidades del SKU.
    /// </summary>
    public class CartCombo
    {
        [Key]
        public int IDCartCombo { get; set; }
        public Guid IdCart { get; set; }
        public int IdCombo { get; set; }
        public string Sku { get; set; }
        public decimal PackPrice { get; set; }
        public int PackQuantity { get; set; }
    }

    /// <summary>
    /// Bitácora de productos quitados del carrito: Action 1 vaciar, 2 quitar.
    /// </summary>
    public class CartRemovalLog
    {
        [Key]
        public int IDCartRemovalLog { get; set; }
        public Guid IdCart { get; set; }
        public string Sku { get; set; }
        public int Action { get; set; }
        public int IdCombo { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>
    /// Respuesta de una pasarela de pago a una compra (IDPurchase) o a una orden de la APP (Orderid), por paso.
    /// </summary>
    public class GatewayLog
    {
        [Key]
        public int IDGatewayLog { get; set; }
        public long? IDPurchase { get; set; }
        public string Gateway { get; set; }
        public string Step { get; set; }
        public string IDClient { get; set; }
        public int Response { get; set; }
        public string Response_code { get; set; }
        public string Responsetext { get; set; }
        public string Authcode { get; set; }
        public string Transactionid { get; set; }
        public string Orderid { get; set; }
        public string Avsresponse { get; set; }
        public string Cvvresponse { get; set; }
        public decimal Amount { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>
    /// Página 3-D Secure que devolvió la pasarela para una preorden (IDPurchase) o una orden externa (OrderId).
    /// </summary>
    public class GatewayHtml
    {
        [Key]
        public int IDGatewayHtml { get; set; }
        public string Gateway { get; set; }
        public long? IDPurchase { get; set; }
        public string OrderId { get; set; }
        public string Html { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>
    /// Solicitud o respuesta de cotización de envío a Uber.
    /// </summary>
    public class UberLog
    {
        [Key]
        public int IDUberLog { get; set; }
        public string IdCart { get; set; }
        public string RequestId { get; set; }
        public bool IsResponse { get; set; }
        public string Body { get; set; }
        public string CreateUserId { get; set; }
        public string CreateProgId { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>
    /// Correo en cola para enviar.
    /// </summary>
    public class QueuedEmail
    {
        [Key]
        public int IDQueuedEmail { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool Sent { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>
    /// Estado de entrega de una compra.
    /// </summary>
    public class DeliveryStatus
    {
        [Key]
        public int IDDeliveryStatus { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// SMS en cola para enviar.
    /// </summary>
    public class QueuedSms
    {
        [Key]
        public int IDQueuedSms { get; set; }
        public string To { get; set; }
        public string Body { get; set; }
        public bool Sent { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
