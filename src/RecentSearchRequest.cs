using System;
using System.Runtime.Serialization;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Esquema de solicitud de busqueda reciente
    /// </summary>
    [DataContract]
    public class RecentSearchRequest
    {
        /// <summary>
        /// Termino de busqueda
        /// </summary>
        [DataMember]
        public string Argument { get; set; }

        /// <summary>
        /// Id del producto
        /// </summary>
        [DataMember]
        public int? IDProduct { get; set; }
        /// <summary>
        /// Id del cliente
        /// </summary>
        [DataMember]
        public int? IDClient { get; set; }
        /// <summary>
        /// Id de la categoria de producto
        /// </summary>
        [DataMember]
        public int? IDProductCtegory { get; set; }
        /// <summary>
        /// IP de la pc
        /// </summary>
        [DataMember]
        public string IPAddress { get; set; }
        /// <summary>
        /// Navegador
        /// </summary>
        [DataMember]
        public string BrowserName { get; set; }
        /// <summary>
        /// Version del navegador
        /// </summary>
        [DataMember]
        public string BrowserVersion { get; set; }
        /// <summary>
        /// Sistema operativo
        /// </summary>
        [DataMember]
        public string OperatingSystem { get; set; }
        /// <summary>
        /// Tipo de dispositivo
        /// </summary>
        [DataMember]
        public string DeviceType { get; set; }
        /// <summary>
        /// Indica si es movil
        /// </summary>
        [DataMember]
        public bool? IsMobileBrowser { get; set; }
        /// <summary>
        /// User agent
        /// </summary>
        [DataMember]
        public string UserAgent { get; set; }
        /// <summary>
        /// Indica si es necesario realizar el conteo de visitas a producto para ordenar por mas visto
        /// </summary>
        [DataMember]
        public bool IsToCount { get; set; }
    }
}
