/*
 * Looks up one product by category, shop, delivery method and SKU through the cart business layer,
 * then, when both combo settings are on and the request carries a CartId header, attaches combo
 * offers fetched for the main SKU and for each attribute SKU. The product (or null) is serialized
 * into the response's Parameters. Combo failures are logged and do not fail the request, while any
 * other failure is logged and turned into an error response.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Activation;
using System.Linq;
using System.Web;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.ServiceModel;
using Lanlanix.BLCart.Product;
using Lanlanix.Shared.Request;
using System.Configuration;
using System.ServiceModel.Web;
using Lanlanix.BLBomba.Product;
using Lanlanix.BLCart.Product.Combos;
using Lanlanix.BLCart.Setting;

namespace WcfLanlanixCart
{
    public partial class Product : IProduct
    {
        /// <summary>
        /// Parsing of the numeric arguments happens inside the outer try, so a non-numeric value or
        /// one out of range (e.g. a category of "40000", which exceeds Int16) ends in the error
        /// response rather than escaping the method.
        /// </summary>
        public ResponseObject GetFullProductBySKU2(string IDProductCategory, string IdShop, string IdDeliveryMethod, string SKU)
        {
            // Created before the try so the catch block can still pass it to ErrorResponseResult.
            ResponseObject responseObject = new ResponseObject();
            try
            {
               
                // Success values are set first and only overwritten when no product is found.
                responseObject.IsValid = true;
                responseObject.WithErrors = false;
                responseObject.Messages = new List<string> { "OK0001" };


                #region header
                // The header may be absent; a null or empty CartId simply skips the combo lookup
                // below.
                string CartId = WebOperationContext.Current.IncomingRequest.Headers["CartId"];
                #endregion

                Lanlanix.BLCart.Product.Product productCart = new Lanlanix.BLCart.Product.Product();
                List<ProductCopy> productsCart = productCart.GetFullProductBySKU2(Int16.Parse(IDProductCategory), Int32.Parse(IdShop), Int32.Parse(IdDeliveryMethod), SKU);
                // Only the first element is used; a null or empty list yields null.
                ProductCopy oProductCart = productsCart == null || ((productsCart != null) && (productsCart.Count() == 0)) ? null : productsCart[0];
                if (oProductCart == null)
                {
                    // Parameters is still assigned at the end, so a not-found response carries a
                    // serialized null product.
                    responseObject.Messages = new List<string> { "INF0001" };
                    responseObject.IsValid = false;
                }
                else
                {
                    // An invalid non-empty CartId makes Guid.Parse throw inside the inner try, so
                    // the product is returned without combos.
                    if (Settings.AllowDokkaCombos && Settings.AllowDetailCombos && CartId != null && CartId != "")
                    {
                        try
                        {
                            List<Combos> combos = new List<Combos>();
                            // Records SKUs that already produced combos, so an attribute SKU equal
                            // to the main SKU, or repeated among attributes, is not queried again.
                            // SKUs that returned nothing are not recorded and can be queried
                            // again.
                            HashSet<string> hashSkusInCombo = new  HashSet<string>();
                            if (oProductCart.ProductAttributes != null && oProductCart.ProductAttributes.Count > 0)
                            {
                                if (!hashSkusInCombo.Contains(SKU))
                                {
                                    var combo = Combos.GetCombosFromDokka(SKU, Settings.DefaultCombosShop, Guid.Parse(CartId), 1);
                                    // Success is detected by a substring match on the raw JSON, so
                                    // only the compact form with no whitespace around the colon
                                    // counts.
                                    if (combo.Contains("\"Ok\":true"))
                                    {
                                        dynamic combosDesearilizado = JsonConvert.DeserializeObject(combo);
                                        // The dynamic Value member is turned back into a JSON
                                        // string so it can be deserialized into typed Combos.
                                        var valorJson = combosDesearilizado.Value.ToString();
                                        var dataCombo = ResponseObject.Deserialize<List<Combos>>(valorJson);
                                        if (dataCombo != null && dataCombo.Count > 0)
                                        {
                                            combos.AddRange(dataCombo);
                                            hashSkusInCombo.Add(SKU);
                                        }
                                    }
                                }
                                #region comboSku
                                // Each non-empty attribute SKU is queried separately, and its
                                // combos are appended to the same list as the main SKU's.
                                foreach (var product in oProductCart.ProductAttributes)
                                {
                                    if (!string.IsNullOrEmpty(product.SKU))
                                    {
                                        if (!hashSkusInCombo.Contains(product.SKU))
                                        {
                                            //Verificar combo por sku original
                                            var comboSku = Combos.GetCombosFromDokka(product.SKU, Settings.DefaultCombosShop, Guid.Parse(CartId), 1);
                                            if (comboSku.Contains("\"Ok\":true"))
                                            {
                                                dynamic comboDesearilizadoSku = JsonConvert.DeserializeObject(comboSku);
                                                var valorJsonSku = comboDesearilizadoSku.Value.ToString();
                                                var dataComboSku = ResponseObject.Deserialize<List<Combos>>(valorJsonSku);

                                                if (dataComboSku != null && dataComboSku.Count > 0)
                                                {
                                                    combos.AddRange(dataComboSku);
                                                    hashSkusInCombo.Add(product.SKU);
                                                }
                                            }
                                        }
                                    }
                                }
                                #endregion

                                // ValidateCombos runs once over the merged list; if nothing was
                                // found, the product's Combos stays as loaded from the business
                                // layer.
                                if (combos.Count > 0)
                                {
                                   
                                    oProductCart.Combos = Combos.ValidateCombos(combos);

                                }
                            }
                            else
                            {
                                // Without attributes only the main SKU is queried, and no
                                // de-duplication set is needed.
                                var comboGeneral = Combos.GetCombosFromDokka(SKU, Settings.DefaultCombosShop, Guid.Parse(CartId), 1);
                                if (comboGeneral.Contains("\"Ok\":true"))
                                {
                                    dynamic comboDesearilizadoGeneral = JsonConvert.DeserializeObject(comboGeneral);
                                    var valorJsonGeneral = comboDesearilizadoGeneral.Value.ToString();
                                    var dataComboGeneral = ResponseObject.Deserialize<List<Combos>>(valorJsonGeneral);

                                    if (dataComboGeneral != null && dataComboGeneral.Count > 0)
                                    {
                                        oProductCart.Combos = Combos.ValidateCombos(dataComboGeneral);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Swallowing the exception here keeps the already loaded product in
                            // the response.
                            new BLEcommerce.Config.Error.ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                        }
                    }
                }
                responseObject.Parameters = ResponseObject.Serialize<ProductCopy>(oProductCart);
                return responseObject;
            }
            catch (Exception ex)
            {
                new BLEcommerce.Config.Error.ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                // Any exception reaching here, including parse errors and lookup failures,
                // replaces the success flags set above.
                responseObject = responseObject.ErrorResponseResult(responseObject);
                return responseObject;
            }
        }
    }
}
