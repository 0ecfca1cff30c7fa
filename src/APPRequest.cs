/*
 * Carries a payment request as a WCF data contract: client ID, amount, invoice number, source,
 * free-form payment extra info and a FAC 3-D Secure redirect response.
 */
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod.FAC;
using System.Runtime.Serialization;

namespace WcfLanlanixCart
{
    [DataContract]
    public class APPRequest
    {
              
        [DataMember]
        public int IDClient { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        /// <summary>
        /// Backing field for PaymentExtraInfo, which is not serialized itself; its value travels
        /// through the DataMember property, which stores null or any string unchecked.
        /// </summary>
        private string _paymentExtraInfo;

        [DataMember]
        public string PaymentExtraInfo
        {
            get
            {
                return _paymentExtraInfo;
            }
            set
            {
                _paymentExtraInfo = value;
            }
        }

        [DataMember]
        public string InvoiceNumber { get; set; }

        [DataMember]
        public string Source { get; set; }

        /// <summary>
        /// FAC 3dSecure Information.
        /// </summary>
        [DataMember]
        public FACRedirect3DSecureResponse FACRedirect3DSecureResponse { get; set; }
                
    }

}
