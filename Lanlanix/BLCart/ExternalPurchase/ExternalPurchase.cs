/*
 * Takes a purchase that an outside system has already charged and turns it into stored records.
 * ValidateData checks the client, the lines and the payment authorization. It then builds an
 * in-memory cart for the request's shop, delivery method and payment method, pricing each line
 * from the catalogue unless the request sends its own price. SavePurchase writes that cart as a
 * purchase header plus detail lines, and SaveInventoryInfo then adds the per-shop inventory rows.
 * SaveInventoryInfo must run after SavePurchase, because it accepts only SKUs already stored as
 * details of that purchase; RemoveExternalPurchase deletes all of those rows again.
 */
using Lanlanix.BLCart.Cart.Client;
using Lanlanix.BLCart.Cart.Client.ClientAddress;
using Lanlanix.BLCart.Cart.Product;
using Lanlanix.DALCart;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Lanlanix.BLCart.ExternalPurchase
{
    /// <summary>
    /// Compra ya cobrada por el comercio maestro: cliente, tienda, método de entrega, pago (Authorization, Reference),
    /// productos e inventario por tienda.
    /// </summary>
    public class ExternalPurchaseRequest
    {
        public int IDClient { get; set; }
        public int IdShop { get; set; }
        public int IdDeliveryMethod { get; set; }
        public int IdPaymentMethod { get; set; }
        public string Authorization { get; set; }
        public string Reference { get; set; }
        /// <summary>
        /// ValidateData rejects a null or empty list with EXTERPURC0002.
        /// </summary>
        public List<ExternalPurchaseProduct> Products { get; set; }
        /// <summary>
        /// When this is missing or empty, ValidateData only gives the EXTERPURC0070 notice;
        /// SaveInventoryInfo treats null as an empty list.
        /// </summary>
        public List<InventoryDetail> ArrayOfInventoryDetail { get; set; }
        public string UserID { get; set; }
        public string ProgID { get; set; }
    }

    public class ExternalPurchaseProduct
    {
        public string Sku { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// Null keeps the catalogue price; a different value replaces it on the line and makes
        /// ValidateData return EXTERPURC0069.
        /// </summary>
        public decimal? UnitPrice { get; set; }
    }

    /// <summary>
    /// Unidades de un SKU que salen de una tienda para la compra.
    /// </summary>
    public class InventoryDetail
    {
        /// <summary>
        /// SaveInventoryInfo sets this to 0 and overwrites IDPurchase and the create fields before
        /// inserting, so values sent by the caller are not kept.
        /// </summary>
        [Key]
        public long IDInventoryDetail { get; set; }
        public long IDPurchase { get; set; }
        public string Sku { get; set; }
        public string ShopCode { get; set; }
        public int Quantity { get; set; }
        public string CreateUserId { get; set; }
        public string CreateProgId { get; set; }
    }

    public class Message
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }

    public class ExternalPurchaseResponse
    {
        public bool Success { get; set; }
        public Message Response { get; set; }
        public string ExternalID { get; set; }
    }

    public class InternalResponse
    {
        /// <summary>
        /// Null after a clean validation; otherwise it holds the first error, or the notice, that
        /// ValidateData stopped on.
        /// </summary>
        public Message Message { get; set; }
        public Lanlanix.BLCart.Cart.Cart Cart { get; set; }
    }

    public static class CartDTO
    {
        // El carrito de la compra externa. Message es el error, o un aviso aceptado (EXTERPURC0069 precio distinto
        // del catálogo, EXTERPURC0070 sin detalle de inventario), o null
        public static InternalResponse ValidateData(ExternalPurchaseRequest request)
        {
            var result = new InternalResponse();
            // Sets Message on the shared result and returns that same object. Errors raised before
            // the cart is attached therefore come back with Cart null, while the two notices at
            // the end also carry the finished cart.
            Func<string, string, InternalResponse> error = (code, text) => { result.Message = new Message { Code = code, Description = text }; return result; };
            if (!new Lanlanix.BLCart.Client.ClientFullEntity().ValidateActiveUser(request.IDClient))
                return error("EXTERPURC0001", "Cliente inválido");
            if (request.Products == null || request.Products.Count == 0)
                return error("EXTERPURC0002", "La compra no tiene productos");
            if (string.IsNullOrEmpty(request.Authorization))
                return error("EXTERPURC0005", "Falta la autorización del pago");
            // A new Guid on every call, so validating the same request twice builds two distinct
            // carts.
            var cart = new Lanlanix.BLCart.Cart.Cart { IdCart = Guid.NewGuid(), Client = new ClientInfo { IdClient = request.IDClient }, StartDate = DateTime.Now };
            cart.Address = new CartAddress { IdShop = request.IdShop, IdDeliveryMethod = request.IdDeliveryMethod };
            cart.PurchaseInfo.CartPaymentMethod = new Lanlanix.BLCart.Cart.Purchase.PaymentMethod.PaymentMethod
                { IDPaymentMethod = request.IdPaymentMethod, Authorization = request.Authorization, Reference = request.Reference };
            bool priceChanged = false;
            foreach (var item in request.Products)
            {
                var line = new CartProduct { Sku = item.Sku, Quantity = item.Quantity };
                // Fills the line's product data for the request's shop; an IdProduct still 0
                // afterwards is read as an unknown SKU.
                line.updateProductInfoFromDB(request.IdShop);
                if (line.IdProduct == 0)
                    return error("EXTERPURC0003", "SKU desconocido: " + item.Sku);
                // Checked after the SKU lookup, so a line that has both an unknown SKU and
                // quantity 0 reports EXTERPURC0003.
                if (item.Quantity <= 0)
                    return error("EXTERPURC0004", "Cantidad inválida: " + item.Sku);
                // Example: a request price of 10.50 against a catalogue price of 12.00 prices the
                // line at 10.50 and sets the flag; an equal price changes nothing.
                if (item.UnitPrice.HasValue && item.UnitPrice != line.UnitPrice)
                {
                    priceChanged = true;
                    line.UnitPrice = item.UnitPrice.Value;
                }
                // 1-based position in the queue: the first line gets 1, the second gets 2.
                line.LocalCartProductId = cart.ProductQueue.Count + 1;
                cart.ProductQueue.Add(line);
            }
            // Runs after every line and price override is in place, so the totals use the
            // request's prices.
            cart.Totals();
            result.Cart = cart;
            // The price notice wins: when both notices apply, only EXTERPURC0069 is returned.
            if (priceChanged)
                return error("EXTERPURC0069", "Precio distinto del catálogo");
            if (request.ArrayOfInventoryDetail == null || request.ArrayOfInventoryDetail.Count == 0)
                return error("EXTERPURC0070", "Sin detalle de inventario");
            return result;
        }

        public static long? SavePurchase(Lanlanix.BLCart.Cart.Cart cart, int source, string userId, string progId)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var info = cart.PurchaseInfo;
                var purchase = new Lanlanix.BLCart.Purchase.Purchase
                {
                    IDClient = cart.Client.IdClient, IdCart = cart.IdCart, Gateway = "External", Source = source, Status = Lanlanix.BLCart.Purchase.Purchase.New,
                    IdShop = cart.Address.IdShop, IdDeliveryMethod = cart.Address.IdDeliveryMethod, IdPaymentMethod = info.CartPaymentMethod.IDPaymentMethod,
                    SubTotal = info.SubTotal, Taxes = info.Taxes, ShippingCost = info.ShippingCost, Discount = info.Discount, Total = info.Total,
                    PurchaseDate = DateTime.Now, CreateUserId = userId, CreateProgId = progId
                };
                db.Purchases.Add(purchase);
                // The first save gives IDPurchase its stored value, which the invoice number and
                // every detail row need. For example, 42 gives invoice EXT00000042, which the
                // second save writes.
                db.SaveChanges();
                purchase.InvoiceNumber = "EXT" + purchase.IDPurchase.ToString("D8");
                // Detail rows take the SKU from SellingSku() rather than from the line's Sku.
                db.PurchaseDetails.AddRange(cart.ProductQueue.Select(l => new Lanlanix.BLCart.Purchase.PurchaseDetail
                    { IDPurchase = purchase.IDPurchase, IdProduct = l.IdProduct, Sku = l.SellingSku(), Name = l.Name, Quantity = l.Quantity, UnitPrice = l.UnitPrice, Total = l.Total }));
                db.SaveChanges();
                return purchase.IDPurchase;
            }
        }

        // Guarda el inventario de la compra; false, sin guardar nada, si algún SKU no es de la compra o su cantidad no es positiva
        public static bool SaveInventoryInfo(List<InventoryDetail> details, string userId, string progId, long idPurchase)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var skus = db.PurchaseDetails.Where(d => d.IDPurchase == idPurchase).Select(d => d.Sku).ToList();
                details = details ?? new List<InventoryDetail>();
                // All or nothing: one detail with a SKU not in the purchase, or with a quantity of
                // 0 or less, returns false before anything is added. An empty list passes, saves
                // no rows and returns true.
                if (details.Any(d => !skus.Contains(d.Sku) || d.Quantity <= 0))
                    return false;
                foreach (var detail in details)
                {
                    // Mutates the caller's objects: the key is reset and the ownership fields are
                    // overwritten with the given purchase and user.
                    detail.IDInventoryDetail = 0;
                    detail.IDPurchase = idPurchase;
                    detail.CreateUserId = userId;
                    detail.CreateProgId = progId;
                    db.InventoryDetails.Add(detail);
                }
                db.SaveChanges();
                return true;
            }
        }

        public static void RemoveExternalPurchase(long idPurchase)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Child rows are marked before the purchase row, and one SaveChanges deletes them
                // all together; an id with no rows saves nothing.
                db.InventoryDetails.RemoveRange(db.InventoryDetails.Where(d => d.IDPurchase == idPurchase));
                db.GatewayLogs.RemoveRange(db.GatewayLogs.Where(l => l.IDPurchase == idPurchase));
                db.PurchaseDetails.RemoveRange(db.PurchaseDetails.Where(d => d.IDPurchase == idPurchase));
                db.Purchases.RemoveRange(db.Purchases.Where(p => p.IDPurchase == idPurchase));
                db.SaveChanges();
            }
        }
    }
}
