/*
 * Declares the WCF service contract for a cart and inventory service. Each member marked
 * OperationContract becomes a callable operation, and those also marked WebGet or WebInvoke are
 * reachable over HTTP at their UriTemplate with JSON requests and replies. Most operations return
 * the shared ResponseObject type, so callers handle one reply shape across checkout, client
 * saving, inventory, product search, recommendation, cart summary, coupon and survey routes. The
 * interface holds no state and imposes no call order of its own; an implementing class supplies
 * the behavior, and the route strings, which need not match method names, are what clients call.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Data;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Only members carrying OperationContract become operations of this contract; WebGet and
    /// WebInvoke add an HTTP route on top, and the UriTemplate, not the method name, is the path a
    /// REST client uses.
    /// </summary>
    [ServiceContract]
    public interface IPrilevoCart
    {

        #region Exchange

        #region Prilevo

        /// <summary>
        /// These five parameterless operations have no WebGet or WebInvoke, so no HTTP route or
        /// JSON format is declared for them here; because they return the inventory, survey,
        /// product and exchange types, those types also appear in the service's published metadata.
        /// </summary>
        [OperationContract]
        Lanlanix.BLPrilevo.Inventory.SearchInventory getSearchInventory();

        [OperationContract]
        Lanlanix.BLPrilevo.Inventory.InventoryResponse getInventoryResponse();
        [OperationContract]
        Lanlanix.BLCart.Cart.SatisfactionSurvey getSatisfactionSurvey();
        [OperationContract]
        Lanlanix.BLPrilevo.Product.Product getPrilevoProduct();
        [OperationContract]
        Lanlanix.BLPrilevo.Exchange.Exchange getPrilevoExchange();


        /// <summary>
        /// WebInvoke without a Method defaults to POST, and with the default bare body style the
        /// JSON request body is the CartRequest itself, not an object wrapping it under the
        /// parameter name.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "CartCheckout/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject CartCheckout(CartRequest CartInfo);


        /// <summary>
        /// The route is OrderConfirm/ while the method is CartCheckout3DSecure; a client posting to
        /// OrderConfirm/ lands here, and the parameter name CartCheckout plays no part in binding
        /// the bare body.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "OrderConfirm/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject CartCheckout3DSecure(CartRequest CartCheckout);

        /// <summary>
        /// OrderConfirmFAC/, MilesPaymentCheckout/ and OrderConfirmPowerTranz/ take the same
        /// CartRequest body as the two routes above, so one request shape serves all five checkout
        /// entry points and the route called selects the implementing method.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "OrderConfirmFAC/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject OrderConfirmFAC(CartRequest CartCheckout);

        [OperationContract]
        [WebInvoke(UriTemplate = "MilesPaymentCheckout/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject MilesPaymentCheckout(CartRequest CartCheckout);

        [OperationContract]
        [WebInvoke(UriTemplate = "OrderConfirmPowerTranz/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject OrderConfirmPowerTranz(CartRequest CartCheckout);



        /// <summary>
        /// ResponseObject is used here as the request body as well as the reply, so the same type
        /// travels in both directions.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveClient/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject SaveClient(Lanlanix.Shared.Request.ResponseObject response);

        //SaveEncryptedClient
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveEncryptedClient/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject SaveEncryptedClient(Lanlanix.Shared.Request.ResponseObject response);

        /// <summary>
        /// Shares its input and output types with SaveClient and SaveEncryptedClient; only the
        /// route and method differ in this declaration.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveEncryptedClientCoupon/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject SaveEncryptedClientCoupon(Lanlanix.Shared.Request.ResponseObject response);



        //Decrypt
        [OperationContract]
        
        [WebGet(UriTemplate = "Decrypt", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string Decrypt();
        //Encrypt
        [OperationContract]
        [WebGet(UriTemplate = "Encrypt", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string Encrypt();




        /// <summary>
        /// GetExchanges takes a plain string but has no web attribute, so no route or JSON mapping
        /// is declared for it; GetExchangesII below is the routed variant and takes a DataTable
        /// body instead.
        /// </summary>
        [OperationContract]
        Lanlanix.Shared.Request.ResponseObject GetExchanges(string Request);

        [OperationContract]
        [WebInvoke(UriTemplate = "GetExchangesII", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetExchangesII(DataTable Request);


        /// <summary>
        /// A GET with no template variables, so the call carries no input at all.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "TestExchange", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject TestExchange();

        /// <summary>
        /// The {sku} segment binds by name to the sku parameter, so GET
        /// .../GetRedemptionRules/ABC12 calls this with sku equal to "ABC12". Path variables in a
        /// UriTemplate can bind only to string parameters, which is why every path-bound ID in this
        /// contract is typed string.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetRedemptionRules/{sku}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetRedemptionRules(string sku);


        /// <summary>
        /// GetProductsInventory, GetProductInventoryJSON and GetProductsInventoryWithoutInventory
        /// all take a SearchInventory body under the parameter name response; only the route tells
        /// them apart.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetProductsInventory/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetProductsInventory(Lanlanix.BLPrilevo.Inventory.SearchInventory response);


        [OperationContract]
        [WebInvoke(UriTemplate = "GetProductInventoryJSON/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetProductInventoryJSON(Lanlanix.BLPrilevo.Inventory.SearchInventory response);

        /// <summary>
        /// Reuses CartRequest, the same body type as the checkout routes.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "AddAddressToCart/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject AddAddressToCart(CartRequest CartAddress);


        [OperationContract]
        [WebInvoke(UriTemplate = "GetProductsInventoryWithoutInventory/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetProductsInventoryWithoutInventory(Lanlanix.BLPrilevo.Inventory.SearchInventory response);

        /// <summary>
        /// The request type here is DeletedProductCartWithoutInventory, the one POST in this
        /// inventory group that does not take SearchInventory.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "AddDeletedProductCartWithoutInventory/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject AddDeletedProductCartWithoutInventory(Lanlanix.BLPrilevo.Inventory.DeletedProductCartWithoutInventory request);

        /// <summary>
        /// Single-segment GET keyed by sku; the two-segment route below is the one to call when a
        /// shop code is also supplied.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetProductInventory/{sku}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetProductInventory(string sku);
        

        /// <summary>
        /// Both path variables bind by name: GET .../GetProductInventoryBySkuAndShop/ABC12/S01
        /// yields sku "ABC12" and shopCode "S01".
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetProductInventoryBySkuAndShop/{sku}/{shopCode}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetProductInventoryBySkuAndShop(string sku, string shopCode);

        /// <summary>
        /// Both IDs come from the path as strings, e.g. CancelPurchase/77/15 gives IDPurchase "77"
        /// and IDClient "15"; any numeric parsing is left to the implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "CancelPurchase/{IDPurchase}/{IDClient}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject CancelPurchase(string IDPurchase,string IDClient);

        
        /// <summary>
        /// Takes the same SatisfactionSurvey type that getSatisfactionSurvey returns.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveSatisfactionSurvey/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject SaveSatisfactionSurvey(Lanlanix.BLCart.Cart.SatisfactionSurvey request);

        
        [OperationContract]
        [WebInvoke(UriTemplate = "SavePurchaseRating/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject SavePurchaseRating(Lanlanix.BLCart.Cart.SurveyPurchaseRating request);

        /// <summary>
        /// All four segments are required strings.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetAllReducedProductsByFilter/{IDProductCategory}/{IdShop}/{IdDeliveryMethod}/{FilterTop}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetAllReducedProductsByFilter(string IDProductCategory, string IdShop, string IdDeliveryMethod, string FilterTop);

        /// <summary>
        /// Takes a SearchProductRequest as a bare JSON body; unlike the GET above, the criteria
        /// travel in the body, so none of them need to be path segments.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetAllActiveReducedProductByCategoryAndBrand", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetAllActiveReducedProductByCategoryAndBrand(SearchProductRequest request);

        /// <summary>
        /// It shares SearchProductRequest with the method above.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetProductsByPhoneticSearchAPIS", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetProductsByPhoneticSearchAPIS(SearchProductRequest request);

        //GetRecommendedProductsBySku
        [OperationContract]
        [WebInvoke(UriTemplate = "GetRecommendedProductsBySku", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetRecommendedProductsBySku(RecommendedProductRequest request);

        /// <summary>
        /// GetRecommendedProductsBySku, this method and InsertRecommendedProductLog all share
        /// RecommendedProductRequest as their body; the route alone decides which implementing
        /// method receives it.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetRecommendedProductsByIDCart", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetRecommendedProductsByIDCart(RecommendedProductRequest request);

        [OperationContract]
        [WebInvoke(UriTemplate = "InsertRecommendedProductLog", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject InsertRecommendedProductLog(RecommendedProductRequest request);


        /// <summary>
        /// The three summary routes take a CartRequest under the parameter name CartIndent, so a
        /// client sends the same body shape to GetCartSummary, GetProductsSummary or
        /// GetLightCartSummary.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetCartSummary", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetCartSummary(CartRequest CartIndent);


        [OperationContract]
        [WebInvoke(UriTemplate = "GetProductsSummary", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetProductsSummary(CartRequest CartIndent);
        
        
        [OperationContract]
        [WebInvoke(UriTemplate = "GetLightCartSummary", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject GetLightCartSummary(CartRequest CartIndent);
        
        /// <summary>
        /// Six path variables, all strings: GET
        /// .../ValidateAddGiftCertificateCuponToCart/10/ABC/S1/5/2/3 binds IDCart "10", cupon
        /// "ABC", SKU "S1", IDProduct "5", IDAttribute "2" and Quantity "3", so Quantity reaches
        /// the method as text.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/ValidateAddGiftCertificateCuponToCart/{IDCart}/{cupon}/{SKU}/{IDProduct}/{IDAttribute}/{Quantity}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject ValidateAddGiftCertificateCuponToCart(string IDCart, string cupon, string SKU, string IDProduct, string IDAttribute, string Quantity);

        /// <summary>
        /// POST counterpart of the GET above: the inputs travel in a CouponRequest body instead of
        /// path segments.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "ValidateAddGiftCertificateCuponToCartPOST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject ValidateAddGiftCertificateCuponToCartPOST(CouponRequest request);

        /// <summary>
        /// Only the cart ID is supplied, as a string path segment.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/ApplyCouponsFromDokka/{IDCart}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject ApplyCouponsFromDokka(string IDCart);

        /// <summary>
        /// isRequested is a string like every path variable, so a value such as "true" reaches the
        /// method as text rather than a bool.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "SetSeniorDiscountRequest/{cartId}/{isRequested}",ResponseFormat =WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject SetSeniorDiscountRequest(string cartId, string isRequested);

        /// <summary>
        /// Without OperationContract this member is not an operation of the service, so no endpoint
        /// exposes it; it is callable only directly on an implementing object.
        /// </summary>
        Lanlanix.Shared.Request.ResponseObject GetPurchaseByIDPurchase(string IDPurchase);

        //SaveExternalPurchase
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveExternalPurchase", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        Lanlanix.BLCart.ExternalPurchase.ExternalPurchaseResponse SaveExternalPurchase(Lanlanix.BLCart.ExternalPurchase.ExternalPurchaseRequest request);
        
        //SaveNPS
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveNPS/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject SaveNPS(Lanlanix.BLPrilevo.NPS.NPS request);

        /// <summary>
        /// SaveNPS above and this method each take their own request type from Lanlanix.BLPrilevo
        /// and return the shared ResponseObject.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveSatisfactionPurchaseSurvey/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Lanlanix.Shared.Request.ResponseObject SaveSatisfactionPurchaseSurvey(Lanlanix.BLPrilevo.SatisfactionPurchaseSurvey.SatisfactionPurchaseSurvey request);

        
        /// <summary>
        /// Returns a bare bool, so the JSON reply is just true or false with no ResponseObject
        /// around it.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "SendToPrilevo", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        bool SendToPrilevo();


        /// <summary>
        /// Same bool reply as SendToPrilevo, but with a purchase ID taken from the path, e.g.
        /// SendToPrilevoWCF/77 gives pidPurchase "77".
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "SendToPrilevoWCF/{pidPurchase}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        bool SendToPrilevoWCF(string pidPurchase);
        #endregion
        #endregion


    }
}
