using Lanlanix.DALCart;
using Lanlanix.DALCart.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Lanlanix.BLBomba.Exchange
{
    /// <summary>
    /// Canje publicado (vigente) de un laboratorio.
    /// </summary>
    public class Exchange
    {
        public string Code { get; set; }
        public string Laboratory { get; set; }
        public string Description { get; set; }
        public string CustomerMessage { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int Stage { get; set; }

        public static List<Exchange> GetAllExchanges()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.Exchanges.Where(e => e.IsActive).OrderBy(e => e.Code).Select(e => new Exchange
                {
                    Code = e.Code, Laboratory = e.Laboratory, Description = e.Description, CustomerMessage = e.CustomerMessage,
                    StartDate = e.StartDate, EndDate = e.EndDate, Stage = e.Stage
                }).ToList();
            }
        }
    }

    /// <summary>
    /// Regla de canje de un SKU: por BuyQuantity unidades compradas se regalan GiftQuantity.
    /// </summary>
    public class RedemptionRule
    {
        [Key]
        public int IDRedemptionRule { get; set; }
        public string Sku { get; set; }
        public string ExchangeCode { get; set; }
        public int BuyQuantity { get; set; }
        public int GiftQuantity { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }

        public static List<RedemptionRule> GetRedemptionRules(string sku)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.RedemptionRules.Where(r => r.Sku == sku && r.IsActive).OrderBy(r => r.BuyQuantity).ToList();
            }
        }
    }
}

namespace Lanlanix.BLBomba.Purchase
{
    public static class CancelPurchase
    {
        // La compra sigue en ese estado de entrega
        public static bool ValidateFirstStatus(long idPurchase, int deliveryStatus)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.Purchases.Any(p => p.IDPurchase == idPurchase && p.DeliveryStatus == deliveryStatus);
            }
        }

        // Deja en cola el correo de la compra cancelada al cliente; false si la compra no es suya o el cliente no tiene correo
        public static bool RegisterConfirmationEmail(long idPurchase, int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var purchase = db.Purchases.FirstOrDefault(p => p.IDPurchase == idPurchase && p.IDClient == idClient);
                var email = db.Clients.Where(c => c.IDClient == idClient).Select(c => c.Email).FirstOrDefault();
                if (purchase == null || string.IsNullOrEmpty(email))
                    return false;
                db.EmailQueue.Add(new QueuedEmail
                {
                    To = email, Subject = "Compra " + purchase.InvoiceNumber + " cancelada",
                    Body = "Su compra " + purchase.InvoiceNumber + " por " + purchase.Total.ToString("N2") + " fue cancelada.", CreateDate = DateTime.Now
                });
                return db.SaveChanges() == 1;
            }
        }
    }

    /// <summary>
    /// Estados de entrega de la configuración: el de una compra recién hecha y el de una cancelada.
    /// </summary>
    public static class EmailSettings
    {
        public static int PurchasePrimaryDeliveryStatus
        {
            get { return int.Parse(BLEcommerce.Config.Settings.getConfigValue("PurchasePrimaryDeliveryStatus")); }
        }

        public static int CanceledPurchaseDeliveryStatus
        {
            get { return int.Parse(BLEcommerce.Config.Settings.getConfigValue("CanceledPurchaseDeliveryStatus")); }
        }
    }
}

namespace Lanlanix.BLBomba.SatisfactionPurchaseSurvey
{
    /// <summary>
    /// Respuestas de un cliente a las preguntas de satisfacción (tabla SurveyQuestions) sobre una compra.
    /// </summary>
    public class SatisfactionPurchaseSurvey
    {
        public long IDPurchase { get; set; }
        public int IDClient { get; set; }
        public List<SurveyAnswer> Answers { get; set; }

        // false si la compra no es del cliente, no hay respuestas, o alguna es de una pregunta inactiva o con nota fuera de 1 a 5
        public static bool SaveSatisfactionPurchaseSurvey(SatisfactionPurchaseSurvey survey)
        {
            if (survey == null || survey.Answers == null || survey.Answers.Count == 0)
                return false;
            using (var db = new LanlanixBaseCartEntities())
            {
                var questions = db.SurveyQuestions.Where(q => q.IsActive).Select(q => q.IDSurveyQuestion).ToList();
                if (!db.Purchases.Any(p => p.IDPurchase == survey.IDPurchase && p.IDClient == survey.IDClient)
                    || survey.Answers.Any(a => !questions.Contains(a.IDSurveyQuestion) || a.Score < 1 || a.Score > 5))
                    return false;
                foreach (var answer in survey.Answers)
                {
                    answer.IDSurveyAnswer = 0;
                    answer.IDPurchase = survey.IDPurchase;
                    answer.IDClient = survey.IDClient;
                    answer.CreateDate = DateTime.Now;
                    db.SurveyAnswers.Add(answer);
                }
                return db.SaveChanges() > 0;
            }
        }
    }

    public class SurveyAnswer
    {
        [Key]
        public int IDSurveyAnswer { get; set; }
        public long IDPurchase { get; set; }
        public int IDClient { get; set; }
        public int IDSurveyQuestion { get; set; }
        public int Score { get; set; }
        public string Comment { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class SurveyQuestion
    {
        [Key]
        public int IDSurveyQuestion { get; set; }
        public string Text { get; set; }
        public bool IsActive { get; set; }
    }
}
