/*
 * Implements the shop contract. Each service operation builds a ResponseObject marked valid with
 * OK0001, calls the Lanlanix.BLCart.Shop layer, and stores either a serialized result or finished
 * JSON text in Parameters. Empty lists, and null or empty JSON text, make the reply invalid with
 * INF0001. The three location routes share the private GetShopsByLocationGlobal, which receives 0
 * for any level left out. ValidateShopOpenNow parses and checks the shop before asking whether it
 * is open. Every catch logs through ErrorHandler with the IDSourceApp source id and returns
 * ErrorResponseResult.
 */
using BLEcommerce.Config;
using BLEcommerce.Config.Error;
using Lanlanix.BLCart.Shop;
using Lanlanix.BLCart.Shop.ShopView;
using Lanlanix.Shared.Exceptions;
using Lanlanix.Shared.Request;
using Lanlanix.Shared.Utilities.Search;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Keeps no state between calls. Because this class is itself named Shop, the business type is
    /// written in full as Lanlanix.BLCart.Shop.Shop.
    /// </summary>
    public class Shop : IShop
    {
        // Retorna una clase vacía
        public Lanlanix.BLCart.Shop.Shop getDummyShop()
        {
            return new Lanlanix.BLCart.Shop.Shop();
        }
        // Retorna una clase vacía
        public DeliveryArea getDummyDeliveryArea()
        {
            return new DeliveryArea();
        }
        // Retorna una clase vacía
        public GeoLocation getDummyLocation()
        {
            return new GeoLocation();
        }
        // Retorna una clase vacía
        public SearchObjectShops getDummySearchObjectShops()
        {
            return new SearchObjectShops();
        }
        // Retorna una clase vacía
        public ShopView getDummyShopView()
        {
            return new ShopView();
        }
        // Obtiene todas las tiendas, se utiliza desde el Web Panel
        public ResponseObject GetShopsByShopType(SearchObjectShops request)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                // A null ShopTypes becomes a one-element array holding 0, so the business call
                // never receives null. A null request makes this line throw, and the catch turns
                // that into a logged error reply.
                request.ShopTypes = request.ShopTypes == null ? new int[1] : request.ShopTypes;
                response.WithErrors = false;
                response.IsValid = true;
                response.Messages = new List<string>(new string[] { "OK0001" });
                // Argument and the three location ids come straight from the request body, without
                // checks.
                List<Lanlanix.BLCart.Shop.Shop> shops = (new Lanlanix.BLCart.Shop.Shop()).GetShopsByShopType(request.ShopTypes, request.Argument, request.IdProvince, request.IdCanton, request.IdDistrict);
                if (shops.Count() == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                // An empty list is still serialized here, after IsValid has already been set to
                // false.
                response.Parameters = ResponseObject.Serialize(shops);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        public ResponseObject GetShopsByLocation(string IDAddressProvince, string IDAddressCanton, string IDAddressDistrict) 
        {
            // Parsing happens before GetShopsByLocationGlobal's try. A non-numeric segment
            // therefore throws out of the operation instead of producing an error reply.
            return GetShopsByLocationGlobal(int.Parse(IDAddressProvince), int.Parse(IDAddressCanton), int.Parse(IDAddressDistrict));
        }
        
        public ResponseObject GetShopsByLocationProvince(string IDAddressProvince)
        {
            // Canton and district are sent as 0. For example, GetShopsByLocation/3 calls
            // GetShopsByLocationGlobal(3, 0, 0).
            return GetShopsByLocationGlobal(int.Parse(IDAddressProvince), 0 , 0);
        }

        public ResponseObject GetShopsByLocationProvinceCanton(string IDAddressProvince, string IDAddressCanton)
        {
            // Only district is sent as 0. For example, GetShopsByLocation/3/7 becomes (3, 7, 0).
            return GetShopsByLocationGlobal(int.Parse(IDAddressProvince), int.Parse(IDAddressCanton), 0);
        }

        /// <summary>
        /// Shared by the three location routes. Each route passes all three arguments, so the
        /// default values are not used by them.
        /// </summary>
        private static ResponseObject GetShopsByLocationGlobal(int IDAddressProvince = 0, int IDAddressCanton = 0, int IDAddressDistrict = 0)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // Results come as ShopView objects from a static lookup, unlike
                // GetShopsByShopType, which returns business Shop objects.
                List<ShopView> shops = ShopView.GetShopsByLocation(IDAddressProvince, IDAddressCanton, IDAddressDistrict);
                if (shops.Count() == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(shops);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        public ResponseObject ValidateScheduleAvailability(string IDShop)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // A parse failure here is inside the try, so it is logged and answered with an
                // error reply. The bool is serialized even when false, and availability never
                // changes IsValid.
                bool itsAvailable = ShopView.ValidateScheduleAvailability(int.Parse(IDShop));
                response.Parameters = ResponseObject.Serialize(itsAvailable);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        public ResponseObject ValidateShopAvailabilityByBlock(string IDShop)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // The int goes to Parameters as is; there is no empty or zero check.
                int blockLeft = ShopView.ValidateShopAvailabilityByBlock(int.Parse(IDShop));
                response.Parameters = ResponseObject.Serialize(blockLeft);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        public ResponseObject GetShopsByShopTypeJSON(SearchObjectShops request)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };

                // Unlike GetShopsByShopType, ShopTypes is not defaulted, so a null array reaches
                // the business layer unchanged.
                string shopsJSON = Lanlanix.BLCart.Shop.Shop.GetShopsByShopTypeJSON(request.ShopTypes, request.Argument, request.IdProvince, request.IdCanton, request.IdDistrict);

                // Null or empty JSON text returns early with INF0001 and leaves Parameters unset.
                if (shopsJSON == null || shopsJSON == "")
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                    return response;
                }

                response.Parameters = shopsJSON;
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        public ResponseObject GetShopsByLocationJSON(string IDAddressProvince, string IDAddressCanton, string IDAddressDistrict)
        {
            ResponseObject response = new ResponseObject();

            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };

                string shopsJSON = "";
                // This parse is inside the try, so a bad segment is logged and answered with an
                // error reply, unlike GetShopsByLocation.
                shopsJSON = Lanlanix.BLCart.Shop.Shop.GetShopsByLocationJSON(int.Parse(IDAddressProvince), int.Parse(IDAddressCanton), int.Parse(IDAddressDistrict));

                if (shopsJSON == null || shopsJSON == "")
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                    return response;
                }

                response.Parameters = shopsJSON;
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        public ResponseObject ValidateShopOpenNow(string IDShop)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };

                int shopID = 0;
                // TryParse stops a non-numeric id such as "x" from throwing. The reply then
                // carries IsValid false, WithErrors true and PROPTYP001.
                if (!int.TryParse(IDShop, out shopID))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string> { "PROPTYP001" };
                    return response;
                }

                // Existence is checked before the open-state query, so an unknown id gets
                // SHOPNOTF001 and never reaches CheckShopOpen.
                if (!Lanlanix.BLCart.Shop.Shop.ValidateIfItIsAValidShop(shopID))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string> { "SHOPNOTF001" };
                    return response;
                }

                // Only an id that parses and exists gets here. A closed shop still gives a valid
                // reply, with false in Parameters.
                bool itsAvailable = Lanlanix.BLCart.Shop.Shop.CheckShopOpen(shopID);
                response.Parameters = ResponseObject.Serialize(itsAvailable);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        public ResponseObject GetDeliveryAreaByIDShop(string IDShop)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // A non-numeric IDShop throws inside the try and takes the logged error path.
                List<DeliveryArea> listDelivery = (new DeliveryArea()).GetDeliveryAreaByIDShop(int.Parse(IDShop));
                if (listDelivery.Count() == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(listDelivery);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        public ResponseObject GetAllShopTypes()
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                List<Lanlanix.BLCart.Shop.ShopType> shopType = (new ShopType()).GetAllShopTypes();
                // The <= 0 test behaves like the == 0 checks elsewhere, since a List count is
                // never negative.
                if (shopType.Count <= 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(shopType);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        public ResponseObject GetAllShopPhoneTypes()
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                // Uses a static call, while GetAllShopTypes creates a ShopType instance first. The
                // reply is built the same way in both.
                List<Lanlanix.BLCart.Shop.ShopPhoneType> shopPhoneTypes = Lanlanix.BLCart.Shop.ShopPhoneType.GetAllShopPhoneTypes();
                if (shopPhoneTypes.Count <= 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(shopPhoneTypes);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
    }
}
