/*
 * Records a customer's 0 to 10 recommendation answer in the NPSAnswers set of the shared cart
 * model. ValidateRequest returns error codes and SaveNPS inserts the answer. SaveNPS checks
 * nothing itself, so callers run ValidateRequest first.
 */
using Lanlanix.DALCart;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lanlanix.BLPrilevo.NPS
{
    /// <summary>
    /// Respuesta del cliente a la pregunta de recomendación (NPS): nota de 0 a 10.
    /// </summary>
    public class NPS
    {
        [Key]
        public int IDNPS { get; set; }
        public int IDClient { get; set; }
        public long? IDPurchase { get; set; }
        public int Score { get; set; }
        public string Comment { get; set; }
        public string Source { get; set; }
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// An empty list means valid. A null request yields only NPSVAL0001, since the score check
        /// needs an instance. For example, IDClient 5 with Score 11 gives [NPSVAL0002].
        /// </summary>
        public static List<string> ValidateRequest(NPS request)
        {
            var errors = new List<string>();
            if (request == null || request.IDClient <= 0)
                errors.Add("NPSVAL0001");
            if (request != null && (request.Score < 0 || request.Score > 10))
                errors.Add("NPSVAL0002");
            return errors;
        }

        public static bool SaveNPS(NPS request)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // A zero key lets the database generate IDNPS, so a reused request object still
                // inserts a new row.
                request.IDNPS = 0;
                request.CreateDate = DateTime.Now;
                db.NPSAnswers.Add(request);
                return db.SaveChanges() == 1;
            }
        }
    }
}
