using System;
using System.ComponentModel.DataAnnotations;

namespace Lanlanix.BLCart.Cart.Favorite
{
    /// <summary>
    /// Producto favorito de un cliente.
    /// </summary>
    public class ClientFavoriteProduct
    {
        [Key]
        public int IDClientFavoriteProduct { get; set; }
        public int IDClient { get; set; }
        public int IDProduct { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
