using Lanlanix.BLCart.Scheduled;
using Lanlanix.BLCart.Shop;
using Lanlanix.BLCart.Shop.ShopView;
using Lanlanix.Shared.Request;
using Lanlanix.Shared.Utilities.Search;
using System.Collections.Generic;
using System.ServiceModel;
namespace WcfLanlanixCart
{
    [ServiceContract]
    [ServiceKnownType(typeof(SearchObjectShops))]
    [ServiceKnownType(typeof(List<Lanlanix.BLCart.Shop.Shop>))]
    [ServiceKnownType(typeof(Lanlanix.BLCart.Shop.Shop))]
    public interface IShop
    {
        [OperationContract]
        Lanlanix.BLCart.Shop.Shop getDummyShop();
        [OperationContract]
        DeliveryArea getDummyDeliveryArea();
        [OperationContract]
        GeoLocation getDummyLocation();
        [OperationContract]
        SearchObjectShops getDummySearchObjectShops();
        [OperationContract]
        ShopView getDummyShopView();
        #region Services
        [OperationContract]
        ResponseObject GetShopsByShopType(SearchObjectShops request);
        [OperationContract]
        ResponseObject GetShopsByLocation(string IDAddressProvince, string IDAddressCanton, string IDAddressDistrict);
        [OperationContract]
        ResponseObject ValidateScheduleAvailability(string IDShop);
        [OperationContract]
        ResponseObject GetDeliveryAreaByIDShop(string IDShop);
        [OperationContract]
        ResponseObject GetAllShopTypes();
        [OperationContract]
        ResponseObject GetAllShopPhoneTypes();
        [OperationContract]
        ResponseObject ValidateShopAvailabilityByBlock(string IDShop);
        [OperationContract]
        ResponseObject GetShopsByShopTypeJSON(SearchObjectShops request);
        [OperationContract]
        ResponseObject GetShopsByLocationJSON(string IDAddressProvince, string IDAddressCanton, string IDAddressDistrict);
        [OperationContract]
        ResponseObject ValidateShopOpenNow(string IDShop);
        [OperationContract]
        ResponseObject GetShopsByLocationProvince(string IDAddressProvince);
        [OperationContract]
        ResponseObject GetShopsByLocationProvinceCanton(string IDAddressProvince, string IDAddressCanton);
        #endregion
    }
}
