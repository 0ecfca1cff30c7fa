/*
 * Declares the WCF service contract for the cart, checkout, inventory, coupon, product search and
 * survey operations; each [OperationContract] method is one service operation. Most operations
 * also get a REST route: WebInvoke marks a POST whose JSON body is deserialized straight into the
 * single parameter, because the body style is left at its default, Bare, while WebGet marks a GET
 * whose values come from URI path segments bound by name to string parameters. Every routed
 * operation except SendToPrilevo returns ResponseObject, so callers read results from one envelope
 * type. The contract holds no state and needs no call order of its own.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Data;

using Lanlanix.DALCart;
using Lanlanix.BLBomba.Inventory;
using Lanlanix.BLCart.Cart;
using Lanlanix.BLCart.CartItem;
using Lanlanix.BLBomba.Pricing;
using Lanlanix.Shared.Request;
using Lanlanix.Shared.Tools;
using Lanlanix.BLCart.Coupon;
using Lanlanix.BLBomba.Product;
using Lanlanix.BLBomba.Satisfaction;
using Lanlanix.BLBomba.Exchange;
using Lanlanix.BLCart;
using Lanlanix.BLPrilevo.NPS;
using Lanlanix.BLBomba;


namespace WcfLanlanixCart
{
    /// <summary>
    /// Routes are relative to the endpoint base address, so a client calls an operation by its
    /// UriTemplate, which can differ from the method name, as with CartCheckout3DSecure at
    /// OrderConfirm/.
    /// </summary>
    [ServiceContract]
    public interface IBombaCart
    {
        /// <summary>
        /// These parameterless operations have no Web attribute, so they answer POST at their names,
        /// in XML. They return the request and result types used by the
        /// other operations.
        /// </summary>
        [OperationContract]
        SearchInventory getSearchInventory();

        [OperationContract]
        InventoryResponse getInventoryResponse();
        [OperationContract]
        Lanlanix.BLCart.Cart.SatisfactionSurvey getSatisfactionSurvey();
        [OperationContract]
        Lanlanix.BLBomba.Product.Product getPrilevoProduct();
        [OperationContract]
        Exchange getPrilevoExchange();

        /// <summary>
        /// CartRequest is the whole JSON body: with the default Bare style, a body wrapped in an
        /// outer object named after the parameter would not bind to CartInfo.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
              UriTemplate = "CartCheckout/",
              RequestFormat = WebMessageFormat.Json,
              ResponseFormat = WebMessageFormat.Json
              )]
        ResponseObject CartCheckout(CartRequest CartInfo);

        /// <summary>
        /// Funcion para crear la orden y el pago de la misma, pasando por 3dSecure
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
             UriTemplate = "OrderConfirm/",
             RequestFormat = WebMessageFormat.Json,
             ResponseFormat = WebMessageFormat.Json
             )]
        ResponseObject CartCheckout3DSecure(CartRequest CartCheckout);
        /// <summary>
        /// Takes the same CartRequest body and returns the same ResponseObject as
        /// CartCheckout3DSecure, so only the route decides which method runs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
             UriTemplate = "OrderConfirmFAC/",
             RequestFormat = WebMessageFormat.Json,
             ResponseFormat = WebMessageFormat.Json
             )]
        ResponseObject OrderConfirmFAC(CartRequest CartCheckout);

        /// <summary>
        /// A third confirm route on the same CartRequest type, so the body alone doesn't tell
        /// OrderConfirm/, OrderConfirmFAC/ and OrderConfirmPowerTranz/ apart and clients must call
        /// the matching route.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
             UriTemplate = "OrderConfirmPowerTranz/",
             RequestFormat = WebMessageFormat.Json,
             ResponseFormat = WebMessageFormat.Json)]
        ResponseObject OrderConfirmPowerTranz(CartRequest CartCheckout);

        /// <summary>
        /// The request type here is ResponseObject itself, so one envelope type is both sent and
        /// returned.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
        UriTemplate = "SaveClient/",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json
        )]
        ResponseObject SaveClient(ResponseObject response);

        /// <summary>
        /// Same ResponseObject input and output as SaveClient; only the route and the method behind
        /// it differ.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
       UriTemplate = "SaveEncryptedClient/",
       RequestFormat = WebMessageFormat.Json,
       ResponseFormat = WebMessageFormat.Json
       )]
        ResponseObject SaveEncryptedClient(ResponseObject response);

        /// <summary>
        /// Again ResponseObject both ways, the third route of the SaveClient family.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
       UriTemplate = "SaveEncryptedClientCoupon/",
       RequestFormat = WebMessageFormat.Json,
       ResponseFormat = WebMessageFormat.Json
       )]
        ResponseObject SaveEncryptedClientCoupon(ResponseObject response);
        /// <summary>
        /// This overload takes the request as a plain string and has no Web attribute, so it answers
        /// POST at its name, in XML; the JSON route is GetExchangesII.
        /// </summary>
        [OperationContract]
        ResponseObject GetExchanges(string Request);
        /// <summary>
        /// The DataTable parameter is the entire JSON body, bound in the same bare way as the other
        /// POST operations.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
        UriTemplate = "GetExchangesII",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json
        )]
        ResponseObject GetExchangesII(DataTable Request);

        /// <summary>
        /// A GET with no path variables and no parameters, so the route is matched as fixed text.
        /// </summary>
        [OperationContract]
        [WebGet(
      UriTemplate = "TestExchange",
      RequestFormat = WebMessageFormat.Json,
      ResponseFormat = WebMessageFormat.Json)]
        ResponseObject TestExchange();
        /// <summary>
        /// The {sku} segment binds to the sku parameter by name; path variables in a UriTemplate
        /// must be strings, so the SKU reaches the method as text.
        /// </summary>
        [OperationContract]
        [WebGet(
     UriTemplate = "GetRedemptionRules/{sku}",
     RequestFormat = WebMessageFormat.Json,
     ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetRedemptionRules(string sku);

        /// <summary>
        /// This route and GetProductInventoryJSON/, GetProductsInventoryOLD/,
        /// GetProductInventoryII/ and GetProductsInventoryWithoutInventory/ all take a
        /// SearchInventory body, so the route, not the payload, picks the method.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
              UriTemplate = "GetProductsInventory/",
              RequestFormat = WebMessageFormat.Json,
              ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductsInventory(SearchInventory response);
        /// <summary>
        /// JSON in this name belongs only to the URI; every WebInvoke and WebGet route in this
        /// contract already uses JSON for request and response.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
             UriTemplate = "GetProductInventoryJSON/",
             RequestFormat = WebMessageFormat.Json,
             ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductInventoryJSON(SearchInventory response);
        [OperationContract]
        [WebInvoke(Method = "POST",
              UriTemplate = "GetProductsInventoryOLD/",
              RequestFormat = WebMessageFormat.Json,
              ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductsInventoryOLD(SearchInventory response);
        [OperationContract]
        [WebInvoke(Method = "POST",
              UriTemplate = "GetProductInventoryII/",
              RequestFormat = WebMessageFormat.Json,
              ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductInventoryII(SearchInventory response);

        /// <summary>
        /// Reuses the CartRequest body type of the checkout routes.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "AddAddressToCart/",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json
            )]
        ResponseObject AddAddressToCart(CartRequest CartAddress);

        /// <summary>
        /// Shares the SearchInventory body with the inventory routes above.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
      UriTemplate = "GetProductsInventoryWithoutInventory/",
      RequestFormat = WebMessageFormat.Json,
      ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductsInventoryWithoutInventory(SearchInventory response);

        /// <summary>
        /// Has its own DeletedProductCartWithoutInventory body type, bound bare like the others.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
      UriTemplate = "AddDeletedProductCartWithoutInventory/",
      RequestFormat = WebMessageFormat.Json,
      ResponseFormat = WebMessageFormat.Json)]
        ResponseObject AddDeletedProductCartWithoutInventory(DeletedProductCartWithoutInventory request);

        /// <summary>
        /// One path variable: a URI carrying only a SKU after GetProductInventory/ matches here.
        /// </summary>
        [OperationContract]
        [WebGet(
      UriTemplate = "GetProductInventory/{sku}",
      RequestFormat = WebMessageFormat.Json,
      ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductInventory(string sku);
        /// <summary>
        /// Both segments are required to match; a URI with only a SKU fails this template, and
        /// shopCode, like sku, arrives as a string.
        /// </summary>
        [OperationContract]
        [WebGet(
      UriTemplate = "GetProductInventoryBySkuAndShop/{sku}/{shopCode}",
      RequestFormat = WebMessageFormat.Json,
      ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductInventoryBySkuAndShop(string sku, string shopCode);
        /// <summary>
        /// Both IDs travel in the path and arrive as strings, so any parsing into numbers falls to
        /// the implementing method.
        /// </summary>
        [OperationContract]
        [WebGet(
      UriTemplate = "CancelPurchase/{IDPurchase}/{IDClient}",
      RequestFormat = WebMessageFormat.Json,
      ResponseFormat = WebMessageFormat.Json)]
        ResponseObject CancelPurchase(string IDPurchase, string IDClient);


        /// <summary>
        /// Uses the same fully qualified SatisfactionSurvey type as getSatisfactionSurvey, so both
        /// operations deal in one type.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
      UriTemplate = "SaveSatisfactionSurvey/",
      RequestFormat = WebMessageFormat.Json,
      ResponseFormat = WebMessageFormat.Json)]
        ResponseObject SaveSatisfactionSurvey(Lanlanix.BLCart.Cart.SatisfactionSurvey request);
        /// <summary>
        /// SurveyPurchaseRating is bound as the bare JSON body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
      UriTemplate = "SavePurchaseRating/",
      RequestFormat = WebMessageFormat.Json,
      ResponseFormat = WebMessageFormat.Json)]
        ResponseObject SavePurchaseRating(SurveyPurchaseRating request);

        /// <summary>
        /// The four path segments all arrive as strings.
        /// </summary>
        [OperationContract]
        [WebGet(
      UriTemplate = "GetAllReducedProductsByFilter/{IDProductCategory}/{IdShop}/{IdDeliveryMethod}/{FilterTop}",
      RequestFormat = WebMessageFormat.Json,
      ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllReducedProductsByFilter(string IDProductCategory, string IdShop, string IdDeliveryMethod, string FilterTop);

        /// <summary>
        /// This category-and-brand search and GetProductsByPhoneticSearchAPIS below share the
        /// SearchProductRequest body type.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
        UriTemplate = "GetAllActiveReducedProductByCategoryAndBrand",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllActiveReducedProductByCategoryAndBrand(SearchProductRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST",
        UriTemplate = "GetProductsByPhoneticSearchAPIS",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductsByPhoneticSearchAPIS(SearchProductRequest request);

        /// <summary>
        /// This route, GetRecommendedProductsByIDCart and InsertRecommendedProductLog share
        /// RecommendedProductRequest, so the route picks the method.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
         UriTemplate = "GetRecommendedProductsBySku",
         RequestFormat = WebMessageFormat.Json,
         ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetRecommendedProductsBySku(RecommendedProductRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST",
         UriTemplate = "GetRecommendedProductsByIDCart",
         RequestFormat = WebMessageFormat.Json,
         ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetRecommendedProductsByIDCart(RecommendedProductRequest request);

        /// <summary>
        /// Logging takes the same RecommendedProductRequest body as the two recommendation lookups
        /// above.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
        UriTemplate = "InsertRecommendedProductLog",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json)]
        ResponseObject InsertRecommendedProductLog(RecommendedProductRequest request);

        /// <summary>
        /// GetCartSummary, GetProductsSummary and GetLightCartSummary all take a CartRequest body,
        /// so the route decides which summary is built.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
              UriTemplate = "GetCartSummary",
              RequestFormat = WebMessageFormat.Json,
              ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetCartSummary(CartRequest CartIndent);

        [OperationContract]
        [WebInvoke(Method = "POST",
              UriTemplate = "GetProductsSummary",
              RequestFormat = WebMessageFormat.Json,
              ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductsSummary(CartRequest CartIndent);

        [OperationContract]
        [WebInvoke(Method = "POST",
        UriTemplate = "GetLightCartSummary",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetLightCartSummary(CartRequest CartIndent);

        /// <summary>
        /// All six segments must be present for the template to match, and each arrives as a
        /// string, Quantity, IDProduct and IDAttribute included.
        /// </summary>
        [OperationContract]
        [WebGet(
        UriTemplate = "/ValidateAddGiftCertificateCuponToCart/{IDCart}/{cupon}/{SKU}/{IDProduct}/{IDAttribute}/{Quantity}",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ValidateAddGiftCertificateCuponToCart(string IDCart, string cupon, string SKU, string IDProduct, string IDAttribute, string Quantity);

        /// <summary>
        /// POST form of the coupon route above: the coupon data comes in a CouponRequest body
        /// instead of path segments.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
           UriTemplate = "ValidateAddGiftCertificateCuponToCartPOST",
           RequestFormat = WebMessageFormat.Json,
           ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ValidateAddGiftCertificateCuponToCartPOST(CouponRequest request);

        /// <summary>
        /// Only the cart ID travels, as a single string path segment.
        /// </summary>
        [OperationContract]
        [WebGet(
        UriTemplate = "/ApplyCouponsFromDokka/{IDCart}",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ApplyCouponsFromDokka(string IDCart);

        /// <summary>
        /// isRequested is a path segment, so it reaches the method as text rather than a bool.
        /// </summary>
        [OperationContract]
        [WebGet(
          UriTemplate = "SetSeniorDiscountRequest/{cartId}/{isRequested}",
          ResponseFormat = WebMessageFormat.Json,
          RequestFormat = WebMessageFormat.Json
          )]
        ResponseObject SetSeniorDiscountRequest(string cartId, string isRequested);

        /// <summary>
        /// IDPurchase arrives as a string bound from the path segment of the same name.
        /// </summary>
        [OperationContract]
        [WebGet(
        UriTemplate = "GetPurchaseByIDPurchase/{IDPurchase}",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetPurchaseByIDPurchase(string IDPurchase);
        /// <summary>
        /// NPS is the type imported from Lanlanix.BLPrilevo.NPS and is bound as the bare JSON body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
      UriTemplate = "SaveNPS/",
      RequestFormat = WebMessageFormat.Json,
      ResponseFormat = WebMessageFormat.Json)]
        ResponseObject SaveNPS(NPS request);
        /// <summary>
        /// Lanlanix.BLBomba.SatisfactionPurchaseSurvey is not among the using directives, so the
        /// type needs its full name here.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
      UriTemplate = "SaveSatisfactionPurchaseSurvey/",
      RequestFormat = WebMessageFormat.Json,
      ResponseFormat = WebMessageFormat.Json)]
        ResponseObject SaveSatisfactionPurchaseSurvey(Lanlanix.BLBomba.SatisfactionPurchaseSurvey.SatisfactionPurchaseSurvey request);
        /// <summary>
        /// The only routed operation returning bool rather than ResponseObject, so its JSON
        /// response is a bare true or false with no envelope.
        /// </summary>
        [OperationContract]
        [WebGet(
      UriTemplate = "SendToPrilevo",
      RequestFormat = WebMessageFormat.Json,
      ResponseFormat = WebMessageFormat.Json)]
        bool SendToPrilevo();
    }
}
