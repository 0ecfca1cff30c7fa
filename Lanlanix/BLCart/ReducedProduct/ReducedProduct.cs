/*
 * Defines a reduced product shape for lists and builds a client's favorites list from it. A single
 * joined query reads favorites and products and projects them straight into these types.
 */
using Lanlanix.DALCart;
using System.Collections.Generic;
using System.Linq;

namespace Lanlanix.BLCart.ReducedProduct
{
    /// <summary>
    /// Producto resumido para listas: SKU, nombre, precio base e imagen.
    /// </summary>
    public class Product
    {
        public int IDProduct { get; set; }
        public string SKU { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public string ImageURL { get; set; }
    }

    /// <summary>
    /// Favorito de un cliente con su producto resumido.
    /// </summary>
    public class ClientFavoriteProduct
    {
        public int IDClientFavoriteProduct { get; set; }
        public Product Product { get; set; }

        public static List<ClientFavoriteProduct> GetAllReducedClientFavoriteProducts(int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // The inner join drops any favorite whose product row is missing; only the
                // client's active favorites are kept, newest first.
                return (from f in db.ClientFavoriteProducts
                        join p in db.Products on f.IDProduct equals p.IDProduct
                        where f.IDClient == idClient && f.IsActive
                        orderby f.CreateDate descending
                        select new ClientFavoriteProduct
                        {
                            // A null BasePrice becomes a Price of 0.
                            IDClientFavoriteProduct = f.IDClientFavoriteProduct,
                            Product = new Product { IDProduct = p.IDProduct, SKU = p.SKU, Name = p.Name, Price = p.BasePrice ?? 0, ImageURL = p.ImageURL }
                        }).ToList();
            }
        }
    }
}
