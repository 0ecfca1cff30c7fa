using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Esquema de solicitud de top productos
    /// </summary>
    [DataContract]
    public class TopProductsRequest
    {
        /// <summary>
        /// Tipo de Top, si es por vistas o ventas:
        ///1=Vistas. 2=Ventas
        /// </summary>
        [DataMember(IsRequired = true)]
        public Int32 ReportType { get; set; }
        /// <summary>
        /// Lista de tags
        /// </summary>  
        [DataMember]
        public List<String> Tags { get; set; }
        /// <summary>
        /// ID del client
        /// </summary>
        [DataMember]
        public Int32? IDClient { get; set; }
    }
}
