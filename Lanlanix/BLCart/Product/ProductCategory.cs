/*
 * Holds two kinds of catalog grouping. Categories form a parent tree, and sets are built from
 * category constraints and pairwise price rules. Every category read goes through one shared query
 * for active children, so JSON lists, trees and landing lists share one order. Trees are built by
 * recursion on the same open context, issuing one query per category visited. Landing categories
 * are then filled with their products through Product's filter. Set lookups compose their filters
 * into a single query that is handed to Product.Load.
 */
using Lanlanix.DALCart;
using Lanlanix.Shared.Request;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Lanlanix.BLCart.Product
{
    /// <summary>
    /// Categoría del catálogo; las de primer nivel tienen padre 0. IsLanding la muestra en la página de inicio.
    /// </summary>
    public class ProductCategory
    {
        [Key]
        public int IDProductCategory { get; set; }
        public int IDProductCategoryParent { get; set; }
        public string Name { get; set; }
        public string ImageURL { get; set; }
        public int SortOrder { get; set; }
        public bool IsLanding { get; set; }
        public bool IsActive { get; set; }
        [NotMapped]
        public List<ProductCategory> Childs { get; set; }
        [NotMapped]
        public List<Product> Products { get; set; }

        /// <summary>
        /// Parent 0 gives the top level. Results are ordered by SortOrder, with Name breaking ties,
        /// and are materialized so later steps work in memory.
        /// </summary>
        private static List<ProductCategory> ActiveChildren(LanlanixBaseCartEntities db, int idParent)
        {
            return db.ProductCategories.Where(c => c.IsActive && c.IDProductCategoryParent == idParent)
                .OrderBy(c => c.SortOrder).ThenBy(c => c.Name).ToList();
        }

        public string GetActiveCategoriesByIDProductCategoryParentJSON(short idParent)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var list = ActiveChildren(db, idParent);
                // An empty result gives "" rather than "[]", so callers test for an empty string.
                return list.Count == 0 ? "" : ResponseObject.Serialize(list);
            }
        }

        // Hasta top categorías hijas del padre (0 = todas), cada una con sus hijas hasta level niveles
        public List<ProductCategory> GetCategoriesAndChildsByParentId(short idParent, short level, short top)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var list = ActiveChildren(db, idParent);
                // top is applied in memory after sorting. A top of 0 or below keeps every
                // category.
                if (top > 0)
                    list = list.Take(top).ToList();
                // FillChilds keeps querying through db, so it must run before the using block
                // disposes the context.
                FillChilds(db, list, level);
                return list;
            }
        }

        /// <summary>
        /// Recursive, with one query per category. The level drops by one at each depth until it
        /// reaches 0 or below.
        /// </summary>
        private static void FillChilds(LanlanixBaseCartEntities db, List<ProductCategory> categories, int level)
        {
            foreach (var category in categories)
            {
                // At level 0 or below, Childs becomes an empty list, not null, and the next call
                // loops over nothing, which ends the recursion. Example: level 1 loads children
                // for the top list, and those children get empty Childs.
                category.Childs = level > 0 ? ActiveChildren(db, category.IDProductCategory) : new List<ProductCategory>();
                FillChilds(db, category.Childs, level - 1);
            }
        }

        public ProductCategory GetProductCategoryInfo(int idProductCategory)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Returns null when the ID is missing. Inactive categories are included.
                return db.ProductCategories.FirstOrDefault(c => c.IDProductCategory == idProductCategory);
            }
        }

        public List<ProductCategory> GetCategoriesLandingByIDProductCategoryParent(short idParent)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // The IsLanding filter runs in memory on the sorted list, so landing categories
                // keep the SortOrder/Name order.
                return ActiveChildren(db, idParent).Where(c => c.IsLanding).ToList();
            }
        }

        // Cada categoría con sus productos activos, los más vendidos primero
        public List<ProductCategory> GetAllActiveProductLandingByCategory(List<ProductCategory> categories)
        {
            // One Product instance serves every category. Each category costs one
            // GetAllProductsByFilter call.
            var product = new Product();
            foreach (var category in categories)
                category.Products = product.GetAllProductsByFilter((short)category.IDProductCategory, 0, 0, 0).OrderByDescending(p => p.Sales).ToList();
            return categories;
        }
    }

    /// <summary>
    /// Set de productos: se arma con un producto de cada categoría de sus restricciones.
    /// </summary>
    public class ProductSet
    {
        [Key]
        public int IDProductSet { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }

        public List<ProductSet> GetAllActiveProductSet()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.ProductSets.Where(s => s.IsActive).OrderBy(s => s.Name).ToList();
            }
        }

        // Productos de las categorías del set que se venden en la tienda (0 = todas); null si el set no existe o no está activo
        public static List<Product> GetProductSetProducts(int idProductSet, int idShop)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // null marks a missing or inactive set, which is distinct from whatever Load
                // returns for a set with no matching products.
                if (!db.ProductSets.Any(s => s.IDProductSet == idProductSet && s.IsActive))
                    return null;
                // categories and products stay IQueryable, so the category Contains and the shop
                // filter compose into one database query that runs inside Load.
                var categories = db.ProductSetCategoryConstraints.Where(c => c.IDProductSet == idProductSet).Select(c => c.IDProductCategory);
                var products = db.Products.Where(p => categories.Contains(p.IDProductCategory));
                // Shop 0 skips the filter. Any other value keeps only products that have a
                // ProductShops row for that shop, and the same idShop is passed to Load.
                if (idShop != 0)
                    products = products.Where(p => db.ProductShops.Any(s => s.IDProduct == p.IDProduct && s.IDShop == idShop));
                return Product.Load(db, products, idShop);
            }
        }

        // Categorías de cada set activo
        public static List<ProductSetCategoryConstraintObject> GetProductSetCategoryConstraint()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // The inner joins drop constraints whose set or category row is missing. Only the
                // set's IsActive is checked, not the category's. Rows are grouped by set ID and
                // ordered by category SortOrder within each set.
                return (from c in db.ProductSetCategoryConstraints
                        join s in db.ProductSets on c.IDProductSet equals s.IDProductSet
                        join k in db.ProductCategories on c.IDProductCategory equals k.IDProductCategory
                        where s.IsActive
                        orderby s.IDProductSet, k.SortOrder
                        select new ProductSetCategoryConstraintObject
                        { IDProductSet = s.IDProductSet, ProductSetName = s.Name, IDProductCategory = k.IDProductCategory, CategoryName = k.Name }).ToList();
            }
        }

        // Precio del set armado con los dos productos, en cualquier orden; Price -1 si no hay regla
        public static Lanlanix.DALCart.Product.ProductSetSKURule GetProductSetPriceByConstraint(int idProduct1, int idProduct2)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // The pair matches in either order: (5, 9) finds a rule stored as 9, 5. If several
                // rows match, the first one the database returns is used.
                return db.ProductSetSKURules.FirstOrDefault(r => (r.IDProduct1 == idProduct1 && r.IDProduct2 == idProduct2) || (r.IDProduct1 == idProduct2 && r.IDProduct2 == idProduct1))
                    ?? new Lanlanix.DALCart.Product.ProductSetSKURule { IDProduct1 = idProduct1, IDProduct2 = idProduct2, Price = -1 };
            }
        }
    }

    public class ProductSetCategoryConstraintObject
    {
        public int IDProductSet { get; set; }
        public string ProductSetName { get; set; }
        public int IDProductCategory { get; set; }
        public string CategoryName { get; set; }
    }
}
