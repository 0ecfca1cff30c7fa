/*
 * Loads a client's purchases together with their lines, pages them into JSON, and copies a past
 * purchase's lines into the client's cart. SearchPurchaseByIDClient is the shared loader for the
 * other two methods. It reads all of the client's purchases and lines into memory, so paging
 * happens in memory after the full load.
 */
using Lanlanix.BLCart.Cart.Client;
using Lanlanix.BLCart.Cart.Product;
using Lanlanix.DALCart;
using Lanlanix.Shared.Request;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Lanlanix.BLCart.Purchase
{
    /// <summary>
    /// Compra. Status: 1 nueva, 2 preorden (3-D Secure pendiente), 3 procesada (pagada), 4 rechazada, 5 anulada.
    /// </summary>
    public class Purchase
    {
        [Key]
        public long IDPurchase { get; set; }
        public int IDClient { get; set; }
        public Guid IdCart { get; set; }
        public string InvoiceNumber { get; set; }
        public string Gateway { get; set; }
        public int Source { get; set; }
        /// <summary>
        /// Holds one of the byte constants declared below (New through Cancelled).
        /// </summary>
        public byte Status { get; set; }
        // Estado de entrega (tabla DeliveryStatuses); la compra empieza en 1, recibida
        public int DeliveryStatus { get; set; } = 1;
        public bool SentToPrilevo { get; set; }
        public bool Stocked { get; set; }
        public bool AuthorizedPreorder { get; set; }
        public bool Authorized { get; set; }
        public bool ConfirmationEmailSent { get; set; }
        public bool InvoiceEmailSent { get; set; }
        public bool IsHistorical { get; set; }
        public int IdShop { get; set; }
        public int IdDeliveryMethod { get; set; }
        public int IdPaymentMethod { get; set; }
        public string OnBehalf { get; set; }
        public string CardMask { get; set; }
        public decimal SubTotal { get; set; }
        public decimal Taxes { get; set; }
        public decimal ShippingCost { get; set; }
        public decimal Discount { get; set; }
        public decimal Total { get; set; }
        public DateTime PurchaseDate { get; set; }
        public string CreateUserId { get; set; }
        public string CreateProgId { get; set; }
        public string UpdateUserId { get; set; }
        public string UpdateProgId { get; set; }
        /// <summary>
        /// Not stored with the purchase; SearchPurchaseByIDClient fills it from the PurchaseDetails
        /// table.
        /// </summary>
        [NotMapped]
        public List<PurchaseDetail> Details { get; set; }

        public const byte New = 1, Preorder = 2, Processed = 3, Declined = 4, Cancelled = 5;

        // Compras del cliente, la más reciente primero, con sus líneas
        public List<Purchase> SearchPurchaseByIDClient(int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // The ID tiebreak gives purchases with the same date a fixed order, with the
                // higher ID first.
                var list = db.Purchases.Where(p => p.IDClient == idClient).OrderByDescending(p => p.PurchaseDate).ThenByDescending(p => p.IDPurchase).ToList();
                var ids = list.Select(p => p.IDPurchase).ToList();
                // One query fetches the lines of every listed purchase through Contains on the
                // collected IDs, instead of one query per purchase.
                var details = db.PurchaseDetails.Where(d => ids.Contains(d.IDPurchase)).ToList();
                // Purchases with no lines get an empty list.
                list.ForEach(p => p.Details = details.Where(d => d.IDPurchase == p.IDPurchase).ToList());
                return list;
            }
        }

        // Una página (desde 1) de las compras del cliente: { Page, PageSize, TotalRows, Purchases }; "" si no hay
        public static string GetPurchaseByIDClientJSON(int idClient, int page, int pageSize)
        {
            var list = new Purchase().SearchPurchaseByIDClient(idClient);
            // Page 2 with pageSize 10 skips 10 rows and takes the next 10; a page below 1, a size
            // below 1, or a page past the end yields no rows and therefore "".
            var rows = page < 1 || pageSize < 1 ? new List<Purchase>() : list.Skip((page - 1) * pageSize).Take(pageSize).ToList();
            // TotalRows counts all of the client's purchases, not only the rows on this page.
            return rows.Count == 0 ? "" : ResponseObject.Serialize(new { Page = page, PageSize = pageSize, TotalRows = list.Count, Purchases = rows });
        }

        // Agrega las líneas de la compra del cliente a su carrito abierto
        public void CopyPurchaseToCart(int idPurchase, int idClient)
        {
            // The lookup is limited to this client's purchases, so an ID belonging to another
            // client finds nothing and the method returns without changes.
            var purchase = SearchPurchaseByIDClient(idClient).FirstOrDefault(p => p.IDPurchase == idPurchase);
            if (purchase == null)
                return;
            var cart = new Lanlanix.BLCart.Cart.Cart { Client = new ClientInfo { IdClient = idClient } }.GetOrCreateCart();
            // Only each line's SKU and quantity are passed to the cart.
            foreach (var detail in purchase.Details)
                cart.AddProduct(new CartProduct { Sku = detail.Sku, Quantity = detail.Quantity, AddToQueue = true });
            // The cart is written once, after all lines are added.
            cart.UpdateCartToDB();
        }
    }

    /// <summary>
    /// A purchase line, linked to its purchase through IDPurchase.
    /// </summary>
    public class PurchaseDetail
    {
        [Key]
        public long IDPurchaseDetail { get; set; }
        public long IDPurchase { get; set; }
        public int IdProduct { get; set; }
        public string Sku { get; set; }
        public string Name { get; set; }
        public int Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Total { get; set; }
    }
}
