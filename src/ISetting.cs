using BLEcommerce.Client.Address;
using BLEcommerce.Config;
using BLEcommerce.PetitionTrazability;
using Lanlanix.BLCart.Client;
using Lanlanix.BLCart.Image;
using Lanlanix.BLCart.Shop;
using Lanlanix.Shared.Request;
using Lanlanix.Shared.Utilities.Search;
using System.ServiceModel;
using System;
using WcfLanlanixCart.Utilities;
using System.ServiceModel.Web;
using static WcfLanlanixCart.Utilities.SharedResources;
using static BLEcommerce.Controllers.Utilities.SharedResources;
using Lanlanix.Shared.Utilities;
using Lanlanix.DALCart.Models;

namespace WcfLanlanixCart
{
    /// <summary>
    /// WCF contract for cart settings and address lookups. Operations with a WebGet attribute are
    /// reachable as HTTP GET under their UriTemplate; the rest answer POST at their operation name,
    /// in XML.
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(Settings))]
    [ServiceKnownType(typeof(ImageFile))]
    public interface ISetting
    {
        /// <summary>
        /// Has no WebGet, so it answers POST at its name, in XML; it carries the Settings type in
        /// the contract.
        /// </summary>
        [OperationContract]
        Settings getDummySettings();

        /// <summary>
        /// Has no WebGet, so it answers POST at its name, in XML; it carries the ImageFile type in
        /// the contract.
        /// </summary>
        [OperationContract]
        ImageFile getDummyImages();

        #region Services
        #region Configuracion General
        /// <summary>
        /// Returns Object, so any type the key resolves to must be serializable by the JSON
        /// serializer, or the call fails at serialization.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetConfigValue/{pKey}", ResponseFormat = WebMessageFormat.Json)]
        object GetConfigValue(string pKey);
        #endregion Configuracion General
        #region Provincias y cantones
        /// <summary>
        /// Takes no parameters. The implementation reads the value from a Settings type accessed by
        /// name and returns it serialized in Parameters.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetExpressMinPurchaseAmount", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetExpressMinPurchaseAmount();

        /// <summary>
        /// The trailing slash is part of the template; the variant below adds a ShopType segment
        /// after it, and the two must stay distinct paths.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetActiveProvinces/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetActiveProvinces();

        /// <summary>
        /// Filtered counterpart of GetActiveProvinces. The implementation differs only in the flag
        /// it passes, so both return the same response shape.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetFilteredActiveProvinces/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetFilteredActiveProvinces();

        /// <summary>
        /// Unlike the two operations above, the implementation returns a ready JSON string in
        /// Parameters instead of serializing a list. When nothing is found, Parameters is left
        /// unset.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetFilteredActiveProvincesWithoutFranchise/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetFilteredActiveProvincesWithoutFranchise();


        /// <summary>
        /// Shares the GetActiveProvinces path with the parameterless version, told apart only by
        /// the extra segment.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetActiveProvinces/{ShopType}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetActiveProvincesByShopType(string ShopType);

        /// <summary>
        /// IDAddressCanton must parse as an int. The implementation rethrows a parse failure
        /// instead of wrapping it in a ResponseObject.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetDistrictsByIDAddressCanton/{IDAddressCanton}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetDistrictsByIDAddressCanton(string IDAddressCanton);
        
        /// <summary>
        /// Same as GetDistrictsByIDAddressCanton except for the filter flag, with the same rethrow
        /// behaviour on a bad id.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetFilteredDistrictsByIDAddressCanton/{IDAddressCanton}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetFilteredDistrictsByIDAddressCanton(string IDAddressCanton);

        /// <summary>
        /// This variant logs failures, including a non-numeric id, and returns them as an error
        /// ResponseObject.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetFilteredDistrictsByIDAddressCantonWithoutFranchise/{IDAddressCanton}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetFilteredDistrictsByIDAddressCantonWithoutFranchise(string IDAddressCanton);
        
        /// <summary>
        /// A non-numeric IDAddressProvince throws out of the call instead of producing an error
        /// response.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetCantonsByIDProvince/{IDAddressProvince}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetCantonsByIDProvince(string IDAddressProvince);

        /// <summary>
        /// Same as GetCantonsByIDProvince with the filter flag set.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetFilteredCantonsByIDProvince/{IDAddressProvince}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetFilteredCantonsByIDProvince(string IDAddressProvince);

        /// <summary>
        /// Returns a prebuilt JSON string. A null or empty result yields INF0001 with no
        /// Parameters.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetFilteredCantonsByIDProvinceWithoutFranchise/{IDAddressProvince}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetFilteredCantonsByIDProvinceWithoutFranchise(string IDAddressProvince);

        /// <summary>
        /// Same path prefix as GetCantonsByIDProvince; the second segment selects this overload, so
        /// changing either template can make them collide.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetCantonsByIDProvince/{IDAddressProvince}/{ShopTypes}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetCantonsByIDProvinceAndShopType(string IDAddressProvince, string ShopTypes);
        #endregion
        #region IMAGES
        /// <summary>
        /// Obtiene la imagen del banner de pagos en linea 
        /// Both ids arrive as URL segments and are strings; any numeric parsing happens in the
        /// implementation.
        /// </summary>
        /// <param name="IdType"></param>
        /// <param name="IdGroup"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetImageByTypeAndGroup/{IdType}/{IdGroup}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetImageByTypeAndGroup(string IdType, string IdGroup);
        #endregion
        #endregion
    }
}
