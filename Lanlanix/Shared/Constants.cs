namespace Lanlanix.Shared
{
    public static class Constants
    {
        // Presentación de un SKU para el inventario: unidad, caja o frasco
        public enum SkuType { Unit = 1, Box = 2, Jar = 3 }

        // Origen de las credenciales de la tarjeta de una preorden: las del carrito web (el origen 7 de sus compras)
        public enum CardCredencialsSource { FAC = 7 }
    }
}
