/*
 * Declares the shop service contract that the Shop class implements. Its REST operations find
 * shops by shop type or by province, canton and district, check a shop's schedule, blocks and open
 * state, and list delivery areas, shop types and phone types. Every operation in the Services
 * region returns a ResponseObject, and the result travels in its Parameters. The getDummy
 * operations and the ServiceKnownType entries put the shop data types into the contract.
 */
using Lanlanix.BLCart.Scheduled;
using Lanlanix.BLCart.Shop;
using Lanlanix.BLCart.Shop.ShopView;
using Lanlanix.Shared.Request;
using Lanlanix.Shared.Utilities.Search;
using System.Collections.Generic;
using System.ServiceModel;
using BLEcommerce.Config;
using System;
using System.ServiceModel.Web;
using static WcfLanlanixCart.Utilities.SharedResources;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Registers SearchObjectShops, the business Shop type and a list of Shop with the data
    /// contract serializer, so these types can appear in messages where the declared type does not
    /// name them.
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(SearchObjectShops))]
    [ServiceKnownType(typeof(List<Lanlanix.BLCart.Shop.Shop>))]
    [ServiceKnownType(typeof(Lanlanix.BLCart.Shop.Shop))]
    public interface IShop
    {
        /// <summary>
        /// The getDummy operations have no WebGet or WebInvoke, so they answer POST at their names,
        /// in XML, and carry their types into the contract.
        /// </summary>
        [OperationContract]
        Lanlanix.BLCart.Shop.Shop getDummyShop();

        [OperationContract]
        DeliveryArea getDummyDeliveryArea();

        /// <summary>
        /// GeoLocation is the data contract from this service's own namespace. The implementation
        /// answers with an empty instance.
        /// </summary>
        [OperationContract]
        GeoLocation getDummyLocation();

        [OperationContract]
        SearchObjectShops getDummySearchObjectShops();

        [OperationContract]
        ShopView getDummyShopView();

        #region Services
        /// <summary>
        /// A WebInvoke with no Method answers POST. Under the default bare body style, the JSON
        /// body is read directly as the SearchObjectShops argument, with no wrapper object.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetShopsByShopType", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetShopsByShopType(SearchObjectShops request);

        /// <summary>
        /// The three GetShopsByLocation templates differ only in how many segments they have. A URL
        /// with one, two or three ids therefore routes to GetShopsByLocationProvince,
        /// GetShopsByLocationProvinceCanton or this operation. Each id arrives as text and is
        /// parsed by the implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetShopsByLocation/{IDAddressProvince}/{IDAddressCanton}/{IDAddressDistrict}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetShopsByLocation(String IDAddressProvince, String IDAddressCanton, String IDAddressDistrict);

        [OperationContract]
        [WebGet(UriTemplate = "GetShopsByLocation/{IDAddressProvince}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetShopsByLocationProvince(String IDAddressProvince);

        [OperationContract]
        [WebGet(UriTemplate = "GetShopsByLocation/{IDAddressProvince}/{IDAddressCanton}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetShopsByLocationProvinceCanton(String IDAddressProvince, String IDAddressCanton);

        /// <summary>
        /// The reply's Parameters holds a serialized bool from the shop view layer.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "ValidateScheduleAvailability/{IDShop}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ValidateScheduleAvailability(String IDShop);

        /// <summary>
        /// The reply's Parameters holds a serialized int from the shop view layer.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "ValidateShopAvailabilityByBlock/{IDShop}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ValidateShopAvailabilityByBlock(String IDShop);

        /// <summary>
        /// Takes the same POST body as GetShopsByShopType. The implementation places the JSON text
        /// built by the business layer into Parameters without serializing it again.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetShopsByShopTypeJSON", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetShopsByShopTypeJSON(SearchObjectShops request);

        /// <summary>
        /// Uses the same three-segment shape as GetShopsByLocation, but the reply carries JSON text
        /// built by the business layer.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetShopsByLocationJSON/{IDAddressProvince}/{IDAddressCanton}/{IDAddressDistrict}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetShopsByLocationJSON(String IDAddressProvince, String IDAddressCanton, String IDAddressDistrict);

        /// <summary>
        /// A non-numeric IDShop gets an error reply with code PROPTYP001 instead of an exception,
        /// unlike the other routes that take an id.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "ValidateShopOpenNow/{IDShop}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject ValidateShopOpenNow(String IDShop);

        [OperationContract]
        [WebGet(UriTemplate = "GetDeliveryAreaByIDShop/{IDShop}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetDeliveryAreaByIDShop(String IDShop);

        [OperationContract]
        [WebGet(UriTemplate = "/GetAllShopTypes", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllShopTypes();

        [OperationContract]
        [WebGet(UriTemplate = "/GetAllShopPhoneTypes", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllShopPhoneTypes();
        #endregion
    }
}
