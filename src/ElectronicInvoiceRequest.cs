using System;
using System.Runtime.Serialization;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Members left out of a request deserialize to their type defaults: IdCart becomes Guid.Empty
    /// and the strings become null.
    /// </summary>
    [DataContract]
    public class ElectronicInvoiceRequest
    {

        /// <summary>
        /// Is to send electronic invoice.
        /// </summary>
        [DataMember]
        public bool SendElectronicInvoice { get; set; } = false;


        /// <summary>
        /// Cliente Identification.
        /// </summary>
        [DataMember]
        public string Identification { get; set; }

        /// <summary>
        /// Economic Activity Code.
        /// </summary>
        [DataMember]
        public string EconomicActivityCode { get; set; }

        /// <summary>
        /// Economic Activity Description.
        /// </summary>
        [DataMember]
        public string EconomicActivityDescription { get; set; }

        /// <summary>
        /// Cart's ID
        /// </summary>
        [DataMember]
        public Guid IdCart { get; set; }

    }
}
