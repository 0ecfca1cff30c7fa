/*
 * Puts BLBomba exchange, cancellation, survey and discount types under Prilevo namespaces, either
 * by subclassing them or by passing static calls through unchanged. Methods that return lists turn
 * base objects into Prilevo ones by serializing them with ResponseObject and deserializing them as
 * the derived type. Callers therefore get new objects that hold only what that round trip carries.
 */
using Lanlanix.Shared.Request;
using System.Collections.Generic;
using System.Linq;

// Los tipos de Prilevo que tienen los mismos datos y reglas que los de la tienda en línea (Lanlanix.BLBomba).

namespace Lanlanix.BLPrilevo.Exchange
{
    public class Exchange : Lanlanix.BLBomba.Exchange.Exchange
    {
        /// <summary>
        /// new hides the base static method of the same name, so code that calls through the base
        /// type still gets the base version.
        /// </summary>
        public static new List<Exchange> GetAllExchanges()
        {
            return ResponseObject.Deserialize<List<Exchange>>(ResponseObject.Serialize(Lanlanix.BLBomba.Exchange.Exchange.GetAllExchanges()));
        }
    }

    public class RedemptionRule : Lanlanix.BLBomba.Exchange.RedemptionRule
    {
        public static new List<RedemptionRule> GetRedemptionRules(string sku)
        {
            return ResponseObject.Deserialize<List<RedemptionRule>>(ResponseObject.Serialize(Lanlanix.BLBomba.Exchange.RedemptionRule.GetRedemptionRules(sku)));
        }
    }
}

namespace Lanlanix.BLPrilevo.Purchase
{
    public static class CancelPurchase
    {
        public static bool ValidateFirstStatus(long idPurchase, int deliveryStatus)
        {
            return Lanlanix.BLBomba.Purchase.CancelPurchase.ValidateFirstStatus(idPurchase, deliveryStatus);
        }

        public static bool RegisterConfirmationEmail(long idPurchase, int idClient)
        {
            return Lanlanix.BLBomba.Purchase.CancelPurchase.RegisterConfirmationEmail(idPurchase, idClient);
        }
    }

    public static class EmailSettings
    {
        /// <summary>
        /// Read from BLBomba on every access rather than stored here.
        /// </summary>
        public static int PurchasePrimaryDeliveryStatus
        {
            get { return Lanlanix.BLBomba.Purchase.EmailSettings.PurchasePrimaryDeliveryStatus; }
        }

        public static int CanceledPurchaseDeliveryStatus
        {
            get { return Lanlanix.BLBomba.Purchase.EmailSettings.CanceledPurchaseDeliveryStatus; }
        }
    }
}

namespace Lanlanix.BLPrilevo.SatisfactionPurchaseSurvey
{
    /// <summary>
    /// Adds nothing and lets Prilevo code name the BLBomba survey type from this namespace.
    /// </summary>
    public class SatisfactionPurchaseSurvey : Lanlanix.BLBomba.SatisfactionPurchaseSurvey.SatisfactionPurchaseSurvey
    {
    }
}

namespace Lanlanix.BLPrilevo.srv_Discount
{
    public class InfoArticulo : Lanlanix.BLBomba.srv_Discount.InfoArticulo
    {
    }
}
