using System.Runtime.Serialization;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Esquema de solicitud de productos recomendados
    /// </summary>
    [DataContract]
    public class RecommendedProductRequest
    {
        /// <summary>
        /// Termino de busqueda
        /// </summary>
        [DataMember]
        public string Argument { get; set; }
        /// <summary>
        /// Número de productos a retornar
        /// </summary>
        [DataMember]
        public int? Top { get; set; }
    }
}
