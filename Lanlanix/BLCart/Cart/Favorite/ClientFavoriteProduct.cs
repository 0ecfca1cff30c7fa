/*
 * Keeps a client's favorite cart lines and favorite orders as rows that hold the serialized cart
 * data as XML, reading and writing them through a new LanlanixBaseCartEntities context per call.
 * Reads return only active rows, and deletes are soft: they set IsActive to false and keep the
 * row. ValidateEntityData uses GetClientFavoriteProductsByClientID to reject a second active
 * favorite with the same selling SKU, and SaveClientFavoriteProduct stores that same SKU.
 * GetFavoriteProductXML, FavoriteOrderXML and DeleteFavoriteOrder take their keys from the
 * instance's own properties, so those must be set before calling them.
 */
using Lanlanix.BLCart.Cart.Product;
using Lanlanix.BLCart.Cart.XML;
using Lanlanix.DALCart;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Lanlanix.BLCart.Cart.Favorite
{
    /// <summary>
    /// Producto favorito de un cliente, con la línea del carrito guardada como XML.
    /// </summary>
    public class ClientFavoriteProduct
    {
        [Key]
        public int IDClientFavoriteProduct { get; set; }
        public int IDClient { get; set; }
        public int IDProduct { get; set; }
        /// <summary>
        /// Holds SellingSku(), the variant's SKU when one is chosen, which is the value the
        /// duplicate check compares.
        /// </summary>
        public string Sku { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The whole CartProduct serialized by XmlHandler; GetClientFoviteProduct turns it back
        /// into a cart line.
        /// </summary>
        public string XMLObject { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreateDate { get; set; }

        // Códigos de validación; vacía cuando se puede guardar
        public static List<string> ValidateEntityData(CartProduct product, int idClient)
        {
            var errors = new List<string>();
            // IdProduct 0 is what updateProductInfoFromDB leaves when the SKU has no active
            // product, so such a line is rejected.
            if (product == null || product.IdProduct == 0)
                errors.Add("FAVVAL0002");
            // The duplicate check runs only for a positive client id and sees only active
            // favorites, so a soft-deleted favorite can be added again.
            if (idClient <= 0)
                errors.Add("FAVVAL0003");
            else if (product != null && new ClientFavoriteProduct().GetClientFavoriteProductsByClientID(idClient, false).Any(f => f.Sku == product.SellingSku()))
                errors.Add("FAVVAL0004");
            return errors;
        }

        /// <summary>
        /// Runs no checks of its own; ValidateEntityData holds them. Returns true only when exactly
        /// one row was written.
        /// </summary>
        public bool SaveClientFavoriteProduct(int idClient, CartProduct product)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                db.ClientFavoriteProducts.Add(new ClientFavoriteProduct
                {
                    IDClient = idClient, IDProduct = product.IdProduct, Sku = product.SellingSku(), Name = product.Name,
                    XMLObject = XmlHandler.Serialize(product), IsActive = true, CreateDate = DateTime.Now
                });
                return db.SaveChanges() == 1;
            }
        }

        // Favoritos activos del cliente, el más reciente primero; con withXML también la línea guardada
        public List<ClientFavoriteProduct> GetClientFavoriteProductsByClientID(int idClient, bool withXML)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var list = db.ClientFavoriteProducts.Where(f => f.IDClient == idClient && f.IsActive).OrderByDescending(f => f.CreateDate).ToList();
                // Nulling XMLObject only changes the returned objects; no SaveChanges follows, so
                // the stored rows keep their XML.
                if (!withXML)
                    list.ForEach(f => f.XMLObject = null);
                return list;
            }
        }

        /// <summary>
        /// Builds an instance that holds only the id. Returns null when no active favorite with XML
        /// has that id.
        /// </summary>
        public static CartProduct GetClientFoviteProduct(int idClientFavoriteProduct)
        {
            var favorite = new ClientFavoriteProduct { IDClientFavoriteProduct = idClientFavoriteProduct };
            return favorite.GetFavoriteProductXML() ? XmlHandler.Deserialize<CartProduct>(favorite.XMLObject) : null;
        }

        // Carga XMLObject del favorito activo IDClientFavoriteProduct
        public bool GetFavoriteProductXML()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Because of the null filter, a null result covers three cases: no such id, an
                // inactive row, or a row without XML.
                XMLObject = db.ClientFavoriteProducts.Where(f => f.IDClientFavoriteProduct == IDClientFavoriteProduct && f.IsActive && f.XMLObject != null)
                    .Select(f => f.XMLObject).FirstOrDefault();
                return XMLObject != null;
            }
        }

        public bool DeleteClientFavoriteProduct(int idClientFavoriteProduct, int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // The client id must match too, so another client's favorite or an already
                // inactive one returns false.
                var favorite = db.ClientFavoriteProducts.FirstOrDefault(f => f.IDClientFavoriteProduct == idClientFavoriteProduct && f.IDClient == idClient && f.IsActive);
                if (favorite == null)
                    return false;
                favorite.IsActive = false;
                return db.SaveChanges() == 1;
            }
        }
    }

    /// <summary>
    /// Orden favorita de un cliente: un carrito guardado como XML con un nombre.
    /// </summary>
    public class ClientFavoriteOrder
    {
        [Key]
        public int IDClientFavoriteOrder { get; set; }
        public int IDClient { get; set; }
        public string Name { get; set; }
        public string OrderObject { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreateDate { get; set; }

        // Órdenes favoritas activas del cliente, sin el XML
        public List<ClientFavoriteOrder> GetFavoriteOrders(int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Sorted by name, unlike favorite products, which come newest first.
                var list = db.ClientFavoriteOrders.Where(o => o.IDClient == idClient && o.IsActive).OrderBy(o => o.Name).ToList();
                // Clears the XML only in the returned list; FavoriteOrderXML loads it for a single
                // order.
                list.ForEach(o => o.OrderObject = null);
                return list;
            }
        }

        // Carga OrderObject de la orden IDClientFavoriteOrder del cliente IDClient
        public bool FavoriteOrderXML()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Reads IDClientFavoriteOrder and IDClient from this instance, so both must be set
                // first; an order of another client yields null and false.
                OrderObject = db.ClientFavoriteOrders.Where(o => o.IDClientFavoriteOrder == IDClientFavoriteOrder && o.IDClient == IDClient && o.IsActive)
                    .Select(o => o.OrderObject).FirstOrDefault();
                return OrderObject != null;
            }
        }

        public bool DeleteFavoriteOrder()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Finds the order the same way as FavoriteOrderXML; a missing, foreign or already
                // inactive order returns false.
                var order = db.ClientFavoriteOrders.FirstOrDefault(o => o.IDClientFavoriteOrder == IDClientFavoriteOrder && o.IDClient == IDClient && o.IsActive);
                if (order == null)
                    return false;
                order.IsActive = false;
                return db.SaveChanges() == 1;
            }
        }
    }
}
