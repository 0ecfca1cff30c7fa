using Lanlanix.BLCart.Cart;
using Lanlanix.BLCart.Cart.Client;
using Lanlanix.BLCart.Cart.Favorite;
using Lanlanix.BLCart.Cart.Product;
using Lanlanix.BLCart.Cart.Product.Attribute;
using Lanlanix.BLCart.Cart.Product.ProductSet;
using Lanlanix.BLCart.Cart.Purchase;
using Lanlanix.BLCart.Cart.Purchase.DeliveryMethod;
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod;
using Lanlanix.BLCart.Cart.Purchase.Tax;
using Lanlanix.BLCart.ReducedProduct;
using Lanlanix.Shared.Request;
using System.ServiceModel;
using System.ServiceModel.Web;
using Credomatic;
using Lanlanix.BLCart.ExternalPurchase;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Service contract for the cart service. Every member marked OperationContract is exposed; the
    /// WebGet and WebInvoke attributes only take effect on an endpoint that uses the WCF web HTTP
    /// binding and behavior. The first region's members take no input and return one of the data
    /// types, so each of those types is part of the contract's metadata. The routes in each
    /// UriTemplate are the public paths clients call, so renaming one breaks existing callers even
    /// when the method name stays the same.
    /// </summary>
    [ServiceContract]
    public interface ICart
    {
        #region Instance methods

        ///<descrption>
        ///Allows to Request an Empty Cart from Server
        ///</descrption>
        [OperationContract]
        Lanlanix.BLCart.Cart.Cart getEmptyCart();

        ///<descrption>
        ///Allows to Request an Empty CartProduct from Server
        ///</descrption>
        [OperationContract]
        CartProduct getEmptyCartProduct();

        ///<descrption>
        ///Allows to Request an Empty ClientInfo from Server
        ///</descrption>
        [OperationContract]
        ClientInfo getEmptyCartClientInfo();

        ///<descrption>
        ///Allows to Request an Empty ClientFavoriteOrder from Server
        ///</descrption>
        [OperationContract]
        ClientFavoriteOrder getEmptyCartClientFavoriteOrder();

        ///<descrption>
        ///Allows to Request an Empty ClientFavoriteProduct from Server
        ///</descrption>
        [OperationContract]
        Lanlanix.BLCart.Cart.Favorite.ClientFavoriteProduct getEmptyCartClientFavoriteProduct();

        ///<descrption>
        ///Allows to Request an Empty CartProductAttribute from Server
        ///</descrption>
        [OperationContract]
        CartProductAttribute getEmptyCartProductAttribute();

        ///<descrption>
        ///Allows to Request an Empty CartProductSet from Server
        ///</descrption>
        [OperationContract]
        CartProductSet getEmptyCartProductSet();

        ///<descrption>
        ///Allows to Request an Empty DeliveryMethod from Server
        ///</descrption>
        [OperationContract]
        DeliveryMethod getEmptyCartDeliveryMethod();

        ///<descrption>
        ///Allows to Request an Empty PaymentMethod from Server
        ///</descrption>
        [OperationContract]
        PaymentMethod getEmptyCartPaymentMethod();

        ///<descrption>
        ///Allows to Request an Empty Tax from Server
        ///</descrption>
        [OperationContract]
        Tax getEmptyCartTax();

        ///<descrption>
        ///Allows to Request an Empty PurchaseManager from Server
        ///</descrption>
        [OperationContract]
        PurchaseManager getEmptyCartPurchaseManager();

        ///<descrption>
        ///Allows to Request an Empty CreditCard from Server
        ///</descrption>
        [OperationContract]
        CreditCard getCreditCard();

        ///<descrption>
        ///Allows to Request an Empty CartError from Server
        ///</descrption>
        [OperationContract]
        CartError getDummyCartError();

        ///<descrption>
        ///Allows to Request an Empty Credomaticpurchase from Server
        ///</descrption>
        [OperationContract]
        Credomaticpurchase getDummyCredomaticpurchase();

        ///<descrption>
        ///Allows to Request an Empty Purchase from Server
        ///</descrption>
        [OperationContract]
        Lanlanix.BLCart.Purchase.Purchase getDummyPurchase();

        ///<descrption>
        ///Allows to Request an Empty ReducedProduct from Server
        ///</descrption>
        [OperationContract]
        Lanlanix.BLCart.ReducedProduct.Product getDummyReducedProduct();

        ///<descrption>
        ///Allows to Request an Empty ClientFavoriteProduct from Server
        ///</descrption>
        [OperationContract]
        Lanlanix.BLCart.ReducedProduct.ClientFavoriteProduct getDummyClientFavoriteProduct();

        #endregion

        #region Webinvoke methods

        ///<description>
        /// allows to get an existing cart, or create a new cart
        /// service method to implement:   "{entityname}/GetOrCreateCart"
        /// used for: validate if a new cart should be created, or an existing one should be returned
        ///</description>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetOrCreateCart", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetOrCreateCart(CartRequest CartIndent);

        ///<description>
        /// allows to add a product to an existing cart
        /// service method to implement:   "{entityname}/addProductToCart"
        /// datainput must be a CartProduct type, with a IDCart attached to it
        ///</description>
        [OperationContract]
        [WebInvoke(UriTemplate = "AddProductToCart", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject AddProductToCart(CartRequest CRequest);

        /// <summary>
        /// Takes the same CartRequest shape as AddProductToCart but is bound to its own route.
        /// WebInvoke with no Method set answers POST. With the default bare body style, the JSON
        /// body is deserialized directly as the CartRequest, with no wrapper object around it.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "AddProductToCartOpen", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject AddProductToCartOpen(CartRequest CRequest);

        /// <summary>
        /// Uses the plural route "ComboAddProductsToCart" with the same CartRequest input, so one
        /// request body carries what is needed to add more than one product. The route name and the
        /// method name match here, unlike some routes further down.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "ComboAddProductsToCart", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ComboAddProductsToCart(CartRequest CRequest);

        /// <summary>
        /// The "Open" counterpart of ComboAddProductsToCart. It shares the request type and JSON
        /// formats but is a separate route, so the two can be changed or retired independently. A
        /// client must post to the exact template text.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "ComboAddProductsToCartOpen", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ComboAddProductsToCartOpen(CartRequest CRequest);

        ///<description>
        /// allows to remove a product from an existing cart
        /// service method to implement:   "{entityname}/RemoveProductFromCart"
        /// datainput must be a CartProduct type, with a IDCart attached to it, it needs an IDCartProduct or an IDCartProductSet
        ///</description>
        [OperationContract]
        [WebInvoke(UriTemplate = "RemoveProductFromCart", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject RemoveProductFromCart(CartRequest CRequest);

        /// <summary>
        /// Pairs with ComboAddProductsToCart on the removal side. It is a POST route that takes a
        /// CartRequest body, not an HTTP DELETE.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "RemoveComboProductsFromCart", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject RemoveComboProductsFromCart(CartRequest CRequest);
        
        ///<description>
        /// allows to query the summary of a cart
        /// service method to implement:   "{entityname}/GetCartSummary"
        /// used for: give the client a display of the cart
        ///</description>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetCartSummary", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetCartSummary(CartRequest CartIndent);

        ///<description>
        /// allows to query the total of products of a cart
        /// service method to implement:   "{entityname}/GetTotalOfProducts"
        /// used for: give the client a special display for a lighter shopping cart
        ///</description>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetTotalOfProducts", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetTotalOfProducts(CartRequest CartIndent);

        /// <summary>
        /// Store a product to be consulted later by the client.
        /// service method to implement:   "{entityname}/SaveProductAsFavorite/"
        /// used for: store a product to be consulted later by the client.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveProductAsFavorite/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject SaveProductAsFavorite(CartRequest request);

        /// <summary>
        /// Method to get favorite orders of an user
        /// </summary>
        /// <param name="IDClient">client uid to query the favorite orders</param>
        /// <returns>return a json of a list of favorite orders</returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetFavoriteOrders/{IDClient}", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetFavoriteOrders(string IDClient);

        /// <summary>
        /// The route is "GetClientFavoriteProducts", but the method is
        /// GetClientFavoriteProductsByClientID, so clients only ever see the route name. The
        /// {IDClient} path variable binds by name to the string parameter. If the parameter is
        /// renamed without changing the template, or the other way round, WCF rejects the contract
        /// when the service starts.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetClientFavoriteProducts/{IDClient}", ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetClientFavoriteProductsByClientID(string IDClient);

        /// <summary>
        /// Deletion goes through WebInvoke, which defaults to POST, so the item to remove travels
        /// in the CartRequest body rather than in the URL. Calls made with the HTTP DELETE verb do
        /// not match this route.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "DeleteClientFavoriteProduct", ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ResponseObject DeleteClientFavoriteProduct(CartRequest CartInfo);

        /// <summary>
        /// Method to clear all items from the current cart for the specific client
        /// </summary>
        /// <param name="CRequest">pass a Cart object with at least the ClientInfo and the UID Cart set</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "ClearCart", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ClearCart(CartRequest CRequest);

        /// <summary>
        /// Method to save a cart in the user wishlist
        /// </summary>
        /// <param name="CRequest">CRequest['clientId:UID_Client_Product_List,favoriteProductList:ProductListName,cartId:UIDCart]</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveCartAsFavorite", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject SaveCartAsFavorite(CartRequest CRequest);

        /// <summary>
        /// Method to add an address to the cart 
        /// </summary>
        /// <param name="CRequest">cartRequest['{'idLocation':'value', 'receiverName':'value','cartid':'value'}']</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "AddAddressToCart", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject AddAddressToCart(CartRequest CRequest);

        /// <summary>
        /// Loads a user cart saved for later use with the favorite/order wishlist
        /// </summary>
        /// <param name="IdFavoriteOrder">['{' IdFavoriteOrder:'', cartId:'' '}']</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "LoadFavoriteOrder", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject LoadFavoriteOrder(CartRequest IdFavoriteOrder);

        /// <summary>
        ///  Loads a user product to cart saved for later use with the favorite/order wishlist
        /// </summary>
        /// <param name="lvCartInfo">['{' IdClientProductList:'', 'cartId:ID CART OR 'ACTIVE' TO USE CURRENT CART'}']</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "LoadFavoriteProductToCart", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject LoadFavoriteProductToCart(CartRequest lvCartInfo);

        /// <summary>
        /// Method to delete an order from favorites
        /// </summary>
        /// <param name="CartInfo">cartRequest['{'IdClientProductList:'x000000'}'']</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "DeleteFavoriteOrder", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject DeleteCartAsFavorite(CartRequest CartInfo);

        /// <summary>
        /// Get the price for a productset of two products
        /// </summary>
        /// <param name="IdProduct1">'P000000'</param>
        /// <param name="IdProduct2">'P000000'</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate =
            "GetProductsetPrice/{IdProduct1}/{IdProduct2}", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductsetPrice(string IdProduct1, string IdProduct2);

        /// <summary>
        /// Takes no parameters, so the template has no variables and the result does not depend on
        /// the caller's input. It is served over GET.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate =
            "GetProductsetCategoriesConstraints", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductsetCategoriesConstraints();

        /// <summary>
        /// Despite the "Get" prefix, this is a POST route because its input is a CartRequest body.
        /// WebGet operations cannot take a request body, so switching this to WebGet would also
        /// mean moving the input into the URL.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetTemporalProduct", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetTemporalProduct(CartRequest CartInfo);

        #endregion

        #region Checkout methods

        /// <summary>
        /// Allows to set a payment method to the cart
        /// </summary>
        /// <param name="CartPayment"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "AddPaymentMethodToCart", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject AddPaymentMethodToCart(CartRequest CartPayment);

        /// <summary>
        /// Allows to get delivery methods
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetDeliveryMethods", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetDeliveryMethods();

        /// <summary>
        /// Allows to get payment methods
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetPaymentsMethods", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetPaymentsMethods();

        /// <summary>
        /// Allows to process the Checkout method of a cart
        /// </summary>
        /// <param name="CartCheckout"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "CartCheckout", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject CartCheckout(CartRequest CartCheckout);


        /// <summary>
        /// Allows to process the 3DSecure Checkout method of a cart
        /// </summary>
        /// <param name="CartCheckout"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "OrderConfirm", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject CartCheckout3DSecure(CartRequest CartCheckout);


        /// <summary>
        /// Allows to process the Checkout method of a cart APP Modality 3DSECURE
        /// </summary>
        /// <param name="CartCheckout"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "APPCheckout3DSecure", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject APPCheckout3DSecure(APPRequest CartCheckout);

        /// <summary>
        /// Allows to process the Checkout method of an external purchase with the PowerTranz gateway
        /// </summary>
        /// <param name="CartCheckout"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "ExternalPowerTranzCheckout", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ExternalPowerTranzCheckout(APPRequest CartCheckout);

        /// <summary>
        /// Allows to process the Checkout method of a Preorder
        /// </summary>
        /// <param name="CartInfo"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "Preorder", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject Cart3DSecurePurchaseSave(CartRequest CartInfo);

        /// <summary>
        /// PreordenFAC
        /// </summary>
        /// <param name="CartInfo"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "PreorderFAC", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject PreorderFAC(CartRequest CartInfo);

        /// <summary>
        /// Allows to process the Checkout method of a Preorder App 3DSecure
        /// </summary>
        /// <param name="CartInfo"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "APPPreorder3DSecure", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject APPPreorder3DSecure(APPRequest CartInfo);

        /// <summary>
        /// Allows to process the Checkout method of a Preorder with the PowerTranz VbV gateway
        /// </summary>
        /// <param name="CartInfo"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "PreorderPowerTranz", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject PreorderPowerTranz(CartRequest CartInfo);

        /// <summary>
        /// Allows to process the Checkout method of a Preorder with the PowerTranz VbV gateway made from the external service
        /// </summary>
        /// <param name="CartInfo"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "ExternalPowerTranzPreorder", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ExternalPowerTranzPreorder(APPRequest CartInfo);

        /// <summary>
        /// This route differs from "GetClientFavoriteProducts/{IDClient}" only by the missing "s"
        /// and by the variable name. The two must stay distinct templates, and
        /// {IdClientFavoriteProduct} must keep matching the parameter name exactly.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetClientFavoriteProduct/{IdClientFavoriteProduct}",
            RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetClientFavoriteProduct(string IdClientFavoriteProduct);

        /// <summary>
        /// Get the response of the 3dsecure gateway by the ID of a preorder
        /// </summary>
        /// <param name="IDPurchase"></param>
        /// <returns>A string with the html retrieved from the gateway</returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetHTMLResponseByPurchaseID/{IDPurchase}", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetHTMLResponseByPurchaseID(string IDPurchase);

        /// <summary>
        /// Get the response of the 3dsecure gateway by the ID of a APP purchase
        /// </summary>
        /// <param name="IDPurchase"></param>
        /// <returns>A string with the html retrieved from the gateway</returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetAPPHTMLResponseByOrderID/{IDPurchase}", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAPPHTMLResponseByOrderID(string IDPurchase);

        /// <summary>
        /// The template keeps its trailing slash, as do SaveProductAsFavorite/, ValidateCartLight/
        /// and UpdateCartInfoLight/. Clients post to the path exactly as written, so the slash
        /// should be kept or dropped consistently with them.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "InactivateSavedCard/", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject InactivateSavedCard(CartRequest CartInfo);

        /// <summary>
        /// Get the response of the powertranz gateway by the ID of a preorder
        /// </summary>
        /// <param name="IDPurchase"></param>
        /// <returns>A string with the html retrieved from the gateway</returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetPowerTranzHTMLResponseByPurchaseID/{IDPurchase}", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetPowerTranzHTMLResponseByPurchaseID(string IDPurchase);

        /// <summary>
        /// Get the response of the powertranz gateway for an external purchase
        /// </summary>
        /// <param name="IDPurchase"></param>
        /// <returns>A string with the html retrieved from the gateway</returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetExternalPowerTranzHTMLResponseByOrderID/{IDPurchase}", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetExternalPowerTranzHTMLResponseByOrderID(string IDPurchase);

        /// <summary>
        /// Allows to validate a cart without returning the cart object as a Json
        /// </summary>
        /// <param name="CartIndent"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "ValidateCartLight/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ValidateCartLight(CartRequest CartIndent);

        /// <summary>
        /// Allows to process the update method of a cart without returning the cart object as a Json
        /// </summary>
        /// <param name="CartIndent"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "UpdateCartInfoLight/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject UpdateCartInfoLight(CartRequest CartIndent);

        /// <summary>
        /// Allows to make a rollback in the purchase, used only if the app fails
        /// </summary>
        /// <param name="IDPurchase"></param>
        /// <param name="IDClient"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "FailedPurchaseRollback/{IDPurchase}/{IDClient}", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject FailedPurchaseRollback(string IDPurchase, string IDClient);

        /// <summary>
        /// Method to get all purchase information of the user
        /// </summary>
        /// <param name="idClient">IdClient</param>
        /// <param name="page">Page number (optional)</param>
        /// <param name="pageSize">Page size (optional)</param>
        /// <returns>the purchase list of a specified user</returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetPurchaseByIDClientJSON/{idClient}/{page}/{pageSize}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetPurchaseByIDClientJSON(string idClient, string page, string pageSize);
        
        /// <summary>
        /// Method to copy the products of a purchase to the cart of the user
        /// </summary>
        /// <param name="pIdPurchase">IdPurchase</param>
        /// <param name="pIdClient">IdClient</param>
        [OperationContract]
        [WebGet(UriTemplate = "CopyPurchaseToCart/{pIdPurchase}/{pIdClient}",
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject CopyPurchaseToCart(string pIdPurchase, string pIdClient);

        /// <summary>
        /// Path variables in a UriTemplate must bind to string parameters and are matched by name,
        /// not by position. The category comes first in the URL and the cart second; that order is
        /// part of the public path. Any parsing of these values into other types has to happen in
        /// the implementation, as it must for page and pageSize in GetPurchaseByIDClientJSON.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "IdentifyIfCartHasProductsOfSpecificCategory/{IDProductCategory}/{IDCart}",
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject IdentifyIfCartHasProductsOfSpecificCategory(string IDProductCategory, string IDCart);

        /// <summary>
        /// Allows to add Electronic invoice information to the Cart
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "AddOrDeleteElectronicInvoiceInformation",
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject AddOrDeleteElectronicInvoiceInformation(ElectronicInvoiceRequest request);

        /// <summary>
        /// Allows to set whether a senior discount is requested for the cart
        /// </summary>
        /// <param name="cartId">id of the cart being effected</param>
        /// <param name="isRequested">whether the discount is requested</param>
        /// <returns>Json object indicating if the operation was successful</returns>
        [OperationContract]
        [WebGet(UriTemplate = "SetSeniorDiscountRequest/{cartId}/{isRequested}",
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject SetSeniorDiscountRequest(string cartId, string isRequested);

        /// <summary>
        /// Allows to get or delete the external shipping of a cart
        /// </summary>
        /// <param name="cartId">id of the cart being effected</param>
        /// <param name="isRequested">whether the external shipping is requested</param>
        /// <returns>Json object indicating if the operation was successful</returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetOrDeleteExternalShipping/{cartId}/{isRequested}",
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetOrDeleteExternalShipping(string cartId, string isRequested);

        /// <summary>
        /// Method to get the response of FAC purchase
        /// </summary>
        /// <param name="pOrderId">pOrderId</param>
        /// <remarks>The user and password come in the pUser and pPassword headers.</remarks>
        [OperationContract]
        [WebGet(UriTemplate = "GetAPPFACResponse/{pOrderId}",
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        CredomaticResponseAPP GetAPPFACResponse(string pOrderId);

        /// <summary>
        /// Saves a purchase made from an external service
        /// </summary>
        /// <param name="request"></param>
        /// <returns>ExternalPurchaseResponse with the result of the operation</returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveExternalPurchase",
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ExternalPurchaseResponse SaveExternalPurchase(ExternalPurchaseRequest request);
        #endregion Checkout methods
    }

}
