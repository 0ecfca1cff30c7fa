using System.Runtime.Serialization;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Esquema de solicitud de busqueda basica
    /// </summary>
    [DataContract]
    public class BasicSearchRequest
    {
        /// <summary>
        /// Termino de busqueda
        /// </summary>
        [DataMember]
        public string Argument { get; set; }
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
