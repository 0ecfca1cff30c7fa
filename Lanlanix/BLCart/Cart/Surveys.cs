using Lanlanix.DALCart;
using System;
using System.ComponentModel.DataAnnotations;

namespace Lanlanix.BLCart.Cart
{
    /// <summary>
    /// Encuesta de satisfacción del cliente: nota de 1 a 5 y comentario.
    /// </summary>
    public class SatisfactionSurvey
    {
        [Key]
        public int IDSatisfactionSurvey { get; set; }
        public int IDClient { get; set; }
        public long? IDPurchase { get; set; }
        public int Score { get; set; }
        public string Comment { get; set; }
        public DateTime CreateDate { get; set; }

        // false si la nota no es de 1 a 5
        public static bool SaveSatisfactionSurvey(SatisfactionSurvey survey)
        {
            if (survey == null || survey.Score < 1 || survey.Score > 5)
                return false;
            using (var db = new LanlanixBaseCartEntities())
            {
                survey.IDSatisfactionSurvey = 0;
                survey.CreateDate = DateTime.Now;
                db.SatisfactionSurveys.Add(survey);
                return db.SaveChanges() == 1;
            }
        }
    }

    /// <summary>
    /// Calificación de 1 a 5 que da un cliente a una de sus compras.
    /// </summary>
    public class SurveyPurchaseRating
    {
        [Key]
        public int IDSurveyPurchaseRating { get; set; }
        public long IDPurchase { get; set; }
        public int IDClient { get; set; }
        public int Rating { get; set; }
        public string Comment { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
