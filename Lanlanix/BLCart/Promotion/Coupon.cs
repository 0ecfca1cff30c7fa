using System;
using System.ComponentModel.DataAnnotations;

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
