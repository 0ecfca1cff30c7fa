/*
 * Changes a purchase's delivery status and records who changed it and from which program.
 */
using Lanlanix.DALCart;
using System.Linq;

namespace Lanlanix.BLCart.Purchase
{
    public static class PurchaseByUser
    {
        // Cambia el estado de entrega de la compra; false si no existe
        public static bool UpdatePurchaseDeliverStatus(long idPurchase, int deliveryStatus, string progId, string userId)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var purchase = db.Purchases.FirstOrDefault(p => p.IDPurchase == idPurchase);
                if (purchase == null)
                    return false;
                purchase.DeliveryStatus = deliveryStatus;
                purchase.UpdateProgId = progId;
                purchase.UpdateUserId = userId;
                // Returns true only when SaveChanges reports exactly one row; setting the values
                // already stored can leave nothing to save, which returns false.
                return db.SaveChanges() == 1;
            }
        }
    }
}
