/*
 * Image row of the cart database, with a lookup of the active images of one type and group sorted
 * by SortOrder.
 */
using Lanlanix.DALCart;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Lanlanix.BLCart.Image
{
    /// <summary>
    /// Imagen (banner) de un tipo y grupo; las imágenes de un producto llevan su IDProduct.
    /// </summary>
    public class ImageFile
    {
        [Key]
        public int IDImageFile { get; set; }
        public int IDImageType { get; set; }
        public int IDImageGroup { get; set; }
        /// <summary>
        /// Null for images tied to no product; Product.GetImagesByProduct selects on this field.
        /// </summary>
        public int? IDProduct { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
        public int SortOrder { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Reads no instance state; returns an empty list when nothing matches.
        /// </summary>
        public List<ImageFile> GetImagesByTypeAndGroup(int idType, int idGroup)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.ImageFiles.Where(i => i.IsActive && i.IDImageType == idType && i.IDImageGroup == idGroup)
                    .OrderBy(i => i.SortOrder).ToList();
            }
        }
    }
}
