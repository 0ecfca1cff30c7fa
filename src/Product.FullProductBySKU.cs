/*
 * Looks up a product by SKU for a given category, shop and delivery method and returns it
 * serialized inside a ResponseObject. When both combo settings are on and the request carries a
 * CartId header, it asks Combos.GetCombosFromDokka for combos of the main SKU and of each
 * attribute SKU, then attaches the validated combos to the product. Errors while fetching combos
 * are logged and the product is still returned; any other error is logged and turns the response
 * into an error result.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Web;
using System.Linq;
using BLEcommerce.Config.Error;
using Lanlanix.BLCart.Menu;
using Lanlanix.BLCart.Product;
using Lanlanix.Shared.Request;
using Lanlanix.BLCart.Setting;
using System.Configuration;
using Lanlanix.BLCart.Catalog;
using Newtonsoft.Json;
using Lanlanix.BLCart.Product.Combos;
using Newtonsoft.Json.Linq;

namespace WcfLanlanixCart
{
    public partial class Product : IProduct
    {
        /// <summary>
        /// The three numeric parameters arrive as strings and are parsed here, so a non-numeric
        /// value throws and ends in the outer catch's error response.
        /// </summary>
        public ResponseObject GetFullProductBySKU(string IDProductCategory, string IdShop, string IdDeliveryMethod, string SKU)
        {
            var response = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                // Starts as a success with code OK0001; only an empty lookup result overrides
                // this.
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // A missing or empty CartId skips combo lookup; a value that is not a Guid makes
                // Guid.Parse throw inside the inner try, so it is only logged.
                var cartId = WebOperationContext.Current.IncomingRequest.Headers["CartId"];
                var products = new Lanlanix.BLCart.Product.Product().GetFullProductBySKU(Int16.Parse(IDProductCategory), Int32.Parse(IdShop), Int32.Parse(IdDeliveryMethod), SKU);
                Lanlanix.BLCart.Product.Product product = null;

                // Only the first matching product is returned.
                if (products != null && products.Count() > 0)
                    product = products[0];

                // With no match, product stays null, so Parameters ends up holding the serialized
                // null alongside INF0001.
                if (products.Count() == 0)
                {
                    response.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    response.IsValid = false;
                }
                else if (Settings.AllowDokkaCombos && Settings.AllowDetailCombos && cartId != null && cartId != "")
                {
                    try
                    {
                        List<Combos> combos = new List<Combos>();
                        // Holds SKUs whose call already yielded combos. A SKU whose call failed or
                        // returned none is not added, so it is requested again if it repeats.
                        HashSet<string> skuSet = new HashSet<string>();

                        if (product.ProductAttributes != null && product.ProductAttributes.Count > 0)
                        {
                            if (!skuSet.Contains(SKU))
                            {
                                var cb = Combos.GetCombosFromDokka(SKU, Settings.DefaultCombosShop, Guid.Parse(cartId), 1);
                                // Success is detected by matching the raw JSON text. The combos
                                // sit under Value, which is turned back into a string and
                                // deserialized as a list.
                                if (cb.Contains("\"Ok\":true"))
                                {
                                    dynamic respu = JsonConvert.DeserializeObject(cb);
                                    var resCombos = ResponseObject.Deserialize<List<Combos>>(respu.Value.ToString());

                                    if (resCombos != null && resCombos.Count > 0)
                                    {
                                        combos.AddRange(resCombos);
                                        skuSet.Add(SKU);
                                    }
                                }
                            }

                            // Attributes without a SKU are skipped. For main SKU A with attributes
                            // A, B, B: if A returned combos, it is not fetched again, and B is
                            // fetched once if its first call returns combos.
                            foreach (var attribute in product.ProductAttributes)
                            {
                                if (!String.IsNullOrEmpty(attribute.SKU))
                                {
                                    if (!skuSet.Contains(attribute.SKU))
                                    {
                                        var cb = Combos.GetCombosFromDokka(attribute.SKU, Settings.DefaultCombosShop, Guid.Parse(cartId), 1);
                                        if (cb.Contains("\"Ok\":true"))
                                        {
                                            dynamic respu = JsonConvert.DeserializeObject(cb);
                                            var resCombos = ResponseObject.Deserialize<List<Combos>>(respu.Value.ToString());

                                            if (resCombos != null && resCombos.Count > 0)
                                            {
                                                combos.AddRange(resCombos);
                                                skuSet.Add(attribute.SKU);
                                            }
                                        }
                                    }
                                }
                            }

                            // ValidateCombos runs once over the combined list of every SKU's
                            // combos.
                            if (combos.Count > 0)
                            {
                                product.Combos = Combos.ValidateCombos(combos);
                            }
                        }
                        else
                        {
                            // A product without attributes only has its own SKU queried.
                            var cb = Combos.GetCombosFromDokka(SKU, Settings.DefaultCombosShop, Guid.Parse(cartId), 1);
                            if (cb.Contains("\"Ok\":true"))
                            {
                                dynamic respu = JsonConvert.DeserializeObject(cb);
                                var resCombos = ResponseObject.Deserialize<List<Combos>>(respu.Value.ToString());
                                if (resCombos != null && resCombos.Count > 0)
                                    product.Combos = Combos.ValidateCombos(resCombos);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // After logging, the response keeps its valid status and the product is
                        // returned with whatever Combos it already had.
                        new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                    }
                }

                response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Product.Product>(product);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                // Builds the error response from the current one, replacing the success defaults
                // set above.
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
    }
}
