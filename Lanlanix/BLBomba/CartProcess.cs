using Lanlanix.BLBomba.srv_Discount;
using Lanlanix.BLCart.Cart.Purchase;
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod.FAC;
using Lanlanix.BLCart.Promotion.Coupon;
using Lanlanix.DALCart;
using Lanlanix.Shared.Request;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;

namespace Lanlanix.BLBomba.CartProcess
{
    /// <summary>
    /// Carrito de la tienda en línea: el pago que vuelve de FAC o PowerTranz, los certificados de regalo y el envío de las compras a Prilevo.
    /// </summary>
    [System.Xml.Serialization.XmlType("BombaCartCheckoutPrilevo")]
    public class CartCheckoutPrilevo : Lanlanix.BLCart.Cart.Cart
    {
        public bool IsValid { get; set; }
        public bool? IsAMEX { get; set; }
        public FACRedirect3DSecureResponse FACRedirect3DSecureResponse { get; set; }

        // Cobra la preorden 3-D Secure pendiente en la pasarela indicada; CHKERR0003 si la preorden es de otra pasarela
        private void GatewayCheckout(string gateway, bool saveCart)
        {
            if (Gateway != gateway)
            {
                Messages = new List<string> { "CHKERR0003" };
                return;
            }
            Checkout(saveCart);
        }

        public void FACCheckout(bool saveCart)
        {
            GatewayCheckout("FAC", saveCart);
        }

        public void PowerTranzCheckout(bool saveCart)
        {
            GatewayCheckout("PowerTranz", saveCart);
        }

        public string ValidateCardBinCouponsTOKEN(Guid idCart)
        {
            return ValidateCardBinCoupons(idCart);
        }

        // Envía a Prilevo (PrilevoUrl) las compras procesadas que todavía no tiene
        public void SendToPrilevo()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                foreach (var purchase in db.Purchases.Where(p => p.Status == Lanlanix.BLCart.Purchase.Purchase.Processed && !p.SentToPrilevo).ToList())
                {
                    var details = db.PurchaseDetails.Where(d => d.IDPurchase == purchase.IDPurchase).ToList();
                    using (var client = new WebClient())
                    {
                        client.Encoding = Encoding.UTF8;
                        client.Headers[HttpRequestHeader.ContentType] = "application/json";
                        client.UploadString(ConfigurationManager.AppSettings["PrilevoUrl"] + "orders", ResponseObject.Serialize(new
                            { purchase.IDPurchase, purchase.InvoiceNumber, purchase.IDClient, purchase.IdShop, purchase.Total, Details = details }));
                    }
                    purchase.SentToPrilevo = true;
                    db.SaveChanges();
                }
            }
        }

        // La línea del servicio de descuentos para el cupón y el producto del carrito: cantidad y precio de la línea, y el monto del cupón si aplica al SKU
        public static InfoArticulo GETProductDiscountFromDB(string coupon, int idProduct, string sku, Guid idCart)
        {
            var cart = LoadCartById<Lanlanix.BLCart.Cart.Cart>(idCart);
            var line = cart?.ProductQueue.FirstOrDefault(l => l.SellingSku() == sku || (l.Sku == sku && l.IdProduct == idProduct));
            using (var db = new LanlanixBaseCartEntities())
            {
                var certificate = db.GiftCertificates.FirstOrDefault(g => g.Code == coupon && g.IsActive);
                return new InfoArticulo
                {
                    Codigo = sku, IdProducto = idProduct, Cupon = coupon, Cantidad = line?.Quantity ?? 0, Precio = line?.UnitPrice ?? 0,
                    Descuento = certificate != null && line != null && (certificate.Sku == null || certificate.Sku == sku) ? Math.Min(certificate.Amount, line.Total) : 0
                };
            }
        }

        // Guarda en el carrito el detalle de los descuentos por línea
        public static void GetProductsDiscount(string idCart, List<InfoArticulo> lines)
        {
            var cart = LoadCartById<Lanlanix.BLCart.Cart.Cart>(Guid.Parse(idCart));
            if (cart == null)
                return;
            cart.PurchaseInfo.CouponDiscountDetail = lines;
            cart.UpdateCartToDB();
        }

        // Agrega el certificado de regalo al carrito: CPNOK0001; CPNVAL0001 no existe o no está activo, CPNVAL0002 vencido,
        // CPNVAL0003 el carrito no lleva su producto, CPNVAL0004 ya está en el carrito; null si el carrito no existe
        public static AddOrDeleteCouponResult ValidateAddGiftCertificateCuponToCart(Guid idCart, string coupon, string sku, int idProduct, int idAttribute, int quantity)
        {
            var cart = LoadCartById<Lanlanix.BLCart.Cart.Cart>(idCart);
            if (cart == null)
                return null;
            GiftCertificate certificate;
            using (var db = new LanlanixBaseCartEntities())
                certificate = db.GiftCertificates.FirstOrDefault(g => g.Code == coupon && g.IsActive);
            var result = new AddOrDeleteCouponResult { Coupon = coupon };
            if (certificate == null)
                result.Code = "CPNVAL0001";
            else if (certificate.ValidUntil.HasValue && certificate.ValidUntil.Value < DateTime.Today)
                result.Code = "CPNVAL0002";
            else if (certificate.Sku != null && !cart.ProductQueue.Any(l => l.SellingSku() == certificate.Sku || l.Sku == certificate.Sku))
                result.Code = "CPNVAL0003";
            else if (cart.PurchaseInfo.GiftCertificateCouponList.Any(c => c.Code == coupon))
                result.Code = "CPNVAL0004";
            else
            {
                cart.PurchaseInfo.GiftCertificateCouponList.Add(new GiftCertificateCoupon { Code = coupon, Amount = certificate.Amount, Bin = certificate.Bin });
                cart.UpdateCartToDB();
                result.IsValid = true;
                result.Code = "CPNOK0001";
                result.Amount = certificate.Amount;
            }
            return result;
        }
    }

    /// <summary>
    /// Comprobante de una compra: la compra con sus líneas, el cliente, la tienda y el estado de entrega.
    /// </summary>
    public class Purchase
    {
        public Lanlanix.BLCart.Purchase.Purchase Detail { get; set; }
        public string ClientName { get; set; }
        public string ShopName { get; set; }
        public string DeliveryStatusName { get; set; }

        public static Purchase GetPurchaseByIDPurchase(long idPurchase)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var purchase = db.Purchases.FirstOrDefault(p => p.IDPurchase == idPurchase);
                if (purchase == null)
                    return null;
                purchase.Details = db.PurchaseDetails.Where(d => d.IDPurchase == idPurchase).ToList();
                return new Purchase
                {
                    Detail = purchase,
                    ClientName = db.Clients.Where(c => c.IDClient == purchase.IDClient).Select(c => c.Name + " " + c.LastName).FirstOrDefault(),
                    ShopName = db.Shops.Where(s => s.IDShop == purchase.IdShop).Select(s => s.Name).FirstOrDefault(),
                    DeliveryStatusName = db.DeliveryStatuses.Where(s => s.IDDeliveryStatus == purchase.DeliveryStatus).Select(s => s.Name).FirstOrDefault()
                };
            }
        }
    }
}

namespace Lanlanix.BLBomba.srv_Discount
{
    /// <summary>
    /// Línea del servicio de descuentos: SKU, producto, cantidad, precio, cupón y el descuento que le toca.
    /// </summary>
    public class InfoArticulo
    {
        public string Codigo { get; set; }
        public int IdProducto { get; set; }
        public int Cantidad { get; set; }
        public decimal Precio { get; set; }
        public string Cupon { get; set; }
        public decimal Descuento { get; set; }
    }
}
