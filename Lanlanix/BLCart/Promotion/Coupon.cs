using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Lanlanix.BLCart.Promotion.Coupon
{
    /// <summary>
    /// Certificado de regalo: un monto que se descuenta del carrito; con Sku solo vale si el carrito lleva ese producto,
    /// con Bin solo se paga con tarjetas que empiezan con esos dígitos.
    /// </summary>
    public class GiftCertificate
    {
        [Key]
        public int IDGiftCertificate { get; set; }
        public string Code { get; set; }
        public decimal Amount { get; set; }
        public string Sku { get; set; }
        public string Bin { get; set; }
        public DateTime? ValidUntil { get; set; }
        public bool IsActive { get; set; }

        // Agrega el certificado al carrito (para la línea del producto idProduct, si viene) o lo quita: CPNDEL0001 quitado,
        // CPNVAL0005 no estaba en el carrito; los códigos de agregar son los de ValidateAddGiftCertificateCuponToCart; null si el carrito no existe
        public static AddOrDeleteCouponResult AddOrDeleteCoupon(Guid idCart, string coupon, bool add, int? idProduct)
        {
            var cart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(idCart);
            if (cart == null)
                return null;
            if (add)
            {
                var line = cart.ProductQueue.FirstOrDefault(l => idProduct.HasValue && l.IdProduct == idProduct.Value);
                return Lanlanix.BLBomba.CartProcess.CartCheckoutPrilevo.ValidateAddGiftCertificateCuponToCart(idCart, coupon, line?.SellingSku() ?? "",
                    idProduct ?? 0, line?.SelectedAttributes?.FirstOrDefault()?.IdProductAttribute ?? 0, line?.Quantity ?? 0);
            }
            int removed = cart.PurchaseInfo.GiftCertificateCouponList.RemoveAll(c => c.Code == coupon);
            if (removed > 0)
                cart.UpdateCartToDB();
            return new AddOrDeleteCouponResult { IsValid = removed > 0, Code = removed > 0 ? "CPNDEL0001" : "CPNVAL0005", Coupon = coupon };
        }
    }

    /// <summary>
    /// Resultado de agregar un cupón al carrito: su código de mensaje y el monto aplicado.
    /// </summary>
    public class AddOrDeleteCouponResult
    {
        public bool IsValid { get; set; }
        public string Code { get; set; }
        public string Coupon { get; set; }
        public decimal Amount { get; set; }
    }
}
