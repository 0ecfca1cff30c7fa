/*
 * Produces JSON product listings. Each listing first builds a full List<Product>, either through a
 * query run by Product.Load with shop 0 or through a Product method. It then pages that list in
 * memory or serializes it whole. Paging and serialization share two helpers, so every empty result
 * is returned as "". Lists whose order comes from the caller, such as link order or a SKU list,
 * are re-sorted in memory after loading.
 */
using Lanlanix.DALCart;
using Lanlanix.Shared.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanlanix.BLCart.Product
{
    /// <summary>
    /// Listados de productos en JSON para el modo venta. Las páginas empiezan en 1 y devuelven
    /// { Page, PageSize, TotalRows, Products }; "" cuando no hay productos.
    /// </summary>
    public static class ProductListings
    {
        /// <summary>
        /// Pages are cut in memory from the full list. Example: page 2 with pageSize 10 skips 10
        /// and takes rows 11 to 20. A page past the end, or a page or size below 1, gives "".
        /// </summary>
        private static string ToPage(List<Product> products, int page, int pageSize)
        {
            if (page < 1 || pageSize < 1)
                return "";
            var rows = products.Skip((page - 1) * pageSize).Take(pageSize).ToList();
            // TotalRows counts the whole list, not just the rows on this page.
            return rows.Count == 0 ? "" : ResponseObject.Serialize(new { Page = page, PageSize = pageSize, TotalRows = products.Count, Products = rows });
        }

        private static string ToJSON(List<Product> products)
        {
            return products.Count == 0 ? "" : ResponseObject.Serialize(products);
        }

        /// <summary>
        /// The lambda builds its query on the context opened here, and Load runs before that
        /// context is disposed.
        /// </summary>
        private static List<Product> Query(Func<LanlanixBaseCartEntities, IQueryable<Product>> query)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return Product.Load(db, query(db), 0);
            }
        }

        public static string GetClientFavoriteProductsJSON(int idClient, int page, int pageSize)
        {
            // Keeps only products that have an active favorite row for this client.
            return ToPage(Query(db => db.Products.Where(p => db.ClientFavoriteProducts.Any(f => f.IDClient == idClient && f.IsActive && f.IDProduct == p.IDProduct))), page, pageSize);
        }

        public static string GetFeaturedProductsJSON(int page, int pageSize)
        {
            return ToPage(new Product().GetFeaturedProducts(), page, pageSize);
        }

        public static string GetFlashSaleProductsJSON()
        {
            return ToJSON(Query(db => db.Products.Where(p => p.IsFlashSale)));
        }

        public static string GetImpulseProductsJSON(Guid idCart)
        {
            return ToJSON(new Product().GetImpulseProducts(idCart));
        }

        // Los otros productos con la misma molécula (principio activo) que el del SKU
        public static string GetMoleculeJSON(string sku)
        {
            // Products with a null or empty molecule never match, and neither does the SKU's own
            // product. An unknown SKU matches nothing, which gives "".
            return ToJSON(Query(db => db.Products.Where(p => p.Molecule != null && p.Molecule != "" && p.SKU != sku
                && db.Products.Any(o => o.SKU == sku && o.Molecule == p.Molecule))));
        }

        public static string GetProductsByCategoryJSON(int idProductCategory, int page, int pageSize)
        {
            return ToPage(new Product().GetAllProductsByFilter((short)idProductCategory, 0, 0, 0), page, pageSize);
        }

        // Enlaces del producto del SKU por tipo: 1 vinculados, 2 relacionados, 3 recomendados, 4 complementos
        public static string GetProductsByLinkJSON(string sku, int idLinkType, int page, int pageSize)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // The linked IDs are materialized in SortOrder so the Contains below becomes a
                // plain ID list in SQL.
                var links = (from l in db.LinkedProducts
                             join p in db.Products on l.IDProduct equals p.IDProduct
                             where p.SKU == sku && l.IDLinkType == idLinkType
                             orderby l.SortOrder
                             select l.IDProductLinked).ToList();
                // The database does not keep the order of the ID list, so rows are re-sorted in
                // memory by their position in links.
                var products = Product.Load(db, db.Products.Where(p => links.Contains(p.IDProduct)), 0).OrderBy(p => links.IndexOf(p.IDProduct)).ToList();
                return ToPage(products, page, pageSize);
            }
        }

        public static string PhoneticSearchJSON(string argument, int idProductCategory, int page, int pageSize)
        {
            return ToPage(new Product().GetProductsByPhoneticSearch(argument, idProductCategory), page, pageSize);
        }

        // Productos en canje: ExchangeQuantity unidades por ExchangePrice
        public static string GetAllExchangeJSON(int page, int pageSize)
        {
            return ToPage(Query(db => db.Products.Where(p => p.IsExchange)), page, pageSize);
        }

        // Argument trae los SKUs separados por coma, en el orden de la página
        public static string LandingSearchBySKUsJSON(string argument, int page, int pageSize)
        {
            // Example: "A, B,,C" becomes ["A", "B", "C"]. Blanks are dropped after trimming, and
            // the list order drives the sort below.
            var skus = (argument ?? "").Split(',').Select(s => s.Trim()).Where(s => s != "").ToList();
            var products = new Product().GetProductsLandingBySKU(skus).OrderBy(p => skus.IndexOf(p.SKU)).ToList();
            return ToPage(products, page, pageSize);
        }

        // Los 10 productos más vistos (ReportType 1) o más vendidos (2), con alguna de las etiquetas (Tags) si vienen
        public static string GetTopProductsJSONV2(string request)
        {
            var data = JObject.Parse(request);
            int reportType = (int)data["ReportType"];
            // Requested tags are only lowercased, not trimmed. A missing Tags field, or one that
            // is not an array, means no tag filter.
            var tags = data["Tags"] != null && data["Tags"].Type == JTokenType.Array ? data["Tags"].Select(t => ((string)t).ToLower()).ToList() : new List<string>();
            // Any report type other than 1 or 2 returns "", and the check runs only after the
            // request has been parsed.
            if (reportType != 1 && reportType != 2)
                return "";
            var products = new Product().GetAllActiveProductsAndAttributes()
                .Where(p => tags.Count == 0 || (p.Tags ?? "").ToLower().Split(',').Any(t => tags.Contains(t.Trim())));
            products = reportType == 1 ? products.OrderByDescending(p => p.Views) : products.OrderByDescending(p => p.Sales);
            return ToJSON(products.Take(10).ToList());
        }
    }
}
