/*
 * Validates each incoming product and inserts or updates it by SKU in the cart database, returning
 * one SyncProductResult per input item in input order. Invalid items get a message code and are
 * never written. Valid items are saved one at a time, so each one is stored before the next is
 * read.
 */
using Lanlanix.DALCart;
using System.Collections.Generic;
using System.Linq;

namespace Lanlanix.BLCart.Product.Sync
{
    /// <summary>
    /// Producto que llega del sistema de origen: precio base, impuesto y estado (AC activo, IN inactivo) por SKU.
    /// </summary>
    public class SyncProduct
    {
        public string SKU { get; set; }
        public string Name { get; set; }
        public decimal BasePrice { get; set; }
        public decimal Taxes { get; set; }
        public string Status { get; set; }

        // Actualiza los productos existentes por SKU e inserta los nuevos; un resultado por producto
        public static List<SyncProductResult> SynchronizeProducts(List<SyncProduct> products)
        {
            var results = new List<SyncProductResult>();
            using (var db = new LanlanixBaseCartEntities())
            {
                // A null list is treated as empty, so the method returns an empty result list.
                foreach (var item in products ?? new List<SyncProduct>())
                {
                    // The result is added before validation, so rejected items also appear, with
                    // IsValid and IsInsert left false.
                    var result = new SyncProductResult { SKU = item.SKU };
                    results.Add(result);
                    // The checks run in order and only the first failure is kept: a blank SKU with
                    // a negative price gets SYNC0001 only.
                    if (string.IsNullOrWhiteSpace(item.SKU))
                        result.Message = "SYNC0001";
                    else if (item.BasePrice < 0 || item.Taxes < 0)
                        result.Message = "SYNC0002";
                    else if (item.Status != Product.ActiveStatus && item.Status != "IN")
                        result.Message = "SYNC0003";
                    if (result.Message != null)
                        continue;
                    // When the database holds the same SKU more than once, the first match is the
                    // one updated.
                    var product = db.Products.FirstOrDefault(p => p.SKU == item.SKU);
                    result.IsInsert = product == null;
                    if (product == null)
                    {
                        // A new product with a blank name takes its SKU as its name, while an
                        // existing product keeps its stored name when the incoming name is blank.
                        product = new Product { SKU = item.SKU, Name = string.IsNullOrWhiteSpace(item.Name) ? item.SKU : item.Name };
                        db.Products.Add(product);
                    }
                    else if (!string.IsNullOrWhiteSpace(item.Name))
                        product.Name = item.Name;
                    product.BasePrice = item.BasePrice;
                    product.Taxes = item.Taxes;
                    product.Status = item.Status;
                    // Saving per item means a SKU repeated in one call is inserted the first time
                    // and found and updated the second time, with IsInsert false.
                    db.SaveChanges();
                    result.IsValid = true;
                    result.Message = "OK0001";
                }
            }
            return results;
        }
    }

    public class SyncProductResult
    {
        public string SKU { get; set; }
        public bool IsValid { get; set; }
        public bool IsInsert { get; set; }
        public string Message { get; set; }
    }
}
