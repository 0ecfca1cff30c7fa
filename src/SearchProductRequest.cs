using System.Runtime.Serialization;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Esquema de solicitud de busqueda de productos
    /// </summary>
    [DataContract]
    public class SearchProductRequest
    {
        /// <summary>
        /// Argumento a buscar en nombre, sku o submodelo
        /// </summary>
        [DataMember]
        public string Argument { get; set; }
        /// <summary>
        /// Id de la categoria del producto
        /// </summary>
        [DataMember]
        public int IDProductCategory { get; set; }
        /// <summary>
        /// Id de la sucursal relacionado con el inventario del producto
        /// </summary>
        [DataMember]
        public int? IdShop { get; set; }
        /// <summary>
        /// ID de metodo de entrega para mostrar datesaver precios
        /// </summary>
        [DataMember]
        public int? IdDeliveryMethod { get; set; }


    }
}
