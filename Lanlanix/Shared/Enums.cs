namespace Lanlanix.Shared
{
    public static class Enums
    {
        // Aplicación que hace la compra: 7 es este servicio web
        public enum SourceApp { WebWcf = 7 }

        // Presentación de un SKU para el inventario, con los mismos valores de Constants.SkuType
        public enum SkuType { Unit = 1, Box = 2, ConsignmentStock = 3 }
    }
}

namespace Lanlanix.BLCart
{
    public static class Enums
    {
        // Estados de una compra (Lanlanix.BLCart.Purchase.Purchase.Status)
        public enum PurchaseStatus : byte { Nueva = 1, Preorden = 2, Procesada = 3, Rechazada = 4, Anulada = 5 }
    }
}
