using Lanlanix.BLCart.Cart.Client.ClientAddress;
using Lanlanix.BLCart.Cart.Product;
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod;
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod.FAC;
using System;
using System.Runtime.Serialization;

namespace WcfLanlanixCart {
    /// <summary>
    /// Cart Request
    /// </summary>
    [DataContract]
    public class CartRequest {
        /// <summary>
        /// Cart's ID
        /// </summary>
        [DataMember]
        public Guid IdCart { get; set; }
        /// <summary>
        /// Client's ID
        /// </summary>
        [DataMember]
        public int IdClient { get; set; }

        /// <summary>
        /// Product Quntity
        /// </summary>
        [DataMember]
        public int? Quantity { get; set; }
        /// <summary>
        /// Cart's Product
        /// </summary>
        [DataMember]
        public CartProduct Product { get; set; }
        /// <summary>
        /// Cart's Address
        /// </summary>
        [DataMember]
        public CartAddress Address { get; set; }
        /// <summary>
        /// Payment Method
        /// </summary>
        [DataMember]
        public PaymentMethod PaymentMethod { get; set; }
        /// <summary>
        /// Name of the favorite order, paired with IdFavoriteOrder below. As a DataContract member
        /// it is sent by name, so renaming it breaks existing clients.
        /// </summary>
        [DataMember]
        public string FavoriteOrderName { get; set; }
        /// <summary>
        /// Favorite Order's ID
        /// </summary>
        [DataMember]
        public int IdFavoriteOrder { get; set; }
        /// <summary>
        /// Favorite Product's ID
        /// </summary>
        [DataMember]
        public int IdFavoriteProduct { get; set; }
        /// <summary>
        /// Payment Extra Info
        /// </summary>

        private string _paymentExtraInfo;

        /// <summary>
        /// Serialized through the property, not the private field. The accessors only store and
        /// return the value, so a client's string reaches the service as sent, null included.
        /// </summary>
        [DataMember]
        public string PaymentExtraInfo {
            get {
                return _paymentExtraInfo;
            }
            // Any check or rewrite added here also runs during deserialization, so it would apply
            // to every incoming request.
            set {
                _paymentExtraInfo = value;
            }
        }

        /// <summary>
        /// ID to use for On Behalf Cart
        /// </summary>
        [DataMember]
        public string PurchaseOnBehalf { get; set; }


        /// <summary>
        /// Variable to indicate if the Card should be saved in the Saved List.
        /// </summary>
        [DataMember]
        public bool? IsCardToSave { get; set; }

        /// <summary>
        /// Use Saved Card
        /// </summary>
        [DataMember]
        public bool? UseSavedCard { get; set; }

        /// <summary>
        /// Use FAC
        /// </summary>
        [DataMember]
        public bool? UseFAC { get; set; }

        /// <summary>
        /// ID Saved Card
        /// </summary>
        [DataMember]
        public Guid? IDSavedCard { get; set; }

        /// <summary>
        /// FAC 3dSecure Information.
        /// </summary>
        [DataMember]
        public FACRedirect3DSecureResponse FACRedirect3DSecureResponse { get; set; }
        /// <summary>
        /// Generate Electronic Invoice
        /// </summary>
        [DataMember]
        public bool? GenerateElectronicInvoice { get; set; }
        /// <summary>
        /// Is American Express
        /// </summary>
        [DataMember]
        public bool? IsAMEX { get; set; }
        /// <summary>
        /// Cart Combo Products
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<CartProduct> ComboProducts { get; set; }
    }
}
