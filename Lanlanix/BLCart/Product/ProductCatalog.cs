/*
 * Defines the catalog entities and response shapes: product variants, selection steps, links
 * between products, colors, brands, types, SKU lookups, the full product detail and cart analytics
 * rows. Colors, brands and types also carry their own lookups. Each lookup opens its own database
 * context and materializes the result before returning it, so callers never hold a query bound to
 * a disposed context.
 */
using Lanlanix.DALCart;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Lanlanix.BLCart.Product
{
    /// <summary>
    /// Variante de un producto (talla, presentación) con su propio SKU; el precio vacío toma el del producto.
    /// </summary>
    public class ProductAttribute
    {
        [Key]
        public int IDProductAttribute { get; set; }
        public int IDProduct { get; set; }
        public int IDAttributeType { get; set; }
        public string AttributeName { get; set; }
        public string Value { get; set; }
        public string SKU { get; set; }
        public decimal? Price { get; set; }
        public bool IsActive { get; set; }
        // Presentación para el inventario (Lanlanix.Shared.Constants.SkuType)
        public int? SkuType { get; set; }
    }

    /// <summary>
    /// Paso para escoger las variantes de un producto (p. ej. 1 la talla, 2 el color).
    /// </summary>
    public class ProductStep
    {
        [Key]
        public int IDProductStep { get; set; }
        public int IDProduct { get; set; }
        public int StepNumber { get; set; }
        public string Name { get; set; }
        public int IDAttributeType { get; set; }
    }

    /// <summary>
    /// Enlace entre productos: 1 vinculado, 2 relacionado, 3 recomendado, 4 complemento.
    /// </summary>
    public class LinkedProduct
    {
        [Key]
        public int IDLinkedProduct { get; set; }
        public int IDProduct { get; set; }
        public int IDProductLinked { get; set; }
        public int IDLinkType { get; set; }
        public int SortOrder { get; set; }
        /// <summary>
        /// Product and Steps are not columns. They are filled in memory for the linked product
        /// being shown and stay null on rows read straight from the table.
        /// </summary>
        [NotMapped]
        public Product Product { get; set; }
        [NotMapped]
        public List<ProductStep> Steps { get; set; }
    }

    public class Color
    {
        [Key]
        public int IDColor { get; set; }
        public string Name { get; set; }
        public string HexCode { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Returns only active colors, ordered by name. It is an instance method, so callers need a
        /// Color object even though it uses no instance state.
        /// </summary>
        public List<Color> GetAllActiveColors()
        {
            // ToList runs inside the using block so the query executes before the context is
            // disposed. Returning the bare query would fail once it was enumerated later.
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.Colors.Where(c => c.IsActive).OrderBy(c => c.Name).ToList();
            }
        }

        public static Color GetColorByID(int idColor)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Returns null when no color has that ID. Unlike the list above, inactive colors
                // are still returned.
                return db.Colors.FirstOrDefault(c => c.IDColor == idColor);
            }
        }
    }

    public class ProductBrand
    {
        [Key]
        public int IDProductBrand { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public static List<ProductBrand> GetAllProductBrands()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // The name says all brands, but only active ones come back, sorted by name.
                return db.ProductBrands.Where(b => b.IsActive).OrderBy(b => b.Name).ToList();
            }
        }

        public static ProductBrand GetProductBrandByID(int idProductBrand)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Returns null when the ID is missing. Inactive brands are returned too, so
                // callers that need only active ones must check IsActive.
                return db.ProductBrands.FirstOrDefault(b => b.IDProductBrand == idProductBrand);
            }
        }
    }

    public class ProductType
    {
        [Key]
        public int IDProductType { get; set; }
        public string Name { get; set; }

        public static List<ProductType> GetAllProductTypes()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Types have no active flag, so every type comes back, ordered by ID rather than
                // by name.
                return db.ProductTypes.OrderBy(t => t.IDProductType).ToList();
            }
        }
    }

    /// <summary>
    /// Nombre corto de un producto o variante por SKU.
    /// </summary>
    public class ProductShortResponse
    {
        public int IDProduct { get; set; }
        public string SKU { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Producto y variante que corresponden a un SKU.
    /// </summary>
    public class ProductAPISResponse
    {
        public int IDProduct { get; set; }
        public string SKU { get; set; }
        public string Name { get; set; }
        public int? IDProductAttribute { get; set; }
        public string AttributeName { get; set; }
        public string AttributeValue { get; set; }
        public decimal Price { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// Detalle completo de un producto: marca, color, imágenes, variantes, pasos, calificación y combos.
    /// </summary>
    public class ProductDTO
    {
        public int IDProduct { get; set; }
        public string SKU { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }
        public int IDProductCategory { get; set; }
        public string Brand { get; set; }
        public string Color { get; set; }
        public string Molecule { get; set; }
        public decimal Price { get; set; }
        public int Stock { get; set; }
        public decimal Rating { get; set; }
        public List<Lanlanix.BLCart.Image.ImageFile> Images { get; set; }
        public List<ProductAttribute> ProductAttributes { get; set; }
        public List<ProductStep> Steps { get; set; }
        public List<Combos.Combos> Combos { get; set; }
    }

    /// <summary>
    /// Copia del producto que devuelve la consulta por SKU con combos.
    /// </summary>
    [NotMapped]
    public class ProductCopy : Product
    {
    }

    /// <summary>
    /// Fila de analítica de productos del carrito para el datalake.
    /// </summary>
    public class DatalakeCartProductEcommerce
    {
        [Key]
        public int IDDatalakeCartProductEcommerce { get; set; }
        /// <summary>
        /// Both keys are nullable, so an event row can carry the cart, the client, both or neither.
        /// </summary>
        public Guid? IDCart { get; set; }
        public int? IDClient { get; set; }
        public string SKU { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public string EventType { get; set; }
        public DateTime? EventDate { get; set; }
    }
}
