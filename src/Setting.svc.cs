/*
 * Implements the settings contract. Most operations create a ResponseObject marked valid with code
 * OK0001, ask the business layer for configuration, province, canton, district or image data, and
 * store the result in Parameters. An empty result sets IsValid to false with code INF0001. List
 * results go through ResponseObject.Serialize. The WithoutFranchise variants instead pass along a
 * JSON string already built by Lanlanix.BLCart.Setting.Settings. Failures follow one of two paths:
 * some catches log and return ErrorResponseResult, while the others rethrow, so the exception
 * leaves the operation.
 */
using BLEcommerce.Client.Address;
using BLEcommerce.Config;
using BLEcommerce.Config.Error;
using BLEcommerce.PetitionTrazability;
using Lanlanix.BLCart.Image;
using Lanlanix.Shared.Exceptions;
using Lanlanix.Shared.Maps;
using Lanlanix.Shared.Request;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;


namespace WcfLanlanixCart
{
    /// <summary>
    /// Keeps no state between calls. Each instance-based lookup creates a new Settings or ImageFile
    /// object for its request.
    /// </summary>
    public class Setting : ISetting
    {
        // Retorna una clase vacía
        public Settings getDummySettings()
        {
            return new Settings();
        }
        // Retorna una clase vacía
        public ImageFile getDummyImages()
        {
            return new ImageFile();
        }
        /// <summary>
        /// Returns the value for pKey as is, with no ResponseObject wrapper and no try/catch. Any
        /// exception from Settings.getConfigValue therefore leaves the operation directly.
        /// </summary>
        public object GetConfigValue(string pKey)
        {
            return Settings.getConfigValue(pKey);
        }
        public ResponseObject GetExpressMinPurchaseAmount()
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // The value is a static property and no empty check follows, so every call that
                // does not throw replies valid with OK0001.
                var result = Lanlanix.BLCart.Setting.Settings.ExpressMinPurchaseAmount;
                response.Parameters = ResponseObject.Serialize(result);
                return response;
            }
            catch (Exception ex)
            {
                // Requires the IDSourceApp appSetting to parse as a short. If it is missing or not
                // numeric, short.Parse throws here inside the catch, and the error reply is never
                // returned.
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                // The reply becomes whatever ErrorResponseResult builds from the current response,
                // replacing the valid flags set before the failure.
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        public ResponseObject GetActiveProvinces()
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // Passes false. GetFilteredActiveProvinces differs from this method only by
                // passing true.
                var addressProvince = (new Settings()).GetActiveProvinces(false);
                // An empty result changes only IsValid and Messages. The empty collection is still
                // serialized into Parameters on the next line.
                if (addressProvince.Count() == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(addressProvince);
                return response;
            }
            catch (Exception ex)
            {
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        public ResponseObject GetFilteredActiveProvinces()
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // Same flow as GetActiveProvinces, with true as the flag.
                var addressProvince = (new Settings()).GetActiveProvinces(true);
                if (addressProvince.Count() == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(addressProvince);
                return response;
            }
            catch (Exception ex)
            {
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        public ResponseObject GetFilteredActiveProvincesWithoutFranchise()
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };

                string addressProvince = "";
                // The business layer returns finished JSON text, so it is stored in Parameters
                // without calling ResponseObject.Serialize.
                addressProvince = Lanlanix.BLCart.Setting.Settings.GetProvincesWithValidToGoJSON();

                // Null or empty text counts as no provinces. The method returns early with INF0001
                // and leaves Parameters unset, unlike the list-based methods.
                if (addressProvince == null || addressProvince == "")
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                    return response;
                }

                response.Parameters = addressProvince;
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        public ResponseObject GetActiveProvincesByShopType(string ShopType)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // ShopType is passed through as the raw URL segment, without parsing.
                var addressProvince = (new Settings()).GetActiveProvincesByShopType(ShopType);
                if (addressProvince.Count() == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(addressProvince);
                return response;
            }
            catch (Exception ex)
            {
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        public ResponseObject GetCantonsByIDProvince(string IDAddressProvince) 
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // int.Parse throws for a non-numeric segment such as "abc", or for one beyond int
                // range. The catch below rethrows that exception, so the caller gets a fault
                // rather than a ResponseObject.
                var addressCanton = (new Settings()).GetCantonsByIDProvince(int.Parse(IDAddressProvince), false);
                // As with provinces, an empty list still ends up serialized in Parameters, just
                // with IsValid false.
                if (addressCanton.Count == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(addressCanton);
                return response;
            }
            catch (Exception ex)
            {
                // Rethrowing keeps every failure, parse errors included, out of ResponseObject
                // form. GetFilteredCantonsByIDProvinceWithoutFranchise instead logs the error and
                // returns an error reply.
                throw ex;
            }
        }
        public ResponseObject GetFilteredCantonsByIDProvince(string IDAddressProvince)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // Same as GetCantonsByIDProvince except that the flag passed is true.
                var addressCanton = (new Settings()).GetCantonsByIDProvince(int.Parse(IDAddressProvince), true);
                if (addressCanton.Count == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(addressCanton);
                return response;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public ResponseObject GetFilteredCantonsByIDProvinceWithoutFranchise(string IDAddressProvince)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                string addressCanton = "";
                // The parse sits inside the try. A bad id here is therefore logged and answered
                // with ErrorResponseResult instead of being rethrown.
                addressCanton = Lanlanix.BLCart.Setting.Settings.GetCantonsByProvinceWithValidToGoJSON(int.Parse(IDAddressProvince));

                // Null or empty JSON text returns early with INF0001 and no Parameters.
                if (addressCanton == null || addressCanton == "")
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                    return response;
                }

                response.Parameters = addressCanton;
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        public ResponseObject GetCantonsByIDProvinceAndShopType(string IDAddressProvince, string ShopTypes)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // The province id must parse as an int, but ShopTypes is passed on as the raw
                // segment text.
                var addressCanton = (new Settings()).GetCantonsByIDProvinceAndShopType(int.Parse(IDAddressProvince), ShopTypes);
                if (addressCanton.Count == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(addressCanton);
                return response;
            }
            catch (Exception ex)
            {
                // Like the other rethrowing catches, this one lets a parse failure on
                // IDAddressProvince escape as an exception.
                throw ex;
            }
        }
        public ResponseObject GetDistrictsByIDAddressCanton(string IDAddressCanton)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // Mirrors GetCantonsByIDProvince one level down: the canton id is parsed, and
                // false is passed as the flag.
                var districtList = (new Settings()).GetDistrictsByIDAddressCanton(int.Parse(IDAddressCanton), false);
                if (districtList.Count == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(districtList);
                return response;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public ResponseObject GetFilteredDistrictsByIDAddressCanton(string IDAddressCanton)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // Passes true, and is otherwise identical to GetDistrictsByIDAddressCanton,
                // including rethrowing on failure.
                var districtList = (new Settings()).GetDistrictsByIDAddressCanton(int.Parse(IDAddressCanton), true);
                if (districtList.Count == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(districtList);
                return response;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public ResponseObject GetFilteredDistrictsByIDAddressCantonWithoutFranchise(string IDAddressCanton)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                string districtList = "";
                // Returns JSON text for the canton's districts. The same null-or-empty rule and
                // early INF0001 return apply as for provinces and cantons.
                districtList = Lanlanix.BLCart.Setting.Settings.GetDistrictsByCantonWithValidToGoJSON(int.Parse(IDAddressCanton));

                if (districtList == null || districtList == "")
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                    return response;
                }

                response.Parameters = districtList;
                return response;
            }
            catch (Exception ex)
            {
                // This path and the other WithoutFranchise catches log through ErrorHandler before
                // building the error reply.
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        public ResponseObject GetImageByTypeAndGroup(string IdType, string IdGroup)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // Both segments must parse as an int. For example, GetImageByTypeAndGroup/2/5
                // calls GetImagesByTypeAndGroup(2, 5). A non-numeric segment throws, and the catch
                // rethrows it.
                var listBanners = (new ImageFile()).GetImagesByTypeAndGroup(int.Parse(IdType), int.Parse(IdGroup));
                // No images gives IsValid false with INF0001, while the empty list is still
                // serialized into Parameters.
                if (listBanners.Count == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(listBanners);
                return response;
            }
            catch(Exception ex)
            {
                throw ex;
            }
            
        }
    }
}
