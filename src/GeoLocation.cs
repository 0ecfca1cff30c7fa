/*
 * Carries a latitude and a longitude, both as strings, in a WCF data contract.
 */
using System.Runtime.Serialization;

namespace WcfLanlanixCart
{
    [DataContract]
    public class GeoLocation
    {
        [DataMember]
        public string Latitude { get; set; }
        [DataMember]
        public string Longitude { get; set; }
    }
}
