/*
 * Serializable data contract that carries a cart Guid, a coupon string, and one product line's
 * SKU, IDs and quantity.
 */
using System;
using System.Runtime.Serialization;

namespace WcfLanlanixCart
{
    [DataContract]
    public class CouponRequest
    {
        [DataMember] public Guid IDCart { get; set; }
        [DataMember] public string Coupon { get; set; }
        [DataMember] public string SKU { get; set; }
        [DataMember] public int IDProduct { get; set; }
        [DataMember] public int IDAttribute { get; set; }
        /// <summary>
        /// No member is marked required, so an absent value deserializes to its default, such as
        /// zero.
        /// </summary>
        [DataMember] public int Quantity { get; set; }
    }
}
