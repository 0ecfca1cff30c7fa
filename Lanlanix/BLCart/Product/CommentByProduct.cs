/*
 * Stores clients' ratings and comments on products and answers queries over them.
 * validateEntityData collects error codes and runs the once-per-client check only when the other
 * checks pass. SaveCommentByProduct inserts the instance itself as a new active row.
 * SearchCommentByProduct pages the newest active comments, and GetPunctuationValues builds the
 * rating distribution; every method opens its own database context.
 */
using Lanlanix.DALCart;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Lanlanix.BLCart.Product
{
    /// <summary>
    /// Comentario y calificación (1 a 5) de un cliente sobre un producto.
    /// </summary>
    public class CommentByProduct
    {
        [Key]
        public int IDCommentByProduct { get; set; }
        public int IDProduct { get; set; }
        public int IDClient { get; set; }
        public string ClientName { get; set; }
        /// <summary>
        /// Kept between 1 and 5 by validateEntityData; GetPunctuationValues groups on this value.
        /// </summary>
        public int Punctuation { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Only active comments count in the search, the distribution, Product's rating average and
        /// the once-only rule, so deactivating a comment lets that client rate again.
        /// </summary>
        public bool IsActive { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateProgId { get; set; }
        public string CreateUserId { get; set; }

        // Códigos de validación; vacía cuando el comentario se puede guardar
        public static List<string> validateEntityData(CommentByProduct comment)
        {
            var errors = new List<string>();
            // A null comment returns only COMVAL0001, the same code used for an unknown or
            // inactive product.
            if (comment == null)
                return new List<string> { "COMVAL0001" };
            using (var db = new LanlanixBaseCartEntities())
            {
                if (!db.Products.Any(p => p.IDProduct == comment.IDProduct && p.Status == Product.ActiveStatus))
                    errors.Add("COMVAL0001");
            }
            if (comment.IDClient <= 0)
                errors.Add("COMVAL0002");
            if (comment.Punctuation < 1 || comment.Punctuation > 5)
                errors.Add("COMVAL0003");
            if (string.IsNullOrWhiteSpace(comment.Comment))
                errors.Add("COMVAL0004");
            // The once-only check runs only when nothing else failed. For example, a score of 7 on
            // a product the client already rated returns just COMVAL0003.
            if (errors.Count == 0 && !validateAccessibilityToRate(comment.IDProduct, comment.IDClient))
                errors.Add("COMVAL0005");
            return errors;
        }

        public void SaveCommentByProduct(string progId, string userId)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Overwrites the key, state and stamps on this instance; no validation runs here.
                IDCommentByProduct = 0;
                IsActive = true;
                CreateDate = DateTime.Now;
                CreateProgId = progId;
                CreateUserId = userId;
                db.CommentsByProduct.Add(this);
                db.SaveChanges();
            }
        }

        public List<CommentByProduct> SearchCommentByProduct(int idProduct, int page, int pageSize)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Pages are 1-based: page 2 of size 10 skips 10 rows and returns rows 11 to 20,
                // newest first. Rows with the same date are ordered by higher id first.
                return db.CommentsByProduct.Where(c => c.IDProduct == idProduct && c.IsActive)
                    .OrderByDescending(c => c.CreateDate).ThenByDescending(c => c.IDCommentByProduct)
                    .Skip((page - 1) * pageSize).Take(pageSize).ToList();
            }
        }

        // Cantidad y porcentaje de calificaciones por valor, de 5 a 1
        public List<PunctuationValueResult> GetPunctuationValues(int idProduct)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var values = db.CommentsByProduct.Where(c => c.IDProduct == idProduct && c.IsActive).Select(c => c.Punctuation).ToList();
                // Only values that occur appear, with percentages over all active ratings. For
                // example, ratings 5, 5 and 4 give 5 with 2 at 66.67 and 4 with 1 at 33.33. With
                // no ratings there are no groups, so the division never runs with zero.
                return values.GroupBy(v => v).OrderByDescending(g => g.Key)
                    .Select(g => new PunctuationValueResult { Punctuation = g.Key, Quantity = g.Count(), Percentage = Math.Round(100m * g.Count() / values.Count, 2) })
                    .ToList();
            }
        }

        // El cliente puede calificar un producto activo una sola vez
        public static bool validateAccessibilityToRate(int idProduct, int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.Products.Any(p => p.IDProduct == idProduct && p.Status == Product.ActiveStatus)
                    && !db.CommentsByProduct.Any(c => c.IDProduct == idProduct && c.IDClient == idClient && c.IsActive);
            }
        }
    }

    public class PunctuationValueResult
    {
        public int Punctuation { get; set; }
        public int Quantity { get; set; }
        public decimal Percentage { get; set; }
    }
}
