/*
 * Declares the user-facing WCF contract of the cart service, where each operation is reached over
 * HTTP through a URI template and answers in JSON. The first group returns entity types directly
 * so their shapes are visible to callers. TestAes returns a plain string, and every other
 * operation returns a ResponseObject envelope. WebGet operations read their inputs from URL path
 * segments, while WebInvoke operations read a single JSON object from the request body. Route
 * strings and parameter names form the public interface, so clients break if either changes.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Web;

using Lanlanix.BLCart;
using Lanlanix.BLCart.Client;
using Lanlanix.BLCart.Setting;
using Lanlanix.BLCart.Shop;
using Lanlanix.BLCart.Promotion.Coupon;

using Lanlanix.Shared.Request;
using Lanlanix.BLBomba;
using BLEcommerce.Client.Locations;

namespace WcfLanlanixCart
{
    /// <summary>
    /// The contract name and namespace come from the attribute defaults, so renaming this interface
    /// changes the contract that SOAP clients and generated proxies see.
    /// </summary>
    [ServiceContract]
    public interface IUser
    {
        #region Entidades
        /// <summary>
        /// This operation carries a Description but no WebGet or WebInvoke attribute, so no URI
        /// template or JSON format is declared for it, unlike the operations in the next region.
        /// </summary>
        [OperationContract]

        [Description("Método para obtener la estructura de un objeto Client.")]
        ClientBase getDummyClient();

        /// <summary>
        /// Like the other entity operations, it takes no input and returns its entity type rather
        /// than a ResponseObject.
        /// </summary>
        [OperationContract]
        ClientFullEntity getDummyClientFullEntity();

        [OperationContract]
        RequestAddress getDummyAddressRequest();

        [OperationContract]
        Province getDummyFullLocationInfo();

        [OperationContract]
        ClientInteraction getDummyClientInteraction();

        [OperationContract]
        ClientInteractionSubject getDummyClientInteractionSubject();

        /// <summary>
        /// Because this result type appears as a return value, it becomes part of the contract
        /// metadata and so shows up in generated proxies.
        /// </summary>
        [OperationContract]
        NearestShopAndDeliveryAreaResult getDummyNearestShopAndDeliveryAreaResult();

        /// <summary>
        /// The coupon result is exposed here on its own, while AddOrDeleteCuponToCart further down
        /// returns it inside a ResponseObject, if it returns it at all.
        /// </summary>
        [OperationContract]
        AddOrDeleteCouponResult getDummyAddOrDeleteCouponResult();
        #endregion

        #region Métodos para obtener información del cliente por medio de la sesión

        /// <summary>
        /// WebInvoke without a Method defaults to POST. With the default bare body style, the
        /// request body must be the UserInfo object itself, not wrapped in a property named User.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "VaidateUserAccount",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ResponseObject VaidateUserAccount(UserInfo User);

        /// <summary>
        /// This operation takes the same UserInfo body as VaidateUserAccount but sits on its own
        /// template, so the two routes can diverge without affecting each other.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "VaidateUserAccountAPP",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        ResponseObject VaidateUserAccountAPP(UserInfo User);

        /// <summary>
        /// The {Argument} path variable is bound to the Argument parameter by name. A value holding
        /// a slash or other reserved characters must be URL-encoded, or the template will not
        /// match.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "RecoverPassword/{Argument}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject RecoverPassword(string Argument);

        [OperationContract]
        [WebGet(UriTemplate = "RecoverPasswordAPP/{Argument}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject RecoverPasswordAPP(string Argument);

        /// <summary>
        /// The input body is itself a ResponseObject, so the client payload travels inside the same
        /// envelope type the service sends back.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveClient/",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject SaveClient(ResponseObject response);

        /// <summary>
        /// This operation mirrors SaveClient, taking the same ResponseObject body but on a separate
        /// route.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveClientLanding/",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject SaveClientLanding(ResponseObject response);

        /// <summary>
        /// This operation, GetClientAddressLocationProfile and both nearest-shop operations all
        /// post a RequestAddress. A change to that type therefore affects all four routes.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetClientAddressProfile",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetClientAddressProfile(RequestAddress Request);

        [OperationContract]
        [WebInvoke(UriTemplate = "GetClientAddressLocationProfile",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetClientAddressLocationProfile(RequestAddress Request);

        [OperationContract]
        [WebInvoke(UriTemplate = "GetNearestShopAndDeliveryArea",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetNearestShopAndDeliveryArea(RequestAddress Request);

        [OperationContract]
        [WebInvoke(UriTemplate = "GetNearestShopAndDeliveryAreaAPIS",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetNearestShopAndDeliveryAreaAPIS(RequestAddress Request);

        /// <summary>
        /// The template variable names must match the parameter names, spelling included, or the
        /// service fails when it opens. All three IDs arrive as strings, because path variables in
        /// a WCF URI template bind only to string parameters.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetNearestShopAndDeliveryAreaByProvinveCantonDistrict/{IDProivince}/{IDCanton}/{IDDistrict}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetNearestShopAndDeliveryAreaByProvinveCantonDistrict(string IDProivince, string IDCanton, string IDDistrict);

        /// <summary>
        /// Despite its name, the response parameter here is a PersonalInfoRequest that is read from
        /// the bare JSON body.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetClientPersonalInfo",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetClientPersonalInfo(PersonalInfoRequest response);

        [OperationContract]
        [WebGet(UriTemplate = "UpdateInformedConsent/{IdClient}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject UpdateInformedConsent(string IdClient);

        /// <summary>
        /// This operation posts a ClientRegistrationRequest as the whole request body.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "UpdateRegistrationType",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject UpdateRegistrationType(ClientRegistrationRequest request);

        /// <summary>
        /// The template has no variables and the operation takes no parameters, so the call carries
        /// no input at all.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetFullLocationInfo",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetFullLocationInfo();

        [OperationContract]
        [WebGet(UriTemplate = "ValidateActiveUser/{pIDClient}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ValidateActiveUser(String pIDClient);

        /// <summary>
        /// This operation and the next take one free-form argument segment, and the contract leaves
        /// its interpretation to the implementation. Reserved characters in that argument still
        /// need URL-encoding.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "ValidateUserEmailOrIdentification/{argument}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ValidateUserEmailOrIdentification(String argument);

        [OperationContract]
        [WebGet(UriTemplate = "ValidatePasswordChangeByEmailOrIdentification/{argument}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ValidatePasswordChangeByEmailOrIdentification(String argument);

        /// <summary>
        /// An email address travels in a path segment, so characters that are reserved in URLs must
        /// be encoded by the caller.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetClientByEmailFullData/{pEmail}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetClientByEmailFullData(String pEmail);

        [OperationContract]
        [WebGet(UriTemplate = "GetClientByIdentificationFullData/{pIdentification}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetClientByIdentificationFullData(String pIdentification);

        [OperationContract]
        [WebGet(UriTemplate = "GetClientLandingByArgument/{argument}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetClientLandingByArgument(String argument);

        [OperationContract]
        [WebGet(UriTemplate = "GetAccountValidationStatus/{Argument}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAccountValidationStatus(string Argument);

        /// <summary>
        /// Like GetAccountValidationStatus and SendValidationAccountEmail, this operation takes one
        /// Argument path segment, and the three share the same template shape.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "ValidateAccount/{Argument}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ValidateAccount(string Argument);

        [OperationContract]
        [WebGet(UriTemplate = "SendValidationAccountEmail/{Argument}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject SendValidationAccountEmail(string Argument);

        [OperationContract]
        [WebGet(UriTemplate = "VerifyInformedConsent/{argument}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject VerifyInformedConsent(string argument);

        /// <summary>
        /// This operation posts a DatalakeLoginEcommerce object as the bare body and answers with
        /// the usual ResponseObject.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "InsertDatalakeLoginEcommerce",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject InsertDatalakeLoginEcommerce(DatalakeLoginEcommerce request);

        /// <summary>
        /// The address to delete arrives wrapped in a ResponseObject body, following the same
        /// envelope pattern as SaveClient.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "DeleteAddress/",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject DeleteAddress(ResponseObject response);

        /// <summary>
        /// ValidateAndGenerateLoginCode, ValidateSMSAvailable, GetSinglePhoneByEmail and
        /// LoginCodeVerificationPOST all post a LoginInfo body, so a change to its fields touches
        /// four routes.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "ValidateAndGenerateLoginCode/",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ValidateAndGenerateLoginCode(LoginInfo request);

        /// <summary>
        /// This GET variant carries its whole input in one path segment, whereas
        /// LoginCodeVerificationPOST sends a LoginInfo body instead.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "LoginCodeVerification/{argument}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject LoginCodeVerification(string argument);

        [OperationContract]
        [WebInvoke(UriTemplate = "ValidateSMSAvailable/",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ValidateSMSAvailable(LoginInfo request);

        [OperationContract]
        [WebInvoke(UriTemplate = "GetSinglePhoneByEmail/",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetSinglePhoneByEmail(LoginInfo request);

        [OperationContract]
        [WebInvoke(UriTemplate = "LoginCodeVerificationPOST/",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject LoginCodeVerificationPOST(LoginInfo request);

        /// <summary>
        /// The leading slash in the template is resolved against the service base address, just
        /// like templates written without one.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/ClientInteractionRequest",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        [Description("Description for GET /template1")]
        ResponseObject ClientInteractionRequest(ResponseObject request);

        /// <summary>
        /// This operation and the next take no input and return lookup lists wrapped in a
        /// ResponseObject.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllClientTypes",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllClientTypes();

        [OperationContract]
        [WebGet(UriTemplate = "/GetAllVisibleClientInteractionSubject",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllVisibleClientInteractionSubject();

        /// <summary>
        /// The action segment is passed through as a plain string. The values it accepts are
        /// decided by the implementation, not by this contract.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/AddOrDeleteCuponToCart/{IDCart}/{cupon}/{action}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject AddOrDeleteCuponToCart(string IDCart, string cupon, string action);

        /// <summary>
        /// Only the cart ID is supplied, so any coupon data used here must already be tied to that
        /// cart.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/ApplyDiscount/{IDCart}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ApplyDiscount(string IDCart);

        /// <summary>
        /// This route extends the coupon route with a fourth segment for IDProduct. Because the two
        /// templates differ in segment count, both can be registered without clashing.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/AddOrDeleteCuponToCartWithCertificate/{IDCart}/{cupon}/{action}/{IDProduct}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject AddOrDeleteCuponToCartWithCertificate(string IDCart, string cupon, string action, string IDProduct);

        /// <summary>
        /// The client ID comes from the path, and the result is wrapped like every other lookup in
        /// this region.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllActiveSavedCardsByIDClient/{IDClient}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllActiveSavedCardsByIDClient(string IDClient);

        [OperationContract]
        [WebGet(UriTemplate = "/InactivateSavedCard/{IDSavedCard}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject InactivateSavedCard(string IDSavedCard);

        /// <summary>
        /// This operation takes no input and answers with the card type list inside a
        /// ResponseObject.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllActiveCardTypes",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllActiveCardTypes();

       /// <summary>
       /// This operation posts a ReducedClientRequest as the bare body.
       /// </summary>
       [OperationContract]
        [WebInvoke(UriTemplate = "GetReducedClient/",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetReducedClient(ReducedClientRequest request);

        /// <summary>
        /// The single argument segment is bound by name to the argument parameter.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetPersonData/{argument}",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetPersonData(string argument);

        /// <summary>
        /// This logging operation and InsertPromotionalWidgetClickLog take the click record as the
        /// bare JSON body and still return a ResponseObject.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "InsertBannerClickLog",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject InsertBannerClickLog(BannerClickLog request);

        [OperationContract]
        [WebInvoke(UriTemplate = "InsertPromotionalWidgetClickLog",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseObject InsertPromotionalWidgetClickLog(PromotionalWidget request);


        /// <summary>
        /// This is the only web operation that returns a plain string rather than a ResponseObject.
        /// With the JSON response format, the string is serialized as a quoted JSON string literal.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/TestAes",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        string TestAes();
        #endregion

    }

}
