using Lanlanix.DALCart;
using System.Collections.Generic;
using System.Linq;
using CatalogProduct = Lanlanix.BLCart.Product.Product;

namespace Lanlanix.BLBomba.Product
{
    /// <summary>
    /// Producto resumido para las listas de la tienda en línea.
    /// </summary>
    public class Product
    {
        public int IDProduct { get; set; }
        public string SKU { get; set; }
        public string Name { get; set; }
        public string Brand { get; set; }
        public string Link { get; set; }
        public string ImageURL { get; set; }
        public int IDProductCategory { get; set; }
        public decimal Price { get; set; }
        public int Stock { get; set; }

        private static List<Product> Reduce(IEnumerable<CatalogProduct> products)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var brands = db.ProductBrands.ToDictionary(b => b.IDProductBrand, b => b.Name);
                return products.Select(p => new Product
                {
                    IDProduct = p.IDProduct, SKU = p.SKU, Name = p.Name, Link = p.Link, ImageURL = p.ImageURL, IDProductCategory = p.IDProductCategory,
                    Price = p.Price, Stock = p.Stock, Brand = brands.ContainsKey(p.IDProductBrand) ? brands[p.IDProductBrand] : null
                }).ToList();
            }
        }

        // Los productos de la categoría, tienda y método de entrega (0 = sin filtrar) y del producto idProduct (0 = todos), los top primeros (0 = todos)
        public List<Product> GetAllReducedProductsByFilter(short idProductCategory, int idShop, int idDeliveryMethod, int idProduct, int top)
        {
            var products = new CatalogProduct().GetAllProductsByFilter(idProductCategory, idShop, idDeliveryMethod, idProduct);
            return Reduce(top > 0 ? products.Take(top) : products);
        }

        // Los mismos cuyo nombre o marca contiene el argumento
        public List<Product> GetAllActiveReducedProductByCategoryAndBrand(string argument, short idProductCategory, int idShop, int idDeliveryMethod)
        {
            string text = (argument ?? "").Trim().ToLower();
            return GetAllReducedProductsByFilter(idProductCategory, idShop, idDeliveryMethod, 0, 0)
                .Where(p => p.Name.ToLower().Contains(text) || (p.Brand ?? "").ToLower().Contains(text)).ToList();
        }

        public List<Product> GetProductsByPhoneticSearch(string argument, int idProductCategory)
        {
            return Reduce(new CatalogProduct().GetProductsByPhoneticSearch(argument, idProductCategory));
        }

        // Búsqueda fonética de la tienda en línea: la misma búsqueda del catálogo
        public List<Product> GetProductsByPhoneticSearchAPIS(string argument, int idProductCategory)
        {
            return GetProductsByPhoneticSearch(argument, idProductCategory);
        }

        // Productos cuyo enlace contiene el argumento
        public List<Product> PhoneticSearchReducedProductLink(string argument, int idProductCategory)
        {
            string text = (argument ?? "").Trim().ToLower();
            return Reduce(new CatalogProduct().GetAllProductsByFilter((short)idProductCategory, 0, 0, 0).Where(p => text != "" && (p.Link ?? "").Contains(text)));
        }

        // El producto del SKU y los demás con su misma molécula
        public List<CatalogProduct> GetMolecule(string sku)
        {
            var product = new CatalogProduct().GetFullProductBySKU(0, 0, 0, sku).FirstOrDefault();
            if (product == null || string.IsNullOrEmpty(product.Molecule))
                return new List<CatalogProduct>();
            return new CatalogProduct().GetAllActiveProductsAndAttributes().Where(p => p.Molecule == product.Molecule).ToList();
        }
    }
}
