using BLEcommerce.Client.Address;
using BLEcommerce.Config;
using BLEcommerce.PetitionTrazability;
using Lanlanix.BLCart.Client;
using Lanlanix.BLCart.Image;
using Lanlanix.BLCart.Shop;
using Lanlanix.Shared.Request;
using Lanlanix.Shared.Utilities.Search;
using System.ServiceModel;

namespace WcfLanlanixCart
{
    [ServiceContract]
    [ServiceKnownType(typeof(Settings))]
    [ServiceKnownType(typeof(ImageFile))]
    public interface ISetting
    {
        [OperationContract]
        Settings getDummySettings();
        [OperationContract]
        ImageFile getDummyImages();
        #region Services
        #region Configuracion General
        [OperationContract]
        object GetConfigValue(string pKey);
        #endregion Configuracion General
        #region Provincias y cantones
        [OperationContract]
        ResponseObject GetFilteredActiveProvincesWithoutFranchise();
        [OperationContract]
        ResponseObject GetExpressMinPurchaseAmount();
        [OperationContract]
        ResponseObject GetActiveProvinces();
        [OperationContract]
        ResponseObject GetFilteredActiveProvinces();
        [OperationContract]
        ResponseObject GetActiveProvincesByShopType(string ShopType);
        [OperationContract]
        ResponseObject GetCantonsByIDProvince(string IDAddressProvince);
        [OperationContract]
        ResponseObject GetFilteredCantonsByIDProvince(string IDAddressProvince);
        [OperationContract]
        ResponseObject GetFilteredCantonsByIDProvinceWithoutFranchise(string IDAddressProvince);
        [OperationContract]
        ResponseObject GetCantonsByIDProvinceAndShopType(string IDAddressProvince, string ShopTypes);
        [OperationContract]
        ResponseObject GetDistrictsByIDAddressCanton(string IDAddressCanton);
        [OperationContract]
        ResponseObject GetFilteredDistrictsByIDAddressCanton(string IDAddressCanton);
        [OperationContract]
        ResponseObject GetFilteredDistrictsByIDAddressCantonWithoutFranchise(string IDAddressCanton);
        #endregion
        #region IMAGES
        /// <summary>
        /// Obtiene la imagen del banner de pagos en linea 
        /// </summary>
        /// <param name="IdType"></param>
        /// <param name="IdGroup"></param>
        /// <returns></returns>
        [OperationContract]
        ResponseObject GetImageByTypeAndGroup(string IdType, string IdGroup);
        #endregion
        #endregion
    }
}
