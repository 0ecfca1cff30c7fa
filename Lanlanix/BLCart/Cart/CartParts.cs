using Lanlanix.DALCart;
using Lanlanix.Shared.Request;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Lanlanix.BLCart.Cart
{
    /// <summary>
    /// Error de validación del carrito: código y descripción.
    /// </summary>
    public class CartError
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}

namespace Lanlanix.BLCart.Cart.Product
{
    using Lanlanix.BLCart.Cart.Product.Attribute;

    /// <summary>
    /// Línea del carrito. Sku es el del producto; la variante escogida va en SelectedAttributes[0] (Sku3).
    /// LocalCartProductId identifica la línea dentro del carrito.
    /// </summary>
    public class CartProduct
    {
        public CartProduct()
        {
            SelectedAttributes = new List<CartProductAttribute>();
        }
        public int LocalCartProductId { get; set; }
        public int IdProduct { get; set; }
        public string Sku { get; set; }
        public string Name { get; set; }
        public int IdProductCategory { get; set; }
        public string ImageURL { get; set; }
        public int Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal TaxPercent { get; set; }
        public decimal Total { get; set; }
        public List<CartProductAttribute> SelectedAttributes { get; set; }
        public int ComboQuantity { get; set; }
        public int IdCombo { get; set; }
        public bool IsItForCombo { get; set; }
        public bool AddToQueue { get; set; }
        public bool InEdition { get; set; }

        // SKU que se vende: el de la variante o el del producto
        public string SellingSku()
        {
            return SelectedAttributes != null && SelectedAttributes.Count > 0 ? SelectedAttributes[0].Sku3 : Sku;
        }

        public void updateProductInfoFromDB()
        {
            updateProductInfoFromDB(0);
        }

        // Nombre, categoría, imagen, impuesto y precio (de la tienda, si se vende en ella) del producto activo del SKU; IdProduct 0 si no existe
        internal void updateProductInfoFromDB(int idShop)
        {
            string sku = SellingSku();
            using (var db = new LanlanixBaseCartEntities())
            {
                var attribute = db.ProductAttributes.FirstOrDefault(a => a.SKU == sku && a.IsActive);
                int idProduct = attribute != null ? attribute.IDProduct : 0;
                var product = db.Products.FirstOrDefault(p => p.Status == Lanlanix.BLCart.Product.Product.ActiveStatus && (p.SKU == sku || p.IDProduct == idProduct));
                if (product == null)
                {
                    IdProduct = 0;
                    return;
                }
                var shop = db.ProductShops.FirstOrDefault(s => s.IDProduct == product.IDProduct && s.IDShop == idShop);
                IdProduct = product.IDProduct;
                Sku = product.SKU;
                Name = product.Name + (attribute != null ? " " + attribute.Value : "");
                IdProductCategory = product.IDProductCategory;
                ImageURL = product.ImageURL;
                TaxPercent = product.Taxes ?? 0;
                UnitPrice = attribute?.Price ?? (shop != null ? shop.Price : product.BasePrice ?? 0);
                if (attribute != null)
                    SelectedAttributes = new List<CartProductAttribute> { new CartProductAttribute
                        { IdProductAttribute = attribute.IDProductAttribute, Sku3 = attribute.SKU, Name = attribute.AttributeName, Value = attribute.Value } };
            }
        }
    }
}

namespace Lanlanix.BLCart.Cart.Product.Attribute
{
    /// <summary>
    /// Variante escogida de una línea; Sku3 es su SKU.
    /// </summary>
    public class CartProductAttribute
    {
        public int IdProductAttribute { get; set; }
        public string Sku3 { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

namespace Lanlanix.BLCart.Cart.Product.ProductSet
{
    /// <summary>
    /// Set de productos dentro del carrito.
    /// </summary>
    public class CartProductSet
    {
        public int IdProductSet { get; set; }
        public string Name { get; set; }
    }
}

namespace Lanlanix.BLCart.Cart.Client
{
    /// <summary>
    /// Cliente del carrito y sus datos de factura electrónica.
    /// </summary>
    public class ClientInfo
    {
        public int IdClient { get; set; }
        public bool SendElectronicInvoice { get; set; }
        public string Identification { get; set; }
        public string EconomicActivityCode { get; set; }
        public string EconomicActivityDescription { get; set; }

        // Con factura electrónica, la identificación lleva de 9 a 12 dígitos y la actividad económica 6
        public static List<string> ValidateClientInfo(Guid idCart, string identification, string economicActivityCode, bool sendElectronicInvoice)
        {
            var errors = new List<string>();
            if (!sendElectronicInvoice)
                return errors;
            if (identification == null || !Regex.IsMatch(identification, @"^\d{9,12}$"))
                errors.Add("EINVVAL0001");
            if (economicActivityCode == null || !Regex.IsMatch(economicActivityCode, @"^\d{6}$"))
                errors.Add("EINVVAL0002");
            return errors;
        }
    }
}

namespace Lanlanix.BLCart.Cart.Client.ClientAddress
{
    /// <summary>
    /// Dirección y forma de entrega del carrito: a domicilio (distrito y punto) o retiro en una tienda (IdShop).
    /// </summary>
    public class CartAddress
    {
        public int IdClientAddress { get; set; }
        public int? IdDeliveryArea { get; set; }
        public int IdDeliveryMethod { get; set; }
        public int IdShop { get; set; }
        public int IdAddressProvince { get; set; }
        public int IdAddressCanton { get; set; }
        public int IdAddressDistrict { get; set; }
        public string Address { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public int TableNumber { get; set; }
        public string PickupTime { get; set; }
        public decimal DeliveryCost { get; set; }
    }
}

namespace Lanlanix.BLCart.Cart.Purchase.Tax
{
    /// <summary>
    /// Impuesto y su porcentaje.
    /// </summary>
    public class Tax
    {
        [Key]
        public int IDTax { get; set; }
        public string Name { get; set; }
        public decimal Percent { get; set; }
    }
}

namespace Lanlanix.BLCart.Cart.Purchase.DeliveryMethod
{
    /// <summary>
    /// Método de entrega; RequiresShop es el retiro en una tienda.
    /// </summary>
    public class DeliveryMethod
    {
        [Key]
        public int IDDeliveryMethod { get; set; }
        public string Name { get; set; }
        public bool RequiresShop { get; set; }
        public bool IsActive { get; set; }

        public static List<DeliveryMethod> getAllDeliveryMethods()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.DeliveryMethods.Where(m => m.IsActive).OrderBy(m => m.IDDeliveryMethod).ToList();
            }
        }
    }
}

namespace Lanlanix.BLCart.Cart.Purchase.PaymentMethod
{
    /// <summary>
    /// Método de pago; IsCard pide los datos de una tarjeta. Authorization y Reference son los del pago ya hecho.
    /// </summary>
    public class PaymentMethod
    {
        [Key]
        public int IDPaymentMethod { get; set; }
        public string Name { get; set; }
        public bool IsCard { get; set; }
        public bool IsActive { get; set; }
        [NotMapped]
        public string Authorization { get; set; }
        [NotMapped]
        public string Reference { get; set; }

        public static List<PaymentMethod> GetAllPaymentMethods()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.PaymentMethods.Where(m => m.IsActive).OrderBy(m => m.IDPaymentMethod).ToList();
            }
        }
    }

    /// <summary>
    /// Tarjeta que el cliente envía cifrada (Text) con la llave Key: número, titular, vencimiento MMAA, CVV, marca y la factura de la preorden.
    /// </summary>
    public class CreditCard
    {
        public string Text { get; set; }
        public string Key { get; set; }
        public string InvoiceNumber { get; set; }
        public string CardHolder { get; set; }
        public string CVV { get; set; }
        public string CardNumber { get; set; }
        public string ExpirationDate { get; set; }
        public string CardName { get; set; }

        // Sin texto (el pago que vuelve de FAC) no hay tarjeta que leer
        public void Decript3dSecure()
        {
            if (string.IsNullOrEmpty(Text))
                return;
            var card = ResponseObject.Deserialize<CreditCard>(Lanlanix.BLCart.Setting.Encryption.DecryptData(Text, Key));
            InvoiceNumber = card.InvoiceNumber;
            CardHolder = card.CardHolder;
            CVV = card.CVV;
            CardNumber = card.CardNumber;
            ExpirationDate = card.ExpirationDate;
            CardName = card.CardName;
        }

        public string Encript()
        {
            return Lanlanix.BLCart.Setting.Encryption.EncryptData(ResponseObject.Serialize(new { InvoiceNumber, CardHolder, CVV, CardNumber, ExpirationDate, CardName }), Key);
        }

        // Primeros 6 y últimos 4 dígitos
        public string MaskedNumber()
        {
            return CardNumber == null || CardNumber.Length < 10 ? CardNumber : CardNumber.Substring(0, 6) + "******" + CardNumber.Substring(CardNumber.Length - 4);
        }
    }
}

namespace Lanlanix.BLCart.Cart.XML
{
    public static class XmlHandler
    {
        public static string Serialize<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T Deserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}
