using System.Runtime.Serialization;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Esquema de solicitud de busqueda de productos por link
    /// </summary>
    [DataContract]
    public class SearchByLinkRequest
    {
        /// <summary>
        /// SKU del producto
        /// </summary>
        [DataMember]
        public string Argument { get; set; }
        /// <summary>
        /// Tipo id: 1 productos ligados, 2 productos relacionados, 3 recomendados, 4 complementos
        /// </summary>
        [DataMember]
        public int IDType { get; set; }
        /// <summary>
        /// Número de página para mostrar
        /// </summary>
        [DataMember]
        public int Page { get; set; }
        /// <summary>
        /// Número de elementos a mostrar por página
        /// </summary>
        [DataMember]
        public int PageSize { get; set; }
    }
}
