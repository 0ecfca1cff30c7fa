/*
 * Exposes product operations as service calls that pass requests to the business layer and wrap
 * each result in a ResponseObject carrying IsValid, WithErrors, a list of message codes, and a
 * JSON string in Parameters. Each method starts from an OK0001 or valid state and first runs its
 * input checks, each of which returns early with its own code. It then calls the business layer
 * and maps a null or empty result to INF0001. Any exception is logged through ErrorHandler with
 * the IDSourceApp setting as source id and answered with ErrorResponseResult. No state is kept
 * between calls; every method builds its own response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Net;
using System.ServiceModel.Web;
using System.ServiceModel;
using BLEcommerce.Config.Error;
using System.Configuration;
using BLEcommerce.Cart;
using Lanlanix.BLCart.Cart;
using Lanlanix.Shared.Request;
using Lanlanix.BLCart.Setting;
using Newtonsoft.Json;
using BLEcommerce.Product;
using Lanlanix.BLCart.Product;

namespace WcfLanlanixCart
{
    public partial class Product : IProduct
    {

        /// <summary>
        /// Forwards request.Argument to the business layer, which answers with JSON; its Message
        /// becomes the only message code and its ServiceResponse text goes to Parameters.
        /// </summary>
        public ResponseObject InsertFlashSaleLog(RecommendedProductRequest request)
        {
            ResponseObject _response = new ResponseObject();
            string _message = "";
            string serviceResponse = "";
            try
            {
                _response.IsValid = true;
                _response.WithErrors = false;
                Lanlanix.BLCart.Product.Product _product = new Lanlanix.BLCart.Product.Product();
                string data = _product.InsertFlashSaleLog(request.Argument);
                // A null or empty answer yields INF0001 with Parameters left as an empty string.
                if (data != null && data != "")
                {
                    // Read dynamically: if Message or ServiceResponse is absent, calling ToString
                    // on the null member throws, and the catch block handles it as an error.
                    dynamic response = JsonConvert.DeserializeObject(data);
                    _message = response.Message.ToString();
                    serviceResponse = response.ServiceResponse.ToString();
                }
                else
                    _message = "INF0001";

                _response.Messages = new List<string> { _message };
                // Any code other than OK0001 clears IsValid but leaves WithErrors false, so a
                // business rejection differs from a thrown error; e.g. Message "INF0001" gives
                // IsValid false, WithErrors false.
                if (_response.Messages.Any(a => a != "OK0001"))
                {
                    _response.WithErrors = false;
                    _response.IsValid = false;
                }

                // Parameters is filled even when IsValid is false, so callers still receive the
                // ServiceResponse text.
                _response.Parameters = serviceResponse;
                return _response;
            }
            catch (Exception ex)
            {
                ErrorHandler dbError = new ErrorHandler();
                // IDSourceApp is read from app settings and parsed as a short to tag the log entry
                // with this application.
                dbError.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"].ToString()));
                _response = _response.ErrorResponseResult(_response);
                return _response;
            }
        }
        /// <summary>
        /// Loads the combos for a SKU and cart from the default combos shop, keeps those that
        /// ValidateCombos returns, and, when a nonzero idCombo is given, attaches full product data
        /// to each combo with that pack id before serializing the list into Parameters.
        /// </summary>
        public ResponseObject GetCombosFromDokka(string sku, string carId, string idCombo)
        {
            ResponseObject _response = new ResponseObject();
            try
            {
                _response.IsValid = true;
                _response.WithErrors = false;
                _response.Messages = new List<string> { "OK0001" };

                int idPackDummy;
                // An empty or null idCombo means no filter and passes; non-numeric text such as
                // "abc" stops here with ERRCOM0001. "0" passes this check but is treated as no
                // filter further down.
                if (!string.IsNullOrEmpty(idCombo) && !int.TryParse(idCombo, out idPackDummy))
                {
                    _response.IsValid = false;
                    _response.WithErrors = true;
                    _response.Messages = new List<string> { "ERRCOM0001" };
                    return _response;
                }

                // Guid.Parse throws on a malformed carId, which sends the call to the catch block
                // rather than to a validation code.
                string combosJson = Lanlanix.BLCart.Product.Combos.Combos.GetCombosFromDokka(sku, Settings.DefaultCombosShop, Guid.Parse(carId), null);

                // Success is detected by the literal text "Ok":true in the raw JSON, so spacing
                // matters: "Ok": true with a space does not match and yields INF0001.
                if (!string.IsNullOrEmpty(combosJson) && combosJson.Contains("\"Ok\":true"))
                {
                    dynamic response = JsonConvert.DeserializeObject(combosJson);
                    // The Value member is turned back into a JSON string so it can be fed to the
                    // typed Deserialize helper.
                    dynamic value = response.Value.ToString();

                    dynamic comboResult = Lanlanix.Shared.Request.ResponseObject.Deserialize<List<Lanlanix.BLCart.Product.Combos.Combos>>(value);

                    if (comboResult != null && comboResult.Count > 0)
                    {
                        // The validated list may come back null or empty; it is serialized as is
                        // into Parameters either way.
                        List<Lanlanix.BLCart.Product.Combos.Combos> comboList = Lanlanix.BLCart.Product.Combos.Combos.ValidateCombos(comboResult);

                        // Product enrichment runs only for a specific pack; the pack id is
                        // compared as the text received, not as a number.
                        if (comboList != null && comboList.Count > 0 && !string.IsNullOrEmpty(idCombo) && idCombo != "0")
                        {
                            // Solo el combo que nos interesa
                            foreach (Lanlanix.BLCart.Product.Combos.Combos combo in comboList.Where(a => a.IdPack == idCombo))
                            {
                                if (!string.IsNullOrEmpty(combo.Sku))
                                {
                                    // This inner try logs a failing product lookup and lets the
                                    // loop continue, so that combo simply keeps no Product.
                                    try
                                    {
                                        // Only the first product returned for the SKU is attached.
                                        var listProd = new Lanlanix.BLCart.Product.Product().GetFullProductBySKU(0, 0, 0, combo.Sku);
                                        if (listProd != null && listProd.Count > 0)
                                            combo.Product = listProd[0];
                                    }
                                    catch (Exception ex)
                                    {
                                        ErrorHandler dbError = new ErrorHandler();
                                        dbError.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"].ToString()));
                                    }
                                }
                            }
                        }

                        // Serializamos la lista validada
                        _response.Parameters = Lanlanix.Shared.Request.ResponseObject.Serialize<List<Lanlanix.BLCart.Product.Combos.Combos>>(comboList);
                    }
                    else
                    {
                        // When the Value list is null or empty, the whole raw envelope, not just
                        // Value, is returned while IsValid stays true with OK0001.
                        _response.Parameters = combosJson;
                    }
                }
                else
                {
                    // A missing or unsuccessful answer is reported as INF0001 with WithErrors
                    // still false.
                    _response.IsValid = false;
                    _response.Messages = new List<string> { "INF0001" };
                }
                return _response;
            }
            catch (Exception ex)
            {
                ErrorHandler dbError = new ErrorHandler();
                dbError.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"].ToString()));
                // A second entry naming the SKU is logged after the original exception so the
                // failing SKU is recorded.
                Exception ex2 = new Exception("Error al obtener combos de Dokka para SKU: " + sku);
                dbError.ErrorLog(ex2, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"].ToString()));
                _response = _response.ErrorResponseResult(_response);
                return _response;
            }
        }


        /// <summary>
        /// Returns a page of a client's favourite products after checking that the id and paging
        /// values are integers and that the usertoken and source headers satisfy the token
        /// settings.
        /// </summary>
        public ResponseObject GetClientFavoriteProductsJSON(string idClient, string page, string pageSize)
        {
            ResponseObject _response = new ResponseObject();
            try
            {
                // init props
                _response.IsValid = true;
                _response.WithErrors = false;
                _response.Messages = new List<string> { "OK0001" };
                string JSONResponse = "";

                #region headers

                // Headers come from the current web operation context; outside an HTTP web call
                // this is null and the catch block answers.
                WebHeaderCollection headers = WebOperationContext.Current.IncomingRequest.Headers;

                string authtoken = headers["usertoken"];
                string source = headers["source"];

                #endregion

                #region const validations

                int number;
                // The comma list is not trimmed, so "a, b" holds " b" and a source header "b"
                // would not match it.
                List<string> securityTokenList = Settings.SecurityTokenSource.Split(',').ToList();

                // The checks run in order idClient, page, pageSize, and the first failure decides
                // the code; number is only a parse target, and the values are parsed again at the
                // call.
                if (!int.TryParse(idClient, out number))
                {
                    _response.IsValid = false;
                    _response.WithErrors = true;
                    _response.Messages = new List<string> { "TOKEN0004" };
                    return _response;
                }

                if (!int.TryParse(page, out number))
                {
                    _response.IsValid = false;
                    _response.WithErrors = true;
                    _response.Messages = new List<string> { "PROLIST0001" };
                    return _response;
                }

                if (!int.TryParse(pageSize, out number))
                {
                    _response.IsValid = false;
                    _response.WithErrors = true;
                    _response.Messages = new List<string> { "PROLIST0002" };
                    return _response;
                }

                #endregion

                #region token validations

                //Verify Token Source
                if (Settings.UserSorceRequired && string.IsNullOrEmpty(source))
                {
                    // A source header is required only when UserSorceRequired is set.
                    _response.IsValid = false;
                    _response.WithErrors = true;
                    _response.Messages = new List<string> { "TOKEN0002" };
                    return _response;
                }

                //Verify Token Auth
                if ((Settings.UserTokenRequired && string.IsNullOrEmpty(authtoken)) || (securityTokenList.Contains(source) && string.IsNullOrEmpty(authtoken)))
                {
                    // A token is required either globally or whenever the source is in the
                    // security list; e.g. list "app,web", source "app" and no usertoken gives
                    // TOKEN0003.
                    _response.IsValid = false;
                    _response.WithErrors = true;
                    _response.Messages = new List<string> { "TOKEN0003" };
                    return _response;
                }

                // The token is actually checked under the same two conditions that made it
                // required above.
                if (Settings.UserTokenRequired || securityTokenList.Contains(source))
                {
                    bool Expired;
                    // The token is accepted only if its decrypted text equals idClient as a string
                    // and it is not expired; idClient "007" against a decrypted "7" fails.
                    string decrypt = Encryption.DecryptToken(authtoken, out Expired);
                    if (idClient == decrypt && !Expired)
                    {
                        // int.Parse cannot fail here because the same strings passed TryParse
                        // above.
                        JSONResponse = ProductListings.GetClientFavoriteProductsJSON(int.Parse(idClient), int.Parse(page), int.Parse(pageSize));
                        if (JSONResponse == null || JSONResponse == "")
                        {
                            _response.IsValid = false;
                            _response.Messages = new List<string> { "INF0001" };
                            return _response;
                        }
                    }
                    else
                    {
                        // Unlike the earlier token codes, TOKEN0001 leaves WithErrors false.
                        _response.Messages = new List<string> { "TOKEN0001" };
                        _response.IsValid = false;
                        return _response;
                    }
                }
                else
                {
                    // Without a token requirement, any integer idClient is served without checking
                    // who asks.
                    JSONResponse = ProductListings.GetClientFavoriteProductsJSON(int.Parse(idClient), int.Parse(page), int.Parse(pageSize));
                    if (JSONResponse == null || JSONResponse == "")
                    {
                        _response.IsValid = false;
                        _response.Messages = new List<string> { "INF0001" };
                        return _response;
                    }
                }

                #endregion

                _response.Parameters = JSONResponse;
                return _response;
            }
            catch (Exception ex)
            {
                ErrorHandler dbError = new ErrorHandler();
                dbError.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"].ToString()));
                _response = _response.ErrorResponseResult(_response);
                return _response;
            }
        }

        /// <summary>
        /// Returns a page of featured products once page and pageSize parse as integers.
        /// </summary>
        public ResponseObject GetFeaturedProductsJSON(string page, string pageSize)
        {
            ResponseObject _response = new ResponseObject();
            try
            {
                // init props
                _response.IsValid = true;
                _response.WithErrors = false;
                _response.Messages = new List<string> { "OK0001" };
                string JSONResponse = "";

                #region const validations

                int number;
                if (!int.TryParse(page, out number))
                {
                    _response.IsValid = false;
                    _response.WithErrors = true;
                    _response.Messages = new List<string> { "PROLIST0001" };
                    return _response;
                }

                if (!int.TryParse(pageSize, out number))
                {
                    _response.IsValid = false;
                    _response.WithErrors = true;
                    _response.Messages = new List<string> { "PROLIST0002" };
                    return _response;
                }

                #endregion

                // Zero or negative values pass TryParse and reach the business layer unchanged.
                JSONResponse = ProductListings.GetFeaturedProductsJSON(int.Parse(page), int.Parse(pageSize));
                if (JSONResponse == null || JSONResponse == "")
                {
                    _response.IsValid = false;
                    _response.Messages = new List<string> { "INF0001" };
                    return _response;
                }

                _response.Parameters = JSONResponse;
                return _response;
            }
            catch (Exception ex)
            {
                ErrorHandler dbError = new ErrorHandler();
                dbError.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"].ToString()));
                _response = _response.ErrorResponseResult(_response);
                return _response;
            }
        }

        /// <summary>
        /// Returns the flash sale listing; it takes no input, so only an empty result or an
        /// exception changes the default OK response.
        /// </summary>
        public ResponseObject GetFlashSaleProductsJSON()
        {
            ResponseObject _response = new ResponseObject();
            try
            {
                // init props
                _response.IsValid = true;
                _response.WithErrors = false;
                _response.Messages = new List<string> { "OK0001" };
                string JSONResponse = "";

                // A null or empty listing becomes INF0001 with WithErrors false.
                JSONResponse = ProductListings.GetFlashSaleProductsJSON();
                if (JSONResponse == null || JSONResponse == "")
                {
                    _response.IsValid = false;
                    _response.Messages = new List<string> { "INF0001" };
                    return _response;
                }

                _response.Parameters = JSONResponse;
                return _response;
            }
            catch (Exception ex)
            {
                ErrorHandler dbError = new ErrorHandler();
                dbError.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"].ToString()));
                _response = _response.ErrorResponseResult(_response);
                return _response;
            }
        }

        /// <summary>
        /// Returns impulse products for a cart whose id must be a well-formed GUID, otherwise
        /// PROLIST0003.
        /// </summary>
        public ResponseObject GetImpulseProductsJSON(string idCart)
        {
            ResponseObject _response = new ResponseObject();
            try
            {
                // init props
                _response.IsValid = true;
                _response.WithErrors = false;
                _response.Messages = new List<string> { "OK0001" };
                string JSONResponse = "";

                #region const validations

                Guid cartGuid;
                if (!Guid.TryParse(idCart, out cartGuid))
                {
                    _response.IsValid = false;
                    _response.WithErrors = true;
                    _response.Messages = new List<string> { "PROLIST0003" };
                    return _response;
                }

                #endregion

                // Parsing again cannot fail because TryParse already accepted the same text.
                JSONResponse = ProductListings.GetImpulseProductsJSON(Guid.Parse(idCart));
                if (JSONResponse == null || JSONResponse == "")
                {
                    _response.IsValid = false;
                    _response.Messages = new List<string> { "INF0001" };
                    return _response;
                }

                _response.Parameters = JSONResponse;
                return _response;
            }
            catch (Exception ex)
            {
                ErrorHandler dbError = new ErrorHandler();
                dbError.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"].ToString()));
                _response = _response.ErrorResponseResult(_response);
                return _response;
            }
        }

        /// <summary>
        /// Returns molecule data for a SKU; no check is made on the SKU itself.
        /// </summary>
        public ResponseObject GetMoleculeJSON(string sku)
        {
            ResponseObject _response = new ResponseObject();
            try
            {
                // init props
                _response.IsValid = true;
                _response.WithErrors = false;
                _response.Messages = new List<string> { "OK0001" };
                string JSONResponse = "";

                // A null or empty sku is passed to the business layer as received, and an empty
                // answer becomes INF0001.
                JSONResponse = ProductListings.GetMoleculeJSON(sku);
                if (JSONResponse == null || JSONResponse == "")
                {
                    _response.IsValid = false;
                    _response.Messages = new List<string> { "INF0001" };
                    return _response;
                }

                _response.Parameters = JSONResponse;
                return _response;
            }
            catch (Exception ex)
            {
                ErrorHandler dbError = new ErrorHandler();
                dbError.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"].ToString()));
                _response = _response.ErrorResponseResult(_response);
                return _response;
            }
        }

    }
}
