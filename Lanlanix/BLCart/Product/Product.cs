/*
 * Catalogue queries and a few writes for products. Most lookups compose a query with Filter and
 * optionally BySku, then hand it to Load. Load keeps only active products sorted by name and fills
 * the unmapped fields: shop price and stock, units sold in processed purchases, and active
 * variants that inherit the product price when they have none. The other members read images,
 * steps, links and ratings, search by text or sound, answer SKU checks, and write analytics rows
 * and flash-sale logs. Filter and BySku only compose queries on the context they receive, and Load
 * runs them with ToList, so it must be called before that context is disposed.
 */
using Lanlanix.BLCart.Image;
using Lanlanix.DALCart;
using Lanlanix.DALCart.Product;
using Lanlanix.Shared.Request;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Lanlanix.BLCart.Product
{
    /// <summary>
    /// Producto del catálogo. Status "AC" es activo. Con una tienda, Price y Stock son los de esa tienda;
    /// sin ella, Price es el precio base.
    /// </summary>
    public class Product
    {
        [Key]
        public int IDProduct { get; set; }
        public string SKU { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }
        public int IDProductCategory { get; set; }
        public int IDProductBrand { get; set; }
        public int IDProductType { get; set; }
        public int? IDColor { get; set; }
        public string Molecule { get; set; }
        public string Tags { get; set; }
        public string ImageURL { get; set; }
        /// <summary>
        /// Price that Load uses when the product has no row for the shop; null then becomes 0.
        /// </summary>
        public decimal? BasePrice { get; set; }
        public decimal? Taxes { get; set; }
        /// <summary>
        /// Load keeps only ActiveStatus rows, while VerifySkuExists, GetProductAttributesSku,
        /// ValidateSkuType and GetProductsNameBySKU ignore the status.
        /// </summary>
        public string Status { get; set; }
        public bool IsFeatured { get; set; }
        public bool IsFlashSale { get; set; }
        public bool IsImpulse { get; set; }
        // Canje: ExchangeQuantity unidades por ExchangePrice
        public bool IsExchange { get; set; }
        public int ExchangeQuantity { get; set; }
        public decimal ExchangePrice { get; set; }
        public int Views { get; set; }
        // Unidades vendidas: las de las líneas de las compras procesadas
        [NotMapped]
        public int Sales { get; set; }
        // Presentación para el inventario (Lanlanix.Shared.Constants.SkuType); vacía es caja
        public int? SkuType { get; set; }

        [NotMapped]
        public decimal Price { get; set; }
        [NotMapped]
        public int Stock { get; set; }
        [NotMapped]
        public List<ProductAttribute> ProductAttributes { get; set; }
        [NotMapped]
        public List<ProductAttribute> TempAttributes { get; set; }
        [NotMapped]
        public List<Combos.Combos> Combos { get; set; }

        public const string ActiveStatus = "AC";

        // Productos activos de la consulta, con el precio y existencias de la tienda (0 = precio base), sus ventas y sus variantes activas
        internal static List<Product> Load(LanlanixBaseCartEntities db, IQueryable<Product> products, int idShop)
        {
            // Inactive products are dropped here, so every caller of Load gets active products
            // only, sorted by name.
            var list = products.Where(p => p.Status == ActiveStatus).OrderBy(p => p.Name).ToList();
            var ids = list.Select(p => p.IDProduct).ToList();
            var shops = db.ProductShops.Where(s => s.IDShop == idShop && ids.Contains(s.IDProduct)).ToList();
            var attributes = db.ProductAttributes.Where(a => a.IsActive && ids.Contains(a.IDProduct)).OrderBy(a => a.IDProductAttribute).ToList();
            // Only Processed purchases count. For example, lines of 2 and 3 units in processed
            // purchases give Sales 5, while lines of New purchases, the status SavePurchase
            // writes, add nothing.
            var sold = db.PurchaseDetails.Where(d => ids.Contains(d.IdProduct) && db.Purchases.Any(p => p.IDPurchase == d.IDPurchase && p.Status == Lanlanix.BLCart.Purchase.Purchase.Processed))
                .GroupBy(d => d.IdProduct).Select(g => new { IDProduct = g.Key, Units = g.Sum(d => d.Quantity) }).ToList();
            foreach (var product in list)
            {
                // When one product has several rows for the shop, the first one found is used.
                var shop = shops.FirstOrDefault(s => s.IDProduct == product.IDProduct);
                // For example, a shop price of 9.90 wins over a base price of 12.00; no shop row
                // and a null base price give 0.
                product.Price = shop != null ? shop.Price : product.BasePrice ?? 0;
                product.Stock = shop != null ? shop.Stock : 0;
                product.Sales = sold.Where(s => s.IDProduct == product.IDProduct).Sum(s => s.Units);
                product.ProductAttributes = attributes.Where(a => a.IDProduct == product.IDProduct).ToList();
                foreach (var attribute in product.ProductAttributes)
                    attribute.Price = attribute.Price ?? product.Price;
            }
            return list;
        }

        // Filtra por categoría (incluye sus subcategorías), tienda donde se vende, método de entrega y producto; 0 = sin filtrar
        private static IQueryable<Product> Filter(LanlanixBaseCartEntities db, int idProductCategory, int idShop, int idDeliveryMethod, int idProduct)
        {
            var products = db.Products.AsQueryable();
            // Only one level down: category 3 matches products in category 3 and in categories
            // whose parent is 3, but not in their children.
            if (idProductCategory != 0)
                products = products.Where(p => p.IDProductCategory == idProductCategory
                    || db.ProductCategories.Any(c => c.IDProductCategory == p.IDProductCategory && c.IDProductCategoryParent == idProductCategory));
            // Needs only a ProductShop row for the shop; stock is not checked.
            if (idShop != 0)
                products = products.Where(p => db.ProductShops.Any(s => s.IDProduct == p.IDProduct && s.IDShop == idShop));
            if (idDeliveryMethod != 0)
                products = products.Where(p => db.ProductDeliveryMethods.Any(m => m.IDProduct == p.IDProduct && m.IDDeliveryMethod == idDeliveryMethod));
            if (idProduct != 0)
                products = products.Where(p => p.IDProduct == idProduct);
            return products;
        }

        // Productos cuyo SKU o el de una de sus variantes es el indicado
        private static IQueryable<Product> BySku(LanlanixBaseCartEntities db, IQueryable<Product> products, string sku)
        {
            // A variant SKU returns the parent product, whose own SKU differs from the one
            // searched.
            return products.Where(p => p.SKU == sku || db.ProductAttributes.Any(a => a.IDProduct == p.IDProduct && a.SKU == sku));
        }

        public List<Product> GetAllProductsByFilter(short idProductCategory, int idShop, int idDeliveryMethod, int idProduct)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // idShop both filters the products and chooses the price and stock rows.
                return Load(db, Filter(db, idProductCategory, idShop, idDeliveryMethod, idProduct), idShop);
            }
        }

        public List<Product> GetAllActiveProductsAndAttributes()
        {
            // All active products at base price, with no stock.
            return GetAllProductsByFilter(0, 0, 0, 0);
        }

        public List<Product> GetFullProductBySKU(short idProductCategory, int idShop, int idDeliveryMethod, string sku)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return Load(db, BySku(db, Filter(db, idProductCategory, idShop, idDeliveryMethod, 0), sku), idShop);
            }
        }

        public List<ProductCopy> GetFullProductBySKU2(short idProductCategory, int idShop, int idDeliveryMethod, string sku)
        {
            return ResponseObject.Deserialize<List<ProductCopy>>(ResponseObject.Serialize(GetFullProductBySKU(idProductCategory, idShop, idDeliveryMethod, sku)));
        }

        // Detalle del producto del SKU; null cuando no hay
        public ProductDTO GetFullProductDetailBySKU(short idProductCategory, int idShop, int idDeliveryMethod, string sku)
        {
            // If the SKU matches several products, the one first by name is used.
            var product = GetFullProductBySKU(idProductCategory, idShop, idDeliveryMethod, sku).FirstOrDefault();
            if (product == null)
                return null;
            using (var db = new LanlanixBaseCartEntities())
            {
                var ratings = db.CommentsByProduct.Where(c => c.IDProduct == product.IDProduct && c.IsActive).Select(c => c.Punctuation).ToList();
                return new ProductDTO
                {
                    IDProduct = product.IDProduct, SKU = product.SKU, Name = product.Name, Description = product.Description, Link = product.Link,
                    IDProductCategory = product.IDProductCategory, Molecule = product.Molecule, Price = product.Price, Stock = product.Stock,
                    Brand = db.ProductBrands.Where(b => b.IDProductBrand == product.IDProductBrand).Select(b => b.Name).FirstOrDefault(),
                    Color = db.Colors.Where(c => c.IDColor == product.IDColor).Select(c => c.Name).FirstOrDefault(),
                    Rating = ratings.Count == 0 ? 0 : Math.Round((decimal)ratings.Average(), 1),
                    Images = GetImagesByProduct(product.IDProduct),
                    ProductAttributes = product.ProductAttributes,
                    Steps = GetProductSteps(product.IDProduct)
                };
            }
        }

        // Productos de la categoría con variantes del tipo de atributo; 0 = sin filtrar
        public static List<Product> GetProductsFilteredCategoryAttributes(int idProductCategory, int idAttributeType, int idShop, int idProduct)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var products = Filter(db, idProductCategory, idShop, 0, idProduct);
                // Keeps products with at least one active variant of the type; the loop below then
                // trims each product's variants to that type.
                if (idAttributeType != 0)
                    products = products.Where(p => db.ProductAttributes.Any(a => a.IDProduct == p.IDProduct && a.IsActive && a.IDAttributeType == idAttributeType));
                var list = Load(db, products, idShop);
                if (idAttributeType != 0)
                    foreach (var product in list)
                        product.ProductAttributes = product.ProductAttributes.Where(a => a.IDAttributeType == idAttributeType).ToList();
                return list;
            }
        }

        // Variantes del producto con el precio de la tienda; vacía si no se vende en la tienda o con el método de entrega
        public List<ProductAttribute> GetAttributesByIDProductAndIDShop(int idProduct, int idShop, int idDeliveryMethod)
        {
            // Empty unless the product is active, sold in the shop and offered with the delivery
            // method; each filter is skipped when its value is 0.
            var product = GetAllProductsByFilter(0, idShop, idDeliveryMethod, idProduct).FirstOrDefault();
            return product == null ? new List<ProductAttribute>() : product.ProductAttributes;
        }

        public static List<ImageFile> GetImagesByProduct(int idProduct)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.ImageFiles.Where(i => i.IsActive && i.IDProduct == idProduct).OrderBy(i => i.SortOrder).ToList();
            }
        }

        public static List<ProductStep> GetProductSteps(int idProduct)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.ProductSteps.Where(s => s.IDProduct == idProduct).OrderBy(s => s.StepNumber).ToList();
            }
        }

        // Productos vinculados (tipo 1) con sus pasos
        public List<LinkedProduct> GetLinkedProducts(int idProduct)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Only links of type 1 are read, in SortOrder; Load with shop 0 gives the linked
                // products base prices and no stock.
                var links = db.LinkedProducts.Where(l => l.IDProduct == idProduct && l.IDLinkType == 1).OrderBy(l => l.SortOrder).ToList();
                var ids = links.Select(l => l.IDProductLinked).ToList();
                var products = Load(db, db.Products.Where(p => ids.Contains(p.IDProduct)), 0);
                var steps = db.ProductSteps.Where(s => ids.Contains(s.IDProduct)).OrderBy(s => s.StepNumber).ToList();
                foreach (var link in links)
                {
                    link.Product = products.FirstOrDefault(p => p.IDProduct == link.IDProductLinked);
                    link.Steps = steps.Where(s => s.IDProduct == link.IDProductLinked).ToList();
                }
                // Links whose product is missing or inactive are dropped, since Load returned no
                // product for them.
                return links.Where(l => l.Product != null).ToList();
            }
        }

        public List<ProductShortResponse> GetProductsNameBySKU(List<string> skuList)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var products = db.Products.Where(p => skuList.Contains(p.SKU))
                    .Select(p => new ProductShortResponse { IDProduct = p.IDProduct, SKU = p.SKU, Name = p.Name }).ToList();
                // A variant match is named after its product plus a space and the variant value.
                var variants = (from a in db.ProductAttributes
                                join p in db.Products on a.IDProduct equals p.IDProduct
                                where skuList.Contains(a.SKU)
                                select new ProductShortResponse { IDProduct = p.IDProduct, SKU = a.SKU, Name = p.Name + " " + a.Value }).ToList();
                // Sorted by the first position of each SKU in skuList, so [B, A] puts B first;
                // SKUs found nowhere are simply missing, and no status is checked.
                return products.Concat(variants).OrderBy(p => skuList.IndexOf(p.SKU)).ToList();
            }
        }

        // Coincidencia por sonido del argumento con el nombre, el SKU o la molécula, dentro de la categoría (0 = todas)
        public List<Product> GetProductsByPhoneticSearch(string argument, int idProductCategory)
        {
            var words = Phonetic.Keys(argument);
            // A blank argument, or one whose words all reduce to empty keys, returns an empty
            // list.
            if (words.Count == 0)
                return new List<Product>();
            // Loads every active product of the category at base price and filters in memory. Each
            // search key must start some key of the name, SKU or molecule; for example, "bitamina"
            // matches "Vitamina C" because both give "bitamina".
            return GetAllProductsByFilter((short)idProductCategory, 0, 0, 0)
                .Where(p => words.All(w => Phonetic.Keys(p.Name + " " + p.SKU + " " + p.Molecule).Any(k => k.StartsWith(w)))).ToList();
        }

        // Texto libre en nombre, SKU, descripción o molécula, como JSON; "" si no hay
        public string GetProductsByArgument(string argument)
        {
            string text = (argument ?? "").Trim().ToLower();
            // A null or blank argument returns "" without touching the database.
            if (text == "")
                return "";
            using (var db = new LanlanixBaseCartEntities())
            {
                // The name, description and molecule match by substring, but the SKU only when it
                // equals the whole lowered text.
                var list = Load(db, db.Products.Where(p => p.Name.ToLower().Contains(text) || p.SKU.ToLower() == text
                    || p.Description.ToLower().Contains(text) || p.Molecule.ToLower().Contains(text)), 0);
                // No match gives "" rather than an empty JSON array.
                return list.Count == 0 ? "" : ResponseObject.Serialize(list);
            }
        }

        public List<Product> GetFeaturedProducts()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return Load(db, db.Products.Where(p => p.IsFeatured), 0);
            }
        }

        // Productos de impulso para ofrecer en el carrito, sin los que el carrito ya tiene
        public List<Product> GetImpulseProducts(Guid idCart)
        {
            var cart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(idCart);
            // A missing cart excludes nothing.
            var inCart = cart == null ? new List<int>() : cart.ProductQueue.Select(l => l.IdProduct).ToList();
            using (var db = new LanlanixBaseCartEntities())
            {
                // Products are excluded by IdProduct, so a cart holding one variant hides the
                // whole product.
                return Load(db, db.Products.Where(p => p.IsImpulse && !inCart.Contains(p.IDProduct)), 0);
            }
        }

        public string GetProductsByCategory(short idProductCategory, short page, short pageSize)
        {
            return ProductListings.GetProductsByCategoryJSON(idProductCategory, page, pageSize);
        }

        public List<Product> GetProductsLandingBySKU(List<string> skuList)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Matches product SKUs only, not variant SKUs.
                return Load(db, db.Products.Where(p => skuList.Contains(p.SKU)), 0);
            }
        }

        // SKUs de la presentación del producto del SKU (las variantes, o el propio SKU), separados por coma; "" si no existe
        public static string GetProductAttributesSku(string sku)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Takes the first product of any status whose own SKU or variant SKU matches.
                var product = BySku(db, db.Products, sku).FirstOrDefault();
                if (product == null)
                    return "";
                var skus = db.ProductAttributes.Where(a => a.IDProduct == product.IDProduct && a.IsActive && a.SKU != null)
                    .OrderBy(a => a.IDProductAttribute).Select(a => a.SKU).ToList();
                // For example, active variants A1 and A2 give "A1,A2"; a product with none gives
                // its own SKU.
                return skus.Count == 0 ? product.SKU : string.Join(",", skus);
            }
        }

        // Presentación del SKU (Constants.SkuType): la de la variante o la del producto, caja si no tiene; 0 si no existe
        public static int ValidateSkuType(string sku)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // A variant's own SkuType wins; a variant without one falls through to its
                // product's SkuType, then to Box.
                var attribute = db.ProductAttributes.FirstOrDefault(a => a.SKU == sku);
                if (attribute != null && attribute.SkuType.HasValue)
                    return attribute.SkuType.Value;
                var product = BySku(db, db.Products, sku).FirstOrDefault();
                return product == null ? 0 : product.SkuType ?? (int)Lanlanix.Shared.Constants.SkuType.Box;
            }
        }

        // El SKU es de un producto activo
        public static bool VerifyProductSkuExists(string sku)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Counts variant SKUs too; VerifySkuExists below also ignores the status.
                return BySku(db, db.Products.Where(p => p.Status == ActiveStatus), sku).Any();
            }
        }

        public static bool VerifySkuExists(string sku)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return BySku(db, db.Products, sku).Any();
            }
        }

        // Producto y variante del SKU; null cuando el producto no está activo
        public static ProductAPISResponse ValidateProductAndAttributeBySKU(string sku)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Load drops inactive products, so the Status in the response is always
                // ActiveStatus.
                var product = Load(db, BySku(db, db.Products, sku), 0).FirstOrDefault();
                if (product == null)
                    return null;
                // Null when the SKU is the product's own, in which case the price is the
                // product's; a variant's price was already inherited in Load when it had none.
                var attribute = product.ProductAttributes.FirstOrDefault(a => a.SKU == sku);
                return new ProductAPISResponse
                {
                    IDProduct = product.IDProduct, SKU = sku, Name = product.Name, Status = product.Status,
                    IDProductAttribute = attribute?.IDProductAttribute, AttributeName = attribute?.AttributeName, AttributeValue = attribute?.Value,
                    Price = attribute?.Price ?? product.Price
                };
            }
        }

        public static bool InsertDatalakeCartProductEcommerce(DatalakeCartProductEcommerce row)
        {
            if (row == null || string.IsNullOrEmpty(row.SKU))
                return false;
            using (var db = new LanlanixBaseCartEntities())
            {
                // The key is reset and a missing EventDate is set to now; the method returns true
                // only when exactly one row was saved.
                row.IDDatalakeCartProductEcommerce = 0;
                row.EventDate = row.EventDate ?? DateTime.Now;
                db.DatalakeCartProductsEcommerce.Add(row);
                return db.SaveChanges() == 1;
            }
        }

        // Producto activo cuyo enlace es el argumento, como JSON; "" si no hay
        public static string ValidateProductByLink(string argument)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Exact match on Link; when several match, the first by name is used.
                var product = Load(db, db.Products.Where(p => p.Link == argument), 0).FirstOrDefault();
                return product == null ? "" : ResponseObject.Serialize(product);
            }
        }

        // { Message, ServiceResponse } con los productos en venta relámpago
        public string GetFlashSaleProducts()
        {
            string products = ProductListings.GetFlashSaleProductsJSON();
            // INF0001 when the listing comes back empty, otherwise OK0001.
            return ResponseObject.Serialize(new { Message = products == "" ? "INF0001" : "OK0001", ServiceResponse = products });
        }

        // Registra la venta relámpago del SKU; { Message, ServiceResponse } con el registro
        public string InsertFlashSaleLog(string sku)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // SKUNOTF0001 covers unknown and inactive products alike, since Load drops
                // inactive ones; the log keeps the SKU as asked, which may be a variant's.
                var product = Load(db, BySku(db, db.Products, sku), 0).FirstOrDefault();
                if (product == null)
                    return ResponseObject.Serialize(new { Message = "SKUNOTF0001", ServiceResponse = "" });
                // A product found but not flagged IsFlashSale logs nothing.
                if (!product.IsFlashSale)
                    return ResponseObject.Serialize(new { Message = "INF0001", ServiceResponse = "" });
                var log = new FlashSaleLog { IDProduct = product.IDProduct, SKU = sku, CreateDate = DateTime.Now };
                db.FlashSaleLogs.Add(log);
                db.SaveChanges();
                // ServiceResponse holds the log already serialized, so the JSON nests a string
                // inside the outer object.
                return ResponseObject.Serialize(new { Message = "OK0001", ServiceResponse = ResponseObject.Serialize(log) });
            }
        }
    }
}
