using System;
using System.ComponentModel.DataAnnotations;

namespace Lanlanix.DALCart.Product
{
    /// <summary>
    /// Contexto de productos: el mismo modelo de todo el carrito (la tabla Products y las demás).
    /// </summary>
    public class LanlanixBaseCartEntitiesProduct : LanlanixBaseCartEntities
    {
    }

    /// <summary>
    /// Precio y existencias de un producto en una tienda; el producto se vende en las tiendas que tienen fila.
    /// </summary>
    public class ProductShop
    {
        [Key]
        public int IDProductShop { get; set; }
        public int IDProduct { get; set; }
        public int IDShop { get; set; }
        public decimal Price { get; set; }
        public int Stock { get; set; }
    }

    /// <summary>
    /// Métodos de entrega con que se puede despachar un producto.
    /// </summary>
    public class ProductDeliveryMethod
    {
        [Key]
        public int IDProductDeliveryMethod { get; set; }
        public int IDProduct { get; set; }
        public int IDDeliveryMethod { get; set; }
    }

    /// <summary>
    /// Categoría de la que se escoge un producto para armar un set.
    /// </summary>
    public class ProductSetCategoryConstraint
    {
        [Key]
        public int IDProductSetCategoryConstraint { get; set; }
        public int IDProductSet { get; set; }
        public int IDProductCategory { get; set; }
    }

    /// <summary>
    /// Bitácora de las ventas relámpago registradas por SKU.
    /// </summary>
    public class FlashSaleLog
    {
        [Key]
        public int IDFlashSaleLog { get; set; }
        public int IDProduct { get; set; }
        public string SKU { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>
    /// Precio de un set armado con dos productos.
    /// </summary>
    public class ProductSetSKURule
    {
        [Key]
        public int IDProductSetSKURule { get; set; }
        public int IDProduct1 { get; set; }
        public int IDProduct2 { get; set; }
        public decimal Price { get; set; }
    }
}
