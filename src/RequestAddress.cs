/*
 * Pairs a client id with a MapPoint location as a WCF request data contract.
 */
using Lanlanix.Shared.Maps;
using System.Runtime.Serialization;

namespace WcfLanlanixCart
{
    [DataContract]
    public class RequestAddress
    {
        [DataMember]
        public int IdClient { get; set; }
        [DataMember]
        public MapPoint Location { get; set; }
    }
}
