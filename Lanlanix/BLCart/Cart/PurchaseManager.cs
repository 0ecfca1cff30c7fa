/*
 * Holds the payment and pricing state of a cart's purchase: payment method, gift coupons, senior
 * discount, shipping, coupon and external discounts, and totals. Its two static helpers work on a
 * stored purchase by IDPurchase, each with its own LanlanixBaseCartEntities context.
 * saveCredomaticResponse adds one gateway log row, and UpdateFlags sets one boolean column of the
 * purchase row.
 */
using Lanlanix.DALCart;
using Lanlanix.DALCart.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanlanix.BLCart.Cart.Purchase
{
    /// <summary>
    /// Datos de la compra del carrito: método de pago, envío, descuentos, cupones y totales.
    /// </summary>
    public class PurchaseManager
    {
        /// <summary>
        /// The coupon list starts empty, so coupons can be added without a null check.
        /// </summary>
        public PurchaseManager()
        {
            GiftCertificateCouponList = new List<GiftCertificateCoupon>();
        }
        /// <summary>
        /// Each member maps to one boolean column that UpdateFlags sets on the purchase row.
        /// </summary>
        public enum PurchaseFlags { Stocked, AuthorizedPreorder, Authorized, ConfirmationEmailSent, InvoiceEmailSent, IsHistorical }

        public string OnBehalf { get; set; }
        public Lanlanix.BLCart.Cart.Purchase.PaymentMethod.PaymentMethod CartPaymentMethod { get; set; }
        public List<GiftCertificateCoupon> GiftCertificateCouponList { get; set; }
        public bool IsSeniorDiscountApplied { get; set; }
        public decimal ExternalShippingCost { get; set; }
        public decimal ExternalShippingCostWithoutTaxes { get; set; }
        public decimal SubTotal { get; set; }
        public decimal Taxes { get; set; }
        public decimal ShippingCost { get; set; }
        public decimal Discount { get; set; }
        public decimal CouponDiscount { get; set; }
        // Descuentos de Dokka: la respuesta guardada y el monto aplicado
        public string ExternalDiscountResponse { get; set; }
        public decimal ExternalDiscount { get; set; }
        // Detalle por línea de los descuentos de los cupones
        public List<Lanlanix.BLBomba.srv_Discount.InfoArticulo> CouponDiscountDetail { get; set; }
        public decimal Total { get; set; }
        // El total ya lleva todos los descuentos
        public decimal TotalWithDiscount
        {
            // Returns Total as is; nothing is subtracted here.
            get { return Total; }
        }

        // Guarda la respuesta de la pasarela para la compra
        public static bool saveCredomaticResponse(global::Credomatic.CredomaticResponse response, long idPurchase, string step, string idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Copies the purchase's Gateway value into the log. If no purchase has that id,
                // the value is null, but the row is still saved.
                db.GatewayLogs.Add(new GatewayLog
                {
                    IDPurchase = idPurchase, Step = step, IDClient = idClient, Response = response.Response, Response_code = response.Response_code,
                    Responsetext = response.Responsetext, Authcode = response.Authcode, Transactionid = response.Transactionid, Orderid = response.Orderid,
                    Avsresponse = response.Avsresponse, Cvvresponse = response.Cvvresponse, CreateDate = DateTime.Now,
                    Gateway = db.Purchases.Where(p => p.IDPurchase == idPurchase).Select(p => p.Gateway).FirstOrDefault()
                });
                // True only when exactly the one log row was written.
                return db.SaveChanges() == 1;
            }
        }

        public static void UpdateFlags(PurchaseFlags flag, long idPurchase, bool value)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var purchase = db.Purchases.FirstOrDefault(p => p.IDPurchase == idPurchase);
                // An unknown purchase id is ignored without error.
                if (purchase == null)
                    return;
                switch (flag)
                {
                    case PurchaseFlags.Stocked: purchase.Stocked = value; break;
                    case PurchaseFlags.AuthorizedPreorder: purchase.AuthorizedPreorder = value; break;
                    case PurchaseFlags.Authorized: purchase.Authorized = value; break;
                    case PurchaseFlags.ConfirmationEmailSent: purchase.ConfirmationEmailSent = value; break;
                    case PurchaseFlags.InvoiceEmailSent: purchase.InvoiceEmailSent = value; break;
                    case PurchaseFlags.IsHistorical: purchase.IsHistorical = value; break;
                }
                // If the flag already has that value, Entity Framework sees no change and nothing
                // is written.
                db.SaveChanges();
            }
        }
    }

    /// <summary>
    /// Cupón de certificado de regalo; con Bin solo vale con tarjetas que empiezan con esos dígitos.
    /// </summary>
    public class GiftCertificateCoupon
    {
        public string Code { get; set; }
        public decimal Amount { get; set; }
        public string Bin { get; set; }
    }
}
