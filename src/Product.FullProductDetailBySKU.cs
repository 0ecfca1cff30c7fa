/*
 * Looks up a product's full detail by SKU through the cart business layer and wraps it in a
 * ResponseObject with a status code. When both combo settings are on and the request carries a
 * CartId header, it calls GetCombosFromDokka for the main SKU and for each distinct attribute SKU,
 * merges the non-empty results, validates them and attaches them to the product. Errors while
 * gathering combos are logged and swallowed, so the product is still returned; any other error is
 * logged and turned into an error response.
 */
using BLEcommerce.Config.Error;
using Lanlanix.BLCart.Product;
using Lanlanix.Shared.Request;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Linq;
using System.ServiceModel.Web;
using Combos = Lanlanix.BLCart.Product.Combos;
using Setting = Lanlanix.BLCart.Setting;

namespace WcfLanlanixCart
{
    public partial class Product: IProduct
    {
        #region Producto
        /// <summary>
        /// The numeric arguments arrive as strings and are parsed inside the try, so non-numeric
        /// input, or a category above 32767 for short.Parse, becomes an error response rather than
        /// an unhandled fault.
        /// </summary>
        public ResponseObject GetFullProductDetailBySKU(string IDProductCategory, string IdShop, string IdDeliveryMethod, string SKU)
        {
            ResponseObject result = new ResponseObject();
            try
            {
                // The result starts as success with OK0001; only the not-found branch or the outer
                // catch changes it.
                result.IsValid = true;
                result.WithErrors = false;
                result.Messages = new List<string> { "OK0001" };
                // A missing CartId header yields null, which later skips combo lookup entirely.
                string cartId = WebOperationContext.Current.IncomingRequest.Headers["CartId"];
                ProductDTO data = new Lanlanix.BLCart.Product.Product().GetFullProductDetailBySKU(short.Parse(IDProductCategory), int.Parse(IdShop), int.Parse(IdDeliveryMethod), SKU);
                // A missing product sets INF0001 and IsValid false, yet execution still reaches
                // the serialization below, so Parameters carries the serialized null.
                if (data == null)
                {
                    result.Messages = new List<string> { "INF0001" };
                    result.IsValid = false;
                }
                else
                {
                    //combos
                    if (Lanlanix.BLCart.Setting.Settings.AllowDokkaCombos && Lanlanix.BLCart.Setting.Settings.AllowDetailCombos)
                    {
                        // This inner try isolates combo failures: any exception here is logged and
                        // the product is returned without the combos.
                        try
                        {
                            // A CartId that is present but not a valid GUID makes Guid.Parse
                            // throw, which lands in the inner catch.
                            if (cartId != null && cartId != "")
                            {
                                //combos del producto
                                List<Combos.Combos> combos = new List<Combos.Combos>();
                                // A SKU is recorded only after its lookup returned at least one
                                // combo, so a SKU whose lookup came back empty or failed is
                                // queried again if it repeats.
                                HashSet<string> skuUsed = new HashSet<string>();
                                if (data.ProductAttributes != null && data.ProductAttributes.Count > 0)
                                {
                                    //el sku del producto principal
                                    if (!skuUsed.Contains(SKU))
                                    {
                                        string mainSkuCombo = Combos.Combos.GetCombosFromDokka(SKU, Lanlanix.BLCart.Setting.Settings.DefaultCombosShop, Guid.Parse(cartId), 1);
                                        // Success is detected by this exact substring in the raw
                                        // reply; any reply without it is ignored for this SKU.
                                        if (mainSkuCombo.Contains("\"Ok\":true"))
                                        {
                                            dynamic com = JsonConvert.DeserializeObject(mainSkuCombo);
                                            // The reply is parsed twice: first as generic JSON,
                                            // then its Value member is turned back into text and
                                            // read as a combo list.
                                            dynamic mainSkuCombos = ResponseObject.Deserialize<List<Combos.Combos>>(com.Value.ToString());
                                            if (mainSkuCombos != null)
                                            {
                                                if (mainSkuCombos.Count > 0)
                                                {
                                                    combos.AddRange(mainSkuCombos);
                                                    skuUsed.Add(SKU);
                                                }
                                            }
                                        }
                                    }
                                    //los skus de los atributos
                                    foreach (ProductAttribute attribute in data.ProductAttributes)
                                    {
                                        // Attributes without a SKU are skipped; one repeating the
                                        // main SKU is skipped only if the main SKU already
                                        // produced combos.
                                        if (!string.IsNullOrEmpty(attribute.SKU))
                                        {
                                            if (!skuUsed.Contains(attribute.SKU))
                                            {
                                                string comboRecord = Combos.Combos.GetCombosFromDokka(attribute.SKU, Lanlanix.BLCart.Setting.Settings.DefaultCombosShop, Guid.Parse(cartId), 1);
                                                if (comboRecord.Contains("\"Ok\":true"))
                                                {
                                                    dynamic com = JsonConvert.DeserializeObject(comboRecord);
                                                    dynamic attributeCombos = ResponseObject.Deserialize<List<Combos.Combos>>(com.Value.ToString());
                                                    if (attributeCombos != null)
                                                    {
                                                        if (attributeCombos.Count > 0)
                                                        {
                                                            combos.AddRange(attributeCombos);
                                                            skuUsed.Add(attribute.SKU);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Validation runs once over the merged list; for example, the
                                    // main SKU giving 2 combos and one attribute giving 3 sends 5
                                    // combos to ValidateCombos. With none, data.Combos is left as
                                    // the business layer set it.
                                    if (combos.Count > 0)
                                    {
                                        //hacer valdiaciones
                                        data.Combos = Combos.Combos.ValidateCombos(combos);
                                    }
                                }
                                else
                                {
                                    //el sku del producto principal
                                    string mainSkuCombo = Combos.Combos.GetCombosFromDokka(SKU, Lanlanix.BLCart.Setting.Settings.DefaultCombosShop, Guid.Parse(cartId), 1);
                                    // Without attributes only the main SKU is queried, and its
                                    // list is validated directly.
                                    if (mainSkuCombo.Contains("\"Ok\":true"))
                                    {
                                        dynamic com = JsonConvert.DeserializeObject(mainSkuCombo);
                                        dynamic mainSkuCombos = ResponseObject.Deserialize<List<Combos.Combos>>(com.Value.ToString());
                                        if (mainSkuCombos != null)
                                        {
                                            if (mainSkuCombos.Count > 0)
                                            {
                                                data.Combos = Combos.Combos.ValidateCombos(mainSkuCombos);

                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // If the IDSourceApp setting is missing or not a valid short, parsing
                            // it throws here, and that exception escapes to the outer catch,
                            // turning the reply into an error response.
                            new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                        }
                    }
                }
                result.Parameters = ResponseObject.Serialize<ProductDTO>(data);
                return result;
            }
            catch (Exception ex)
            {
                // The same setting is parsed again here; if that throws, the exception leaves this
                // method.
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                // The response is replaced by what ErrorResponseResult builds from the current
                // result.
                result = result.ErrorResponseResult(result);
                return result;
            }
        }
        #endregion
    }
}
