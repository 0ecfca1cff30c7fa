/*
 * Implements the cart service operations: card, FAC, PowerTranz and miles checkouts, cart
 * addresses, exchange imports, inventory lookups against an external inventory service, product
 * search, coupons and discounts, surveys and purchase records. Most operations follow one pattern.
 * They build a Lanlanix.Shared.Request.ResponseObject, set IsValid, WithErrors and message codes
 * such as OK0001 or INF0001, hand the work to business-layer types, and put the serialized result
 * in Parameters. Errors caught inside an operation are logged through ErrorHandler under the
 * IDSourceApp setting and turned into a reply by ErrorResponseResult. The class keeps no fields;
 * state passes between calls only through carts, temporary inventory rows and purchase records
 * that the business layer loads and saves by cart id or purchase id. The inventory operations
 * depend on an order of steps: the external answer is stored for the cart before the local
 * inventory result is computed from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using BLEcommerce.Config.Error;
using Lanlanix.Shared;
using Lanlanix.BLCart.Client;
using Lanlanix.BLCart.Cart;
using Lanlanix.BLCart.Cart.Client.ClientAddress;
using Lanlanix.Shared.Request;
using Lanlanix.BLPrilevo.CartProcess;
using Lanlanix.BLPrilevo.Inventory;
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod;
using System.Data;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Implements IPrilevoCart with no fields. Each operation works only from its arguments,
    /// configuration and business-layer calls, so two concurrent calls share nothing in this
    /// object, though they may touch the same cart or purchase records.
    /// </summary>
    public class Prilevo : IPrilevoCart
    {
        #region Container
        /// <summary>
        /// Returns a new, empty SearchInventory without loading anything; the other methods in this
        /// region do the same for their own types.
        /// </summary>
        public Lanlanix.BLPrilevo.Inventory.SearchInventory getSearchInventory()
        {
            return new Lanlanix.BLPrilevo.Inventory.SearchInventory();
        }

        public Lanlanix.BLPrilevo.Inventory.InventoryResponse getInventoryResponse()
        {
            return new Lanlanix.BLPrilevo.Inventory.InventoryResponse();
        }

        public Lanlanix.BLCart.Cart.SatisfactionSurvey getSatisfactionSurvey()
        {
            return new Lanlanix.BLCart.Cart.SatisfactionSurvey();
        }

        public Lanlanix.BLPrilevo.Product.Product getPrilevoProduct()
        {
            return new Lanlanix.BLPrilevo.Product.Product();
        }

        public Lanlanix.BLPrilevo.Exchange.Exchange getPrilevoExchange()
        {
            return new Lanlanix.BLPrilevo.Exchange.Exchange();
        }
        #endregion

        /// <summary>
        /// Completes the 3-D Secure return path of a card checkout. The reply starts invalid and
        /// becomes valid only when CartCheckoutPrilevo.Checkout leaves no messages. The cart is
        /// found by invoice number, not by cart id, so the lookup key comes either from the FAC
        /// redirect response or from the decrypted payment text.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject CartCheckout3DSecure(CartRequest CartInfo)
        {
            var res = new Lanlanix.Shared.Request.ResponseObject();
            res.IsValid = false;
            res.WithErrors = false;
            try
            {
                CartCheckoutPrilevo CartObject = null;
                // Rejects the request only when there is no payment text and UseFAC is not true.
                // An empty PaymentExtraInfo with UseFAC null or false returns CARVAL0001. An empty
                // one with UseFAC true goes on, because that path takes its key from
                // FACRedirect3DSecureResponse instead.
                if (string.IsNullOrEmpty(CartInfo.PaymentExtraInfo) && CartInfo.UseFAC != true)
                {
                    res.IsValid = false;
                    res.Messages = new List<string>() { "CARVAL0001" };
                    return res;
                }

                CreditCard mCredicardLogic = new CreditCard();
                // Messages is created here so the AddRange further down has a list to fill; the
                // early return above sets its own list.
                res.Messages = new List<string>();
                mCredicardLogic.Text = CartInfo.PaymentExtraInfo;
                mCredicardLogic.Key = ConfigurationManager.AppSettings["CredictKey"];
                mCredicardLogic.Decript3dSecure();
                // Chooses the invoice key. With UseFAC true it is
                // FACRedirect3DSecureResponse.OrderID; otherwise it is the InvoiceNumber that
                // Decript3dSecure produced from the payment text using the CredictKey setting.
                // WebWcf is passed as the source app.
                CartObject = Lanlanix.BLCart.Cart.Cart.LoadCartByInvoceNumber<CartCheckoutPrilevo>(CartInfo.UseFAC == true ? CartInfo.FACRedirect3DSecureResponse.OrderID : mCredicardLogic.InvoiceNumber, (short)Lanlanix.Shared.Enums.SourceApp.WebWcf);
                // A missing cart for that invoice becomes an exception. The catch below logs it
                // and returns an error reply, so the caller never sees this text.
                if (CartObject == null)
                    throw new Exception("Payment alredy done");

                // Request options are copied onto the loaded cart before Checkout, so the checkout
                // runs with this request's saved-card, FAC and customer choices. CustomerReference
                // is the client id as text, for example 42 becomes "42".
                CartObject.IsCardToSave = CartInfo.IsCardToSave;
                CartObject.UseSavedCard = CartInfo.UseSavedCard;
                CartObject.IDSavedCard = CartInfo.IDSavedCard;
                CartObject.UseFAC = CartInfo.UseFAC;
                CartObject.FACRedirect3DSecureResponse = CartInfo.FACRedirect3DSecureResponse;
                CartObject.CustomerReference = CartInfo.IdClient.ToString();
                // Clearing Messages first means the AddRange below copies only what this Checkout
                // call produced.
                CartObject.Messages = new List<string>();
                CartObject.CreditCardText = CartInfo.PaymentExtraInfo;
                CartObject.IDSavedCard = CartInfo.IDSavedCard;
                // The outcome of Checkout is read only from CartObject.Messages; an exception from
                // it goes to the catch.
                CartObject.Checkout(true);
                res.Messages.AddRange(CartObject.Messages);
                // Validity is derived from the message count. Zero messages gives IsValid true;
                // one or more gives false while WithErrors stays false. Only the catch path
                // produces an error reply.
                res.IsValid = res.Messages.Count > 0 ? false : true;
                res.WithErrors = false;
                // The cart is serialized into Parameters on both outcomes, so a rejected checkout
                // still returns the cart state together with its codes.
                res.Parameters = Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo>(CartObject);
                return res;
            }
            catch (Exception ex)
            {
                // Logs under the source id read from the IDSourceApp setting, which must parse as
                // a short. ErrorResponseResult then shapes the reply from the current response.
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                res = res.ErrorResponseResult(res);
                return res;
            }
        }

        /// <summary>
        /// Same flow as CartCheckout3DSecure step for step, except that the final call is
        /// FACCheckout. A change to the shared guard, key choice or field copying has to be made in
        /// all three confirmation methods.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject OrderConfirmFAC(CartRequest CartInfo)
        {
            var res = new Lanlanix.Shared.Request.ResponseObject();
            res.IsValid = false;
            res.WithErrors = false;
            try
            {
                CartCheckoutPrilevo CartObject = null;
                // Same guard: only an empty payment text without UseFAC true returns CARVAL0001.
                if (string.IsNullOrEmpty(CartInfo.PaymentExtraInfo) && CartInfo.UseFAC != true)
                {
                    res.IsValid = false;
                    res.Messages = new List<string>() { "CARVAL0001" };
                    return res;
                }

                CreditCard mCredicardLogic = new CreditCard();
                res.Messages = new List<string>();
                mCredicardLogic.Text = CartInfo.PaymentExtraInfo;
                mCredicardLogic.Key = ConfigurationManager.AppSettings["CredictKey"];
                mCredicardLogic.Decript3dSecure();
                // Same key choice: OrderID from the FAC redirect response when UseFAC is true,
                // otherwise the decrypted invoice number.
                CartObject = Lanlanix.BLCart.Cart.Cart.LoadCartByInvoceNumber<CartCheckoutPrilevo>(CartInfo.UseFAC == true ? CartInfo.FACRedirect3DSecureResponse.OrderID : mCredicardLogic.InvoiceNumber, (short)Lanlanix.Shared.Enums.SourceApp.WebWcf);
                
                // No cart for that invoice ends in the catch block and an error reply.
                if (CartObject == null)
                    throw new Exception("Payment alredy done");

                CartObject.IsCardToSave = CartInfo.IsCardToSave;
                CartObject.UseSavedCard = CartInfo.UseSavedCard;
                CartObject.IDSavedCard = CartInfo.IDSavedCard;
                CartObject.UseFAC = CartInfo.UseFAC;
                CartObject.FACRedirect3DSecureResponse = CartInfo.FACRedirect3DSecureResponse;
                CartObject.CustomerReference = CartInfo.IdClient.ToString();
                CartObject.Messages = new List<string>();
                CartObject.CreditCardText = CartInfo.PaymentExtraInfo;
                CartObject.IDSavedCard = CartInfo.IDSavedCard;
                // FACCheckout(true) takes the place of Checkout; its result is read in the same
                // way, through CartObject.Messages.
                CartObject.FACCheckout(true);
                res.Messages.AddRange(CartObject.Messages);
                res.IsValid = res.Messages.Count > 0 ? false : true;
                res.WithErrors = false;

                res.Parameters = Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo>(CartObject);
                return res;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                res = res.ErrorResponseResult(res);
                return res;
            }
        }

        /// <summary>
        /// Third copy of the confirmation flow; it differs only in calling PowerTranzCheckout. The
        /// guard still tests UseFAC, so a request with empty payment text passes it only when
        /// UseFAC is true.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject OrderConfirmPowerTranz(CartRequest CartInfo)
        {
            var res = new Lanlanix.Shared.Request.ResponseObject();
            res.IsValid = false;
            res.WithErrors = false;
            try
            {
                CartCheckoutPrilevo CartObject = null;
                if (string.IsNullOrEmpty(CartInfo.PaymentExtraInfo) && CartInfo.UseFAC != true)
                {
                    res.IsValid = false;
                    res.Messages = new List<string>() { "CARVAL0001" };
                    return res;
                }

                CreditCard mCredicardLogic = new CreditCard();
                res.Messages = new List<string>();
                mCredicardLogic.Text = CartInfo.PaymentExtraInfo;
                mCredicardLogic.Key = ConfigurationManager.AppSettings["CredictKey"];
                mCredicardLogic.Decript3dSecure();
                // Key choice as in the two methods above, so a PowerTranz confirmation without
                // UseFAC true is looked up by the decrypted invoice number.
                CartObject = Lanlanix.BLCart.Cart.Cart.LoadCartByInvoceNumber<CartCheckoutPrilevo>(CartInfo.UseFAC == true ? CartInfo.FACRedirect3DSecureResponse.OrderID : mCredicardLogic.InvoiceNumber, (short)Lanlanix.Shared.Enums.SourceApp.WebWcf);

                if (CartObject == null)
                    throw new Exception("Payment alredy done");

                CartObject.IsCardToSave = CartInfo.IsCardToSave;
                CartObject.UseSavedCard = CartInfo.UseSavedCard;
                CartObject.IDSavedCard = CartInfo.IDSavedCard;
                CartObject.UseFAC = CartInfo.UseFAC;
                CartObject.FACRedirect3DSecureResponse = CartInfo.FACRedirect3DSecureResponse;
                CartObject.CustomerReference = CartInfo.IdClient.ToString();
                CartObject.Messages = new List<string>();
                CartObject.CreditCardText = CartInfo.PaymentExtraInfo;
                CartObject.IDSavedCard = CartInfo.IDSavedCard;
                // PowerTranzCheckout(true) does the payment; the messages it leaves on the cart
                // decide IsValid below.
                CartObject.PowerTranzCheckout(true);
                res.Messages.AddRange(CartObject.Messages);
                res.IsValid = res.Messages.Count > 0 ? false : true;
                res.WithErrors = false;

                // The cart goes back in Parameters whether or not the payment step left messages.
                res.Parameters = Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo>(CartObject);
                return res;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                res = res.ErrorResponseResult(res);
                return res;
            }
        }

        /// <summary>
        /// Checks out a cart identified by IdCart, in a fixed order. The cart is loaded and primed
        /// with the request's payment choices, then validated, then optionally checked for coupon
        /// card BINs, and only then handed to Checkout. Each stage that finds a problem returns
        /// early with IsValid false and its codes.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject CartCheckout(CartRequest CartInfo)
        {
            Lanlanix.Shared.Request.ResponseObject response = new Lanlanix.Shared.Request.ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;

            try
            {
                // Unlike the 3-D Secure handlers, this loads by cart id, and a null result is
                // answered below with CARVAL0001 instead of an exception.
                CartCheckoutPrilevo CartObject = Lanlanix.BLCart.Cart.Cart.LoadCartById<CartCheckoutPrilevo>(CartInfo.IdCart);
                if (CartObject != null)
                {
                    // SetNotDifferentPrice and IsValid = true run before ValidateCart, so
                    // validation starts from the state these two set.
                    CartObject.SetNotDifferentPrice();
                    CartObject.IsValid = true;
                    CartObject.IsCardToSave = CartInfo.IsCardToSave;
                    CartObject.UseSavedCard = CartInfo.UseSavedCard;
                    CartObject.IDSavedCard = CartInfo.IDSavedCard;
                    CartObject.UseFAC = CartInfo.UseFAC;
                    CartObject.IsAMEX = CartInfo.IsAMEX; //ecommerce: AMEX
                    CartObject.FACRedirect3DSecureResponse = CartInfo.FACRedirect3DSecureResponse;
                    CartObject.CustomerReference = CartInfo.IdClient.ToString();
                    // The raw payment text is stored on the cart as received; this method does not
                    // decrypt it.
                    CartObject.CreditCardText = CartInfo.PaymentExtraInfo;
                    //-------------PurchaseOnBehalf-------------------
                    CartObject.PurchaseInfo.OnBehalf = CartInfo.PurchaseOnBehalf;
                    //-------------PurchaseOnBehalf-------------------
                    CartObject.Messages = new List<string>();
                }

                // Checked after the priming block, which is skipped when the cart is null; the
                // caller then gets CARVAL0001.
                if (CartObject == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }

                // ValidateCart codes are merged into the reply, and CARTADDVAL0001 alone does not
                // stop checkout. For example, ["CARTADDVAL0001"] becomes empty and checkout goes
                // on, while ["CARTADDVAL0001", "X"] leaves ["X"] and returns. Single expects one
                // occurrence; if the code came twice it would throw and the catch would answer.
                response.Messages.AddRange(CartObject.ValidateCart());
                if (response.Messages.Any(a => a == "CARTADDVAL0001"))
                {
                    string msg = response.Messages.Single(r => r == "CARTADDVAL0001");
                    response.Messages.Remove(msg);
                }

                // Any code left after that removal stops the checkout with IsValid false.
                if (response.Messages.Count > 0)
                {
                    response.IsValid = false;
                    return response;
                }

                // Runs only when the ValidateBinsCoupons setting is exactly the string "True" and
                // the cart carries at least one gift certificate coupon. The compare is
                // case-sensitive, so "true" leaves the check off.
                if (Lanlanix.BLCart.Setting.Settings.ValidateBinsCoupons == "True" && CartObject.PurchaseInfo.GiftCertificateCouponList != null && CartObject.PurchaseInfo.GiftCertificateCouponList.Count > 0)
                {
                    // A non-empty string from ValidateCardBinCouponsTOKEN becomes the only
                    // message. IsValid keeps its initial false and the cart is still serialized.
                    // Null or empty means the coupons pass.
                    string resultvalidateCardBinCouponsTOKEN = CartObject.ValidateCardBinCouponsTOKEN(CartInfo.IdCart);
                    if (resultvalidateCardBinCouponsTOKEN != null && resultvalidateCardBinCouponsTOKEN != "")
                    {
                        response.Messages = new List<string>() { resultvalidateCardBinCouponsTOKEN };
                        response.Parameters = Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo>(CartObject);
                        return response;
                    }
                }

                // Checkout(true) runs only after every earlier gate has passed; its own codes then
                // decide IsValid.
                CartObject.Checkout(true);
                response.Messages.AddRange(CartObject.Messages);
                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.WithErrors = false;

                response.Parameters = Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo>(CartObject);
                return response;
            }
            catch (Exception ex)
            {
                // Any exception from loading, validation or checkout is logged and answered
                // through ErrorResponseResult.
                ErrorHandler eh = new ErrorHandler();
                eh.ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Pays a cart with miles. The encrypted PaymentExtraInfo must decrypt to comma-separated
        /// fields giving msisdn, otp and milesBalance, in that order. After the same load and
        /// validation steps as CartCheckout, the purchase total converted to miles is compared with
        /// that balance. The BIN coupon check and the miles checkout run only after that comparison
        /// passes.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject MilesPaymentCheckout(CartRequest CartInfo)
        {
            Lanlanix.Shared.Request.ResponseObject response = new Lanlanix.Shared.Request.ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            // These stay empty until decryption succeeds, and they are filled before the cart is
            // loaded.
            string msisdn = "";
            string otp = "";
            string milesBalance = "";

            try
            {
                // Empty payment text is rejected with LFMCART001 before any decryption runs.
                if (!string.IsNullOrEmpty(CartInfo.PaymentExtraInfo))
                {
                    // mDecrypt is called with true and the CredictKey setting, and the plain text
                    // is split on commas. For example, "a,b,750" gives msisdn "a", otp "b" and
                    // milesBalance "750"; a fourth field would be ignored.
                    string[] data = Lanlanix.Shared.Utilities.Encrypt.Encrypt.mDecrypt(CartInfo.PaymentExtraInfo, true, ConfigurationManager.AppSettings["CredictKey"]).Split(',');

                    // Fewer than three fields returns LFMCART002; for example, "a,b" yields two.
                    if (data.Count() < 3)
                    {
                        response.IsValid = false;
                        response.Messages = new List<string>() { "LFMCART002" };
                        return response;
                    }

                    msisdn = data[0];
                    otp = data[1];
                    milesBalance = data[2];
                }
                else
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "LFMCART001" };
                    return response;
                }

                // Priming here sets only validity, customer reference, payment text and OnBehalf;
                // the card, FAC and AMEX fields that CartCheckout copies are not set.
                CartCheckoutPrilevo CartObject = Lanlanix.BLCart.Cart.Cart.LoadCartById<CartCheckoutPrilevo>(CartInfo.IdCart);
                if (CartObject != null)
                {
                    CartObject.SetNotDifferentPrice();
                    CartObject.IsValid = true;
                    CartObject.CustomerReference = CartInfo.IdClient.ToString();
                    CartObject.CreditCardText = CartInfo.PaymentExtraInfo;
                    //-------------PurchaseOnBehalf-------------------
                    CartObject.PurchaseInfo.OnBehalf = CartInfo.PurchaseOnBehalf;
                    //-------------PurchaseOnBehalf-------------------
                    CartObject.Messages = new List<string>();
                }

                // A cart id with no cart returns CARVAL0001.
                if (CartObject == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }

                // Same validation rule as CartCheckout: CARTADDVAL0001 is dropped, and any other
                // code returns the reply invalid.
                response.Messages.AddRange(CartObject.ValidateCart());
                if (response.Messages.Any(a => a == "CARTADDVAL0001"))
                {
                    string msg = response.Messages.Single(r => r == "CARTADDVAL0001");
                    response.Messages.Remove(msg);
                }

                if (response.Messages.Count > 0)
                {
                    response.IsValid = false;
                    return response;
                }

                // The converted total must not exceed the decrypted balance. If
                // ConvertPurchaseAmountToMiles gives 1200 and milesBalance is "1000", LFMCART003
                // is returned; 1000 against "1000" passes. A balance that is not an integer makes
                // int.Parse throw, and the catch answers.
                if (CartCheckoutPrilevo.ConvertPurchaseAmountToMiles(CartObject.PurchaseInfo.TotalWithDiscount) > int.Parse(milesBalance))
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "LFMCART003" };
                    return response;
                }

                // The BIN coupon gate is the same as in CartCheckout and runs after the miles
                // check.
                if (Lanlanix.BLCart.Setting.Settings.ValidateBinsCoupons == "True" && CartObject.PurchaseInfo.GiftCertificateCouponList != null && CartObject.PurchaseInfo.GiftCertificateCouponList.Count > 0)
                {
                    string messageResponse = CartObject.ValidateCardBinCouponsTOKEN(CartInfo.IdCart);
                    if (messageResponse != null && messageResponse != "")
                    {
                        response.Messages = new List<string>() { messageResponse };
                        response.Parameters = Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo>(CartObject);
                        return response;
                    }
                }
                
                // The msisdn and otp from the decrypted text go to MilesPaymentCheckoutProcess;
                // the balance is used only for the check above.
                CartObject.MilesPaymentCheckoutProcess(true, msisdn, otp);
                response.Messages.AddRange(CartObject.Messages);
                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.WithErrors = false;

                response.Parameters = Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo>(CartObject);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler();
                eh.ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Adds or replaces an address on the cart identified by IdCart and returns the stored
        /// address. Success is whatever AddReplaceClientAddress reports. The cart's messages are
        /// copied in either case, but the address is serialized only on success.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject AddAddressToCart(CartRequest CartAddress)
        {
            Lanlanix.Shared.Request.ResponseObject response = new Lanlanix.Shared.Request.ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;

            try
            {
                CartCheckoutPrilevo CartObject = Lanlanix.BLCart.Cart.Cart.LoadCartById<CartCheckoutPrilevo>(CartAddress.IdCart);
                if (CartObject == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                
                int idDeliveryArea = CartAddress.Address.IdDeliveryArea == null ? 0 : CartAddress.Address.IdDeliveryArea.Value;
                // The request's IdClient is overwritten with the cart owner's id, so any client id
                // the caller sent is replaced.
                CartAddress.IdClient = CartObject.Client.IdClient;
                if (CartObject.AddReplaceClientAddress(CartAddress.Address))
                    response.IsValid = true;
                else
                    response.IsValid = false;

                // Messages are copied even when IsValid is true, so a valid reply may still carry
                // codes from the cart.
                response.Messages.AddRange(CartObject.Messages);
                if (response.IsValid)
                    response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Client.ClientAddress.CartAddress>(CartObject.AddedAddress);

                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler();
                eh.ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Returns Encryption.DecryptData applied to the fixed literal below; the method takes no
        /// arguments.
        /// </summary>
        public string Decrypt()
        {
            return Lanlanix.BLCart.Setting.Encryption.DecryptData("<encrypted-value>");
        }

        /// <summary>
        /// Returns Encryption.EncryptData applied to the fixed literal below; it takes no
        /// arguments.
        /// </summary>
        public string Encrypt()
        {
            return Lanlanix.BLCart.Setting.Encryption.EncryptData("<password>");
        }

        /// <summary>
        /// Imports exchange definitions sent as Base64 text. The decoded text is read as a
        /// DataTable whose column names must match the strings used below. Rows are matched on
        /// Code: an existing exchange is updated and a new code is inserted. Everything is written
        /// by one SaveChanges call, followed by ProcessExchanges when anything was saved.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetExchanges(string request)
        {
            var response = new Lanlanix.Shared.Request.ResponseObject();
            // resUpdate keeps the count from SaveChanges; it decides both whether ProcessExchanges
            // runs and what the reply says.
            int resUpdate = 0;
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                DataTable canjes = new DataTable();
                // Decodes, then deserializes. Invalid Base64 or text that is not a table throws
                // and ends in the catch with nothing saved.
                request = Lanlanix.BLCart.Setting.Settings.Base64Decode(request);
                canjes = ResponseObject.Deserialize<DataTable>(request);
                // One context serves the whole batch, so all lookups and changes go through it and
                // are written together at SaveChanges.
                using (Lanlanix.BLPrilevo.Model.PELNEVOCartEntities Core = new Lanlanix.BLPrilevo.Model.PELNEVOCartEntities())
                {
                    foreach (DataRow item in canjes.Rows)
                    {
                        // Cells are read with ToString, so a DBNull cell gives an empty string.
                        // The date and stage parses below then throw, and the whole call fails
                        // before anything is saved.
                        string Laboratory = item["Laboratorio"].ToString();
                        string Code = item["Codigo"].ToString();
                        string Description = item["Descripcion"].ToString();
                        string CustomerMessage = item["Mensaje cliente"].ToString();
                        string StartDate = item["FechaInicio"].ToString();
                        string EndDate = item["FechaFinal"].ToString();
                        string Stage = item["Escenario"].ToString();

                        // An existing code is updated field by field and stamped with the current
                        // time and the WCF prog and user ids; Code is written back with the same
                        // value.
                        if (Core.Exchanges.Any(a => a.Code == Code))
                        {
                            var c = Core.Exchanges.Where(a => a.Code == Code).FirstOrDefault();
                            c.Laboratory = Laboratory;
                            c.Code = Code;
                            c.Description = Description;
                            c.CustomerMessage = CustomerMessage;
                            // DateTime.Parse and int.Parse use the server's current culture, so
                            // date strings must be in a format that culture accepts.
                            c.StartDate = DateTime.Parse(StartDate);
                            c.EndDate = DateTime.Parse(EndDate);
                            c.Stage = int.Parse(Stage);
                            c.UpdateDate = DateTime.Now;
                            c.UpdateProgId = "WCF";
                            c.UpdateUserId = "WCF";
                        }
                        else
                        {
                            // A new code is inserted with creation audit fields set to the current
                            // time and FSV ids, while the update branch uses WCF ids.
                            Lanlanix.BLPrilevo.Model.Exchange exchange = new Lanlanix.BLPrilevo.Model.Exchange()
                            {
                                Laboratory = Laboratory,
                                Code = Code,
                                Description = Description,
                                CustomerMessage = CustomerMessage,
                                StartDate = DateTime.Parse(StartDate),
                                EndDate = DateTime.Parse(EndDate),
                                Stage = int.Parse(Stage),
                                CreateDate = DateTime.Now,
                                CreateProgId = "FSV",
                                CreateUserId = "FSV"
                            };
                            Core.Exchanges.Add(exchange);
                        }
                    }

                    // Writes the whole batch at once. ProcessExchanges runs only when the count is
                    // positive: a batch that produced 3 changes triggers it, while 0 skips it.
                    resUpdate = Core.SaveChanges();
                    if (resUpdate > 0)
                    {
                        Core.ProcessExchanges();
                    }
                }

                // Zero saved changes turns the reply into INF0001 with IsValid false.
                if (resUpdate == 0)
                {
                    response.Messages = new List<string>() { "INF0001" };
                    response.IsValid = false;
                }
                // Parameters is the serialized bool resUpdate > 0, so it is false exactly when
                // INF0001 was set above.
                response.Parameters = ResponseObject.Serialize<bool>(resUpdate > 0 ? true : false);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler();
                eh.ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Same upsert as GetExchanges, but the table arrives already deserialized, so no Base64
        /// step runs. New rows here get no creation time or creation ids; only updates are stamped.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetExchangesII(DataTable request)
        {
            var response = new Lanlanix.Shared.Request.ResponseObject();
            int resUpdate = 0;
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                using (Lanlanix.BLPrilevo.Model.PELNEVOCartEntities Core = new Lanlanix.BLPrilevo.Model.PELNEVOCartEntities())
                {
                    // Column names must match exactly, including the space in "Mensaje cliente". A
                    // missing column makes the DataRow indexer throw, and the catch returns an
                    // error reply.
                    foreach (DataRow item in request.Rows)
                    {
                        string Laboratory = item["Laboratorio"].ToString();
                        string Code = item["Codigo"].ToString();
                        string Description = item["Descripcion"].ToString();
                        string CustomerMessage = item["Mensaje cliente"].ToString();
                        string StartDate = item["FechaInicio"].ToString();
                        string EndDate = item["FechaFinal"].ToString();
                        string Stage = item["Escenario"].ToString();

                        // Matches on Code as GetExchanges does; updates are stamped with WCF ids
                        // and the current time.
                        if (Core.Exchanges.Any(a => a.Code == Code))
                        {
                            var c = Core.Exchanges.Where(a => a.Code == Code).FirstOrDefault();
                            c.Laboratory = Laboratory;
                            c.Code = Code;
                            c.Description = Description;
                            c.CustomerMessage = CustomerMessage;
                            c.StartDate = DateTime.Parse(StartDate);
                            c.EndDate = DateTime.Parse(EndDate);
                            c.Stage = int.Parse(Stage);
                            c.UpdateDate = DateTime.Now;
                            c.UpdateProgId = "WCF";
                            c.UpdateUserId = "WCF";
                        }
                        else
                        {
                            // The inserted entity carries only the data fields, without creation
                            // audit values.
                            Lanlanix.BLPrilevo.Model.Exchange exchange = new Lanlanix.BLPrilevo.Model.Exchange()
                            {
                                Laboratory = Laboratory,
                                Code = Code,
                                Description = Description,
                                CustomerMessage = CustomerMessage,
                                StartDate = DateTime.Parse(StartDate),
                                EndDate = DateTime.Parse(EndDate),
                                Stage = int.Parse(Stage)
                            };                            
                            Core.Exchanges.Add(exchange);
                        }
                    }

                    // ProcessExchanges follows only a positive save count; zero gives INF0001
                    // below.
                    resUpdate = Core.SaveChanges();
                    if (resUpdate > 0)
                    {
                        Core.ProcessExchanges();
                    }
                }

                if (resUpdate == 0)
                {
                    response.Messages = new List<string>() { "INF0001" };
                    response.IsValid = false;
                }
                response.Parameters = ResponseObject.Serialize<bool>(resUpdate > 0 ? true : false);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler();
                eh.ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Runs GetExchangesII on a two-row table built in code and reports, as a serialized bool,
        /// whether that call came back valid. The outer Messages stay OK0001 even when the inner
        /// call fails; only Parameters shows the inner outcome.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject TestExchange()
        {
            var response = new Lanlanix.Shared.Request.ResponseObject();
            int resUpdate = 0;
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                // A table named Canjes with the seven columns GetExchangesII reads. Columns.Add
                // with only a name makes string columns, so every cell is text.
                DataTable request = new DataTable() { TableName = "Canjes" };
                request.Clear();
                request.Columns.Add("Laboratorio");
                request.Columns.Add("Codigo");
                request.Columns.Add("Descripcion");
                request.Columns.Add("Mensaje cliente");
                request.Columns.Add("FechaInicio");
                request.Columns.Add("FechaFinal");
                request.Columns.Add("Escenario");

                // Codes are stored as text, so "02" keeps its leading zero and matches only an
                // exchange whose Code is "02".
                DataRow ERow = request.NewRow();
                ERow["Laboratorio"] = "test wcf";
                ERow["Descripcion"] = "test wcf";
                ERow["Mensaje cliente"] = "500";
                ERow["FechaInicio"] = "2019-07-24 00:00:00.000";
                ERow["FechaFinal"] = "2019-08-24 00:00:00.000";
                ERow["Codigo"] = "1";
                ERow["Escenario"] = "1";
                request.Rows.Add(ERow);


                DataRow ERow2 = request.NewRow();
                ERow2["Laboratorio"] = "test wcfII";
                ERow2["Descripcion"] = "test wcfII";
                ERow2["Mensaje cliente"] = "500";
                ERow2["FechaInicio"] = "2019-07-24 00:00:00.000";
                ERow2["FechaFinal"] = "2019-08-24 00:00:00.000";
                ERow2["Codigo"] = "02";
                ERow2["Escenario"] = "1";
                request.Rows.Add(ERow2);

                // The rows go through the same upsert, save and ProcessExchanges step as a real
                // import, so calling this writes them to the exchange store.
                var req = GetExchangesII(request);
                // An invalid inner reply, including INF0001 for zero changes, maps to 0 and
                // therefore to false.
                resUpdate = req.IsValid ? 1 : 0;

                var jt = DataTableToJsonObj(request);
                var ll = ResponseObject.Serialize<DataTable>(request);


                response.Parameters = ResponseObject.Serialize<bool>(resUpdate > 0 ? true : false);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler();
                eh.ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Builds a JSON array from the first table of a DataSet merged from dt, one object per
        /// row, with every cell written as a JSON string through JsonConvert.ToString. For example,
        /// columns Codigo and Escenario with one row ("1", "1") give
        /// [{"Codigo":"1","Escenario":"1"}]. A table with no rows returns null, not "[]".
        /// </summary>
        public string DataTableToJsonObj(DataTable dt)
        {
            // Merge copies dt's schema and rows into the new DataSet, so Tables[0] below is that
            // copy.
            DataSet ds = new DataSet();
            ds.Merge(dt);
            StringBuilder JsonString = new StringBuilder();
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                JsonString.Append("[");
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    JsonString.Append("{");
                    for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                    {
                        // Column names are written as they are, without escaping. A comma follows
                        // every property except the last.
                        if (j < ds.Tables[0].Columns.Count - 1)
                        {
                            // Values go through ToString first, so numbers and dates come out as
                            // quoted strings and DBNull as "".
                            JsonString.Append("\"" + ds.Tables[0].Columns[j].ColumnName.ToString() + "\":" + JsonConvert.ToString(ds.Tables[0].Rows[i][j].ToString()) + ",");
                        }
                        else if (j == ds.Tables[0].Columns.Count - 1)
                        {
                            JsonString.Append("\"" + ds.Tables[0].Columns[j].ColumnName.ToString() + "\":" + JsonConvert.ToString(ds.Tables[0].Rows[i][j].ToString()));
                        }
                    }

                    // Objects are separated by commas, and the last row closes without one.
                    if (i == ds.Tables[0].Rows.Count - 1)
                    {
                        JsonString.Append("}");
                    }
                    else
                    {
                        JsonString.Append("},");
                    }
                }
                JsonString.Append("]");
                return JsonString.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every exchange from Exchange.GetAllExchanges. An empty list is reported as
        /// INF0001 with IsValid false, yet the empty list is still serialized into Parameters.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetAllExchanges()
        {
            Lanlanix.Shared.Request.ResponseObject response = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };
                List<Lanlanix.BLPrilevo.Exchange.Exchange> exchanges = Lanlanix.BLPrilevo.Exchange.Exchange.GetAllExchanges();
                if (exchanges.Count <= 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.Exchange.Exchange>>(exchanges);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler();
                eh.ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Same pattern for redemption rules looked up by sku. An empty result means INF0001 and
        /// IsValid false, and the list is serialized either way.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetRedemptionRules(string sku)
        {
            Lanlanix.Shared.Request.ResponseObject response = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };
                List<Lanlanix.BLPrilevo.Exchange.RedemptionRule> redemptionRules = Lanlanix.BLPrilevo.Exchange.RedemptionRule.GetRedemptionRules(sku);
                if (redemptionRules.Count <= 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.Exchange.RedemptionRule>>(redemptionRules);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler();
                eh.ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Static helper that forwards obj as the body of a POST to the
        /// Clients.svc/SearchClientAddress path through Settings.CallPostServiceMethod and returns
        /// that reply unchanged. It has no catch, so failures reach the caller as exceptions.
        /// </summary>
        public static ResponseObject SearchClientAddress(string obj)
        {
            string query = "Clients.svc/SearchClientAddress";
            return Lanlanix.BLCart.Setting.Settings.CallPostServiceMethod(obj, query);
        }

        /// <summary>
        /// Looks up stock for the cart's SKUs and returns inventory per product. The steps run in
        /// order. First it queries the external inventory service and replaces the cart's temporary
        /// data with the answer. For delivery method 2 it can record distances to candidate shops.
        /// It then computes the result with GetProductInventory and tries to apply combos. A
        /// failure in the service or distance steps ends the call with a code; a failure in the
        /// combo step is only logged.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetProductsInventory(Lanlanix.BLPrilevo.Inventory.SearchInventory request)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            // google and listElements collect the distance results across the shop loop below.
            Lanlanix.BLPrilevo.Inventory.GoogleApiResponse google = new Lanlanix.BLPrilevo.Inventory.GoogleApiResponse();
            List<Lanlanix.BLPrilevo.Inventory.GoogleApiElement> listElements = new List<Lanlanix.BLPrilevo.Inventory.GoogleApiElement>();

            string res = "";

            try
            {
                resultResponse.WithErrors = false;
                resultResponse.IsValid = true;
                resultResponse.Messages = new List<string>() { "OK0001" };

                // IDCart must be a valid GUID. Otherwise Guid.Parse throws, and the outer catch
                // answers with an error and deletes the cart's product inventory.
                Guid IDCart = Guid.Parse(request.IDCart);

                srf_inventory.ResponseObject response = new srf_inventory.ResponseObject();

                #region KDKinventory

                #region KDK inventory Request
                // The criterion value is request.Skus followed directly by the text from
                // GetBoxInventorySkus, with no separator added here. The criterion's separator
                // field is a comma.
                string skusboxs = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetBoxInventorySkus(request.Skus);
                srf_inventory.InventarioClient cliet = new srf_inventory.InventarioClient();
                // The criterion is serialized here and serialized again as a string when passed to
                // GetDokkaInventory, so the inventory call receives a JSON string that contains
                // the criterion JSON.
                string cri = Lanlanix.Shared.Request.ResponseObject.Serialize<srf_inventory.Criterio>(new srf_inventory.Criterio() { Separador = ",", Valor = request.Skus + skusboxs });
                #endregion
                // A failed call is logged twice, once wrapped with the criterion text and once as
                // raised. A message containing "timed out" or "timeout" returns at once with
                // CODETIMEOUT0001. Any other failure leaves res empty and falls to the INF0001
                // branch below.
                try
                {
                    res = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetDokkaInventory(Lanlanix.Shared.Request.ResponseObject.Serialize<string>(cri));
                }
                catch (Exception e)
                {
                    Exception ee = new Exception("error al llamar servicio INVENT BUS: " + cri, e);
                    ErrorHandler eh = new ErrorHandler();
                    eh.ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                    new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                    if (e.Message.Contains("timed out") || e.Message.Contains("timeout"))
                    {
                        resultResponse.Messages = new List<string>() { "CODETIMEOUT0001" };
                        resultResponse.IsValid = false;
                        return resultResponse;
                    }
                }

                // Only a non-empty answer is processed; empty or null goes to the INF0001 branch.
                if (res != "" && res != null)
                {
                    #region process response

                    // The answer is deserialized, then DeleteTempData runs for the cart before
                    // SaveDokkaResponse stores response.Value; keep this clear-then-save order. If
                    // saving reports false, the call ends with INF0001.
                    response = ResponseObject.Deserialize<srf_inventory.ResponseObject>(res);
                    Lanlanix.BLPrilevo.Inventory.InventoryResponse.DeleteTempData(Guid.Parse(request.IDCart));
                    if (!Lanlanix.BLPrilevo.Inventory.InventoryResponse.SaveDokkaResponse(request.IDCart, response.Value.ToString()))
                    {
                        resultResponse.IsValid = false;
                        resultResponse.Messages = new List<string>() { "INF0001" }; 
                        return resultResponse;
                    }
                        

                    #region Matrix Distance
                    // Distances are gathered only when AllowDistanceMatrix is on and the delivery
                    // method id is 2. Other methods go straight to the inventory computation.
                    if (Lanlanix.BLCart.Setting.Settings.AllowDistanceMatrix)
                    {
                        try
                        {
                            if (request.IDDeliveryMethod == 2)
                            {
                                // Shop points without a URL are dropped before any request, and ii
                                // then indexes this filtered list. For example, points A (URL), B
                                // (empty) and C (URL) become [A, C]; two requests run, and the
                                // rows get aliases A and C in that order.
                                List<Lanlanix.BLPrilevo.Inventory.InventoryShopsResponse> shopPoints = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetInventoryShopsPoints(request.IDCart, request.IDAddress);
                                int ii = 0;
                                if (shopPoints != null && shopPoints.Count > 0)
                                {
                                    shopPoints = shopPoints.Where(a => a.URL != null && a.URL != "").ToList();
                                    foreach (var shopAlias in shopPoints)
                                    {
                                        // These ServicePointManager settings are process-wide, and
                                        // they are set again before every request in the loop.
                                        ServicePointManager.Expect100Continue = true;
                                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                                        // Each URL is fetched with a GET, and the body is read as
                                        // a GoogleApiResponse; only rows[0].elements[0] is kept. A
                                        // response with no rows or elements throws, and the catch
                                        // below ends the whole call.
                                        using (WebResponse wr = ((HttpWebRequest)WebRequest.Create(shopAlias.URL)).GetResponse())
                                        using (System.IO.StreamReader reader = new System.IO.StreamReader(wr.GetResponseStream()))
                                            google = ResponseObject.Deserialize<Lanlanix.BLPrilevo.Inventory.GoogleApiResponse>(reader.ReadToEnd());
                                        listElements.Add(google.rows[0].elements[0]);
                                    }

                                    // The rows are saved in one SaveChanges only after all
                                    // requests succeed, so one failed request saves none of the
                                    // distances. Matching listElements to shopPoints by ii relies
                                    // on exactly one element being added per filtered shop, in the
                                    // same order.
                                    using (Lanlanix.BLPrilevo.Model.PELNEVOCartEntities Core = new Lanlanix.BLPrilevo.Model.PELNEVOCartEntities())
                                    {
                                        foreach (var item in listElements)
                                        {
                                            var Shop = new Lanlanix.BLPrilevo.Model.TempShopInventory()
                                            {
                                                Alias = shopPoints[ii].Alias,
                                                DistanceText = item.distance.text,
                                                Distance = item.distance.value,
                                                Duration = item.duration.text,
                                                IDCart = request.IDCart,
                                                CreateDate = DateTime.Now,
                                                CreateProgId = "SERVICE",
                                                CreateUserId = "SERVICE"
                                            };
                                            Core.TempShopInventories.Add(Shop);
                                            ii++;
                                        }
                                        Core.SaveChanges();
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Any failure in the distance step ends the call with IsValid false
                            // and INF0001, or CODETIMEOUT0001 when the message mentions a timeout.
                            // The temporary inventory saved above is left in place.
                            resultResponse.IsValid = false;
                            resultResponse.Messages = new List<string>() { "INF0001" };
                            Exception ee = new Exception("Error al llamar api google |  " + Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLPrilevo.Inventory.SearchInventory>(request), null);
                            new ErrorHandler().ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                            new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                            if (e.Message.Contains("timed out") || e.Message.Contains("timeout"))
                            {
                                resultResponse.Messages = new List<string>() { "CODETIMEOUT0001" };
                            }
                            return resultResponse;
                        }
                    }
                    #endregion

                    // Computes product inventory from the saved data, shop, address, delivery
                    // method, SKUs and quantities. An empty list is reported as INF0001 but is
                    // still serialized below.
                    List<InventoryResponse> resInv = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetProductInventory(request.IDShop, request.IDAddress, request.IDDeliveryMethod, request.Skus, request.Quantities, request.IDCart);
                    if (resInv.Count == 0)
                    {
                        resultResponse.IsValid = false;
                        resultResponse.Messages = new List<string>() { "INF0001" };
                    }
                    else
                    {
                        if (resInv != null)
                        {
                            // The combo step runs only when some product has inventory details,
                            // AllowDokkaCombos is on, and the freshly loaded cart has products
                            // marked IsItForCombo.
                            if (resInv.Any(a => a.InventoryDetailList != null && a.InventoryDetailList.Count > 0))
                            {
                                try
                                {
                                    List<Lanlanix.BLPrilevo.Inventory.InventoryResponse> resInventory = resInv.Where(a => a.InventoryDetailList != null && a.InventoryDetailList.Count > 0).ToList();
                                    Lanlanix.BLCart.Cart.Cart temp = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(IDCart);
                                    if (temp != null && Lanlanix.BLCart.Setting.Settings.AllowDokkaCombos)
                                    {
                                        if (temp.ProductQueue.Any(a => a.IsItForCombo == true))
                                        {
                                            // The combo shop is the ShopCode of the first detail
                                            // of the first product that has details, and every
                                            // combo product is checked against that one shop.
                                            string ShopCodeUsed = resInventory[0].InventoryDetailList[0].ShopCode;

                                            foreach (var itemComb in temp.ProductQueue.Where(z => z.IsItForCombo == true))
                                            {
                                                // The combo SKU is Sku3 of the first selected
                                                // attribute when the product has any attributes,
                                                // otherwise its own Sku.
                                                string skuCombo = (itemComb.SelectedAttributes != null && itemComb.SelectedAttributes.Count > 0) ? itemComb.SelectedAttributes[0].Sku3 : itemComb.Sku;

                                                if (Lanlanix.BLCart.Product.Combos.Combos.ValidateAddressProduct(skuCombo, IDCart))
                                                {
                                                    var Combo = Lanlanix.BLCart.Product.Combos.Combos.GetCombosFromDokka(skuCombo, ShopCodeUsed, IDCart, null);
                                                    // Success is detected by the literal text "Ok":true
                                                    // in the returned string, with no space after the
                                                    // colon. Any other form counts as not OK, and the
                                                    // combo is skipped.
                                                    if (Combo.Contains("\"Ok\":true"))
                                                    {
                                                        Lanlanix.BLCart.Product.Combos.Combos.ProcessExternalCombos(skuCombo, request.IDCart, itemComb.IdCombo);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Combo problems are logged and swallowed, so the inventory
                                    // result is still returned as valid.
                                    new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                                }
                            }


                        }

                    }

                    // Parameters carries the inventory list on every path that reaches here,
                    // including the empty one.
                    resultResponse.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.Inventory.InventoryResponse>>(resInv);
                    #endregion
                }
                else
                {

                    // Reached when the service gave no answer. response is then still the empty
                    // object created above, so the logged Messages text comes from that default
                    // object.
                    resultResponse.IsValid = false;
                    resultResponse.Messages = new List<string>() { "INF0001" };
                    var ok = ResponseObject.Deserialize<List<WcfLanlanixCart.srf_inventory.Message>>(Convert.ToString(response.Messages));
                    Exception e = new Exception("Error al obtener inventario |  " + Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLPrilevo.Inventory.SearchInventory>(request) + " |  " + Convert.ToString(response.Messages), null);
                    new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                }

                #endregion

                

                return resultResponse;
            }
            catch (Exception e)
            {
                // Any other exception is logged with the serialized request and answered through
                // ErrorResponseResult, and the cart's product inventory is deleted. A timeout
                // message then replaces the codes with CODETIMEOUT0001.
                Exception ee = new Exception("Error al obtener inventario |  " + Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLPrilevo.Inventory.SearchInventory>(request), null);
                new ErrorHandler().ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);

                Lanlanix.BLPrilevo.Inventory.InventoryResponse.DeleteProductInventotyByIDCart(request.IDCart);
                if (e.Message.Contains("timed out") || e.Message.Contains("timeout"))
                {
                    resultResponse.Messages = new List<string>() { "CODETIMEOUT0001" };
                }

                return resultResponse;
            }
        }

        /// <summary>
        /// JSON-based counterpart of GetProductsInventory. The service request is built by
        /// GetDokkaInventoryRequest from the cart and SKUs and sent through GetInventoryByChain,
        /// and the final computation uses request.ProductsJson. It adds a CODE503001 reply for an
        /// unavailable service and marks products whose combo cannot be applied.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetProductInventoryJSON(Lanlanix.BLPrilevo.Inventory.SearchInventory request)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            Lanlanix.BLPrilevo.Inventory.GoogleApiResponse google = new Lanlanix.BLPrilevo.Inventory.GoogleApiResponse();
            List<Lanlanix.BLPrilevo.Inventory.GoogleApiElement> listElements = new List<Lanlanix.BLPrilevo.Inventory.GoogleApiElement>();
            string response = "";

            try
            {
                resultResponse.WithErrors = false;
                resultResponse.IsValid = true;
                resultResponse.Messages = new List<string>() { "OK0001" };

                Guid IDCart = Guid.Parse(request.IDCart);

                srf_inventory.ResponseObject respDokka = new srf_inventory.ResponseObject();

                #region KDKinventory

                #region KDK inventory Request

                // Unlike GetProductsInventory, no box SKUs are appended here; the request text
                // comes whole from GetDokkaInventoryRequest.
                string inventoryDokkaRequest = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetDokkaInventoryRequest(request.IDCart, request.Skus);
                #endregion
                try
                {
                    response = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetInventoryByChain(inventoryDokkaRequest);
                }
                catch (Exception e)
                {
                    // Timeout text is tested before 503 text, so a message holding both returns
                    // CODETIMEOUT0001. Other failures leave response empty and fall through to
                    // INF0001.
                    Exception ee = new Exception("error al llamar servicio INVENT BUS: " + inventoryDokkaRequest, e);
                    ErrorHandler eh = new ErrorHandler();
                    eh.ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                    new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                    if (e.Message.Contains("timed out") || e.Message.Contains("timeout"))
                    {
                        resultResponse.Messages = new List<string>() { "CODETIMEOUT0001" };
                        resultResponse.IsValid = false;
                        return resultResponse;
                    }

                    // A message containing "503" or "Server Unavailable" returns CODE503001 at
                    // once.
                    if (e.Message.Contains("503") || e.Message.Contains("Server Unavailable"))
                    {
                        resultResponse.Messages = new List<string>() { "CODE503001" };
                        resultResponse.IsValid = false;
                        return resultResponse;
                    }                    
                }

                if (response != "" && response != null)
                {
                    #region process response

                    // Same clear-then-save order as GetProductsInventory, and a false save ends
                    // with INF0001.
                    respDokka = ResponseObject.Deserialize<srf_inventory.ResponseObject>(response);
                    Lanlanix.BLPrilevo.Inventory.InventoryResponse.DeleteTempData(Guid.Parse(request.IDCart));
                    if (!Lanlanix.BLPrilevo.Inventory.InventoryResponse.SaveDokkaResponse(request.IDCart, respDokka.Value.ToString()))
                    {
                        resultResponse.IsValid = false;
                        resultResponse.Messages = new List<string>() { "INF0001" };
                        return resultResponse;
                    }


                    #region Matrix Distance
                    if (Lanlanix.BLCart.Setting.Settings.AllowDistanceMatrix)
                    {
                        try
                        {
                            // Distance recording is identical to GetProductsInventory: delivery
                            // method 2 only, empty URLs skipped, one row per fetched shop, all
                            // saved together.
                            if (request.IDDeliveryMethod == 2)
                            {
                                List<Lanlanix.BLPrilevo.Inventory.InventoryShopsResponse> shopPoints = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetInventoryShopsPoints(request.IDCart, request.IDAddress);
                                int ii = 0;
                                if (shopPoints != null && shopPoints.Count > 0)
                                {
                                    shopPoints = shopPoints.Where(a => a.URL != null && a.URL != "").ToList();
                                    foreach (var shopAlias in shopPoints)
                                    {
                                        ServicePointManager.Expect100Continue = true;
                                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                                        using (WebResponse wr = ((HttpWebRequest)WebRequest.Create(shopAlias.URL)).GetResponse())
                                        using (System.IO.StreamReader reader = new System.IO.StreamReader(wr.GetResponseStream()))
                                            google = ResponseObject.Deserialize<Lanlanix.BLPrilevo.Inventory.GoogleApiResponse>(reader.ReadToEnd());
                                        listElements.Add(google.rows[0].elements[0]);
                                    }

                                    using (Lanlanix.BLPrilevo.Model.PELNEVOCartEntities Core = new Lanlanix.BLPrilevo.Model.PELNEVOCartEntities())
                                    {
                                        foreach (var item in listElements)
                                        {
                                            var Shop = new Lanlanix.BLPrilevo.Model.TempShopInventory()
                                            {
                                                Alias = shopPoints[ii].Alias,
                                                DistanceText = item.distance.text,
                                                Distance = item.distance.value,
                                                Duration = item.duration.text,
                                                IDCart = request.IDCart,
                                                CreateDate = DateTime.Now,
                                                CreateProgId = "SERVICE",
                                                CreateUserId = "SERVICE"
                                            };
                                            Core.TempShopInventories.Add(Shop);
                                            ii++;
                                        }
                                        Core.SaveChanges();
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            resultResponse.IsValid = false;
                            resultResponse.Messages = new List<string>() { "INF0001" };
                            Exception ee = new Exception("Error al llamar api google |  " + Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLPrilevo.Inventory.SearchInventory>(request), null);
                            new ErrorHandler().ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                            new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                            if (e.Message.Contains("timed out") || e.Message.Contains("timeout"))
                            {
                                resultResponse.Messages = new List<string>() { "CODETIMEOUT0001" };
                            }
                            return resultResponse;
                        }
                    }
                    #endregion

                    // The product list comes from ProductsJson; SKUs and quantities are not passed
                    // here.
                    List<InventoryResponse> resInv = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetProductInventoryJSON(request.IDShop, request.IDAddress, request.IDDeliveryMethod, request.ProductsJson, request.IDCart);
                    if (resInv.Count == 0)
                    {
                        resultResponse.IsValid = false;
                        resultResponse.Messages = new List<string>() { "INF0001" };
                    }
                    else
                    {
                        if (resInv != null)
                        {
                            if (resInv.Any(a => a.InventoryDetailList != null && a.InventoryDetailList.Count > 0))
                            {
                                try
                                {

                                    List<Lanlanix.BLPrilevo.Inventory.InventoryResponse> resInventory = resInv.Where(a => a.InventoryDetailList != null && a.InventoryDetailList.Count > 0).ToList();
                                    Lanlanix.BLCart.Cart.Cart temp = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(IDCart);
                                    if (temp != null && Lanlanix.BLCart.Setting.Settings.AllowDokkaCombos)
                                    {
                                        if (temp.ProductQueue.Any(a => a.IsItForCombo == true))
                                        {
                                            // As in GetProductsInventory, the combo shop is taken
                                            // from the first product that has details.
                                            string ShopCodeUsed = resInventory[0].InventoryDetailList[0].ShopCode;

                                            foreach (var itemComb in temp.ProductQueue.Where(z => z.IsItForCombo == true))
                                            {
                                                string skuCombo = (itemComb.SelectedAttributes != null && itemComb.SelectedAttributes.Count > 0) ? itemComb.SelectedAttributes[0].Sku3 : itemComb.Sku;

                                                if (Lanlanix.BLCart.Product.Combos.Combos.ValidateAddressProduct(skuCombo, IDCart))
                                                {
                                                    var Combo = Lanlanix.BLCart.Product.Combos.Combos.GetCombosFromDokka(skuCombo, ShopCodeUsed, IDCart, null);
                                                    // If the combo answer is OK but
                                                    // ProcessExternalCombos returns false, or if the
                                                    // answer is not OK, the inventory entry with the
                                                    // same LocalCartProductId gets NoComboForShop set to
                                                    // true. Products that fail ValidateAddressProduct
                                                    // are left unmarked.
                                                    if (Combo.Contains("\"Ok\":true"))
                                                    {
                                                        if (!Lanlanix.BLCart.Product.Combos.Combos.ProcessExternalCombos(skuCombo, request.IDCart, itemComb.IdCombo))
                                                        {
                                                            InventoryResponse itemresInventory = resInv.FirstOrDefault(r => r.LocalCartProductId == itemComb.LocalCartProductId);
                                                            if (itemresInventory != null)
                                                            {
                                                                itemresInventory.NoComboForShop = true;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        InventoryResponse itemresInventory = resInv.FirstOrDefault(r => r.LocalCartProductId == itemComb.LocalCartProductId);
                                                        if (itemresInventory != null)
                                                        {
                                                            itemresInventory.NoComboForShop = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Combo errors are logged only; the inventory list is still
                                    // returned.
                                    new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                                }
                            }
                        }
                    }

                    resultResponse.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.Inventory.InventoryResponse>>(resInv);
                    #endregion
                }
                else
                {

                    // No answer from the service gives INF0001, and respDokka in the log is still
                    // the default object.
                    resultResponse.IsValid = false;
                    resultResponse.Messages = new List<string>() { "INF0001" };
                    var ok = ResponseObject.Deserialize<List<WcfLanlanixCart.srf_inventory.Message>>(Convert.ToString(respDokka.Messages));
                    Exception e = new Exception("Error al obtener inventario |  " + Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLPrilevo.Inventory.SearchInventory>(request) + " |  " + Convert.ToString(respDokka.Messages), null);
                    new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                }

                #endregion



                return resultResponse;
            }
            catch (Exception e)
            {
                // Same catch as GetProductsInventory: log, error reply, delete the cart's product
                // inventory, and use the timeout code when the message mentions one.
                Exception ee = new Exception("Error al obtener inventario |  " + Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLPrilevo.Inventory.SearchInventory>(request), null);
                new ErrorHandler().ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);

                Lanlanix.BLPrilevo.Inventory.InventoryResponse.DeleteProductInventotyByIDCart(request.IDCart);
                if (e.Message.Contains("timed out") || e.Message.Contains("timeout"))
                {
                    resultResponse.Messages = new List<string>() { "CODETIMEOUT0001" };
                }

                return resultResponse;
            }
        }

        /// <summary>
        /// Variant that calls the inventory client's ConsultarDisponibilidadSku directly. It stores
        /// each returned row in the temporary inventory table before
        /// GetProductsInventoryWithoutInventory computes the result. The client is closed after a
        /// successful call and aborted after a failed one.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetProductsInventoryWithoutInventory(Lanlanix.BLPrilevo.Inventory.SearchInventory request)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                resultResponse.WithErrors = false;
                resultResponse.IsValid = true;
                resultResponse.Messages = new List<string>() { "OK0001" };

                srf_inventory.ResponseObject response = new srf_inventory.ResponseObject();

                #region KDKinventory

                #region KDK inventory Request
                // The criterion is built as in GetProductsInventory: request SKUs followed by
                // their box SKUs, with a comma as separator.
                string skusboxs = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetBoxInventorySkus(request.Skus);
                srf_inventory.InventarioClient cliet = new srf_inventory.InventarioClient();
                string cri = Lanlanix.Shared.Request.ResponseObject.Serialize<srf_inventory.Criterio>(new srf_inventory.Criterio() { Separador = ",", Valor = request.Skus + skusboxs });
                #endregion
                try
                {
                    response = cliet.ConsultarDisponibilidadSku(cri);
                    cliet.Close();
                }
                catch (Exception e)
                {
                    // Abort releases the failed client, and Ok = false sends the flow to the
                    // INF0001 branch. A timeout instead returns CODETIMEOUT0001 at once.
                    cliet.Abort();
                    response.Ok = false;
                    Exception ee = new Exception("error al llamar servicio INVT | REQUEST: " + cri, e);
                    ErrorHandler eh = new ErrorHandler();
                    eh.ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                    if (e.Message.Contains("timed out") || e.Message.Contains("timeout"))
                    {
                        resultResponse.Messages = new List<string>() { "CODETIMEOUT0001" };
                        resultResponse.IsValid = false;
                        return resultResponse;
                    }
                }



                if (response.Ok)
                {
                    #region process response                    
                    // Value is converted to a string and read as a list of InventarioPrd rows.
                    List<WcfLanlanixCart.srf_inventory.InventarioPrd> inventoryList = ResponseObject.Deserialize<List<WcfLanlanixCart.srf_inventory.InventarioPrd>>(Convert.ToString(response.Value));

                    // The cart's temporary data is deleted in its own context before the new rows
                    // are added in a second one, so the delete completes first.
                    using (Lanlanix.BLPrilevo.Model.PELNEVOCartEntities Core = new Lanlanix.BLPrilevo.Model.PELNEVOCartEntities())
                    {
                        Core.DeleteTempData(Guid.Parse(request.IDCart));
                    }

                    using (Lanlanix.BLPrilevo.Model.PELNEVOCartEntities Core = new Lanlanix.BLPrilevo.Model.PELNEVOCartEntities())
                    {
                        // Each service row becomes one TempInventory row carrying Cantidad
                        // (through Convert.ToInt32), CodigoFarmacia, Farmacia and Sku, stamped
                        // with SERVICE ids. All of them are saved together.
                        foreach (var inv in inventoryList)
                        {
                            var CP = new Lanlanix.BLPrilevo.Model.TempInventory()
                            {
                                Cantidad = Convert.ToInt32(inv.Cantidad),
                                CodigoFarmacia = inv.CodigoFarmacia,
                                Farmacia = inv.Farmacia,
                                Sku = inv.Sku,
                                IDCart = request.IDCart,
                                CreateDate = DateTime.Now,
                                CreateProgId = "SERVICE",
                                CreateUserId = "SERVICE"
                            };
                            Core.TempInventories.Add(CP);
                        }
                        Core.SaveChanges();
                    }

                    #endregion

                    // The result is computed from the rows just saved. An empty list gives INF0001
                    // but is still serialized.
                    List<Lanlanix.BLPrilevo.Inventory.InventoryResponse> resInv = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetProductsInventoryWithoutInventory(request.IDShop, request.IDAddress, request.IDDeliveryMethod, request.Skus, request.Quantities, request.IDCart);
                    if (resInv.Count == 0)
                    {
                        resultResponse.IsValid = false;
                        resultResponse.Messages = new List<string>() { "INF0001" };
                    }
                    resultResponse.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.Inventory.InventoryResponse>>(resInv);
                    #endregion
                }
                else
                {

                    // A service failure other than a timeout ends here with INF0001, and the
                    // service messages are logged.
                    resultResponse.IsValid = false;
                    resultResponse.Messages = new List<string>() { "INF0001" };
                    var ok = ResponseObject.Deserialize<List<WcfLanlanixCart.srf_inventory.Message>>(Convert.ToString(response.Messages));
                    Exception e = new Exception("Error al obtener inventario |  " + Convert.ToString(response.Messages), null);
                    new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                }



                return resultResponse;
            }
            catch (Exception e)
            {
                // Unexpected errors also delete the cart's product inventory. A timeout message
                // sets CODETIMEOUT0001 and IsValid false.
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                Lanlanix.BLPrilevo.Inventory.InventoryResponse.DeleteProductInventotyByIDCart(request.IDCart);
                if (e.Message.Contains("timed out") || e.Message.Contains("timeout"))
                {
                    resultResponse.Messages = new List<string>() { "CODETIMEOUT0001" };
                    resultResponse.IsValid = false;
                }
                return resultResponse;
            }
        }

        /// <summary>
        /// Computes the result straight from GetProductsInventoryWithoutInventory, with no service
        /// call and no temporary-data refresh, so it uses whatever data the cart already has.
        /// Errors delete the cart's product inventory as in the other variants.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetProductsInventoryWithoutInventoryOLD(Lanlanix.BLPrilevo.Inventory.SearchInventory request)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                resultResponse.WithErrors = false;
                resultResponse.IsValid = true;
                resultResponse.Messages = new List<string>() { "OK0001" };

                List<Lanlanix.BLPrilevo.Inventory.InventoryResponse> resInv = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetProductsInventoryWithoutInventory(request.IDShop, request.IDAddress, request.IDDeliveryMethod, request.Skus, request.Quantities, request.IDCart);
                if (resInv.Count == 0)
                {
                    resultResponse.IsValid = false;
                    resultResponse.Messages = new List<string>() { "INF0001" };
                }

                resultResponse.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.Inventory.InventoryResponse>>(resInv);

                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                Lanlanix.BLPrilevo.Inventory.InventoryResponse.DeleteProductInventotyByIDCart(request.IDCart);
                return resultResponse;
            }
        }

        /// <summary>
        /// Stores a deleted-product record through a new DeletedProductCartWithoutInventory
        /// instance. True keeps OK0001; false gives INF0001 and IsValid false. The bool is returned
        /// in Parameters either way.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject AddDeletedProductCartWithoutInventory(Lanlanix.BLPrilevo.Inventory.DeletedProductCartWithoutInventory request)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                resultResponse.WithErrors = false;
                resultResponse.IsValid = true;
                resultResponse.Messages = new List<string>() { "OK0001" };

                Lanlanix.BLPrilevo.Inventory.DeletedProductCartWithoutInventory lvDeletedProductCartWithoutInventory = new Lanlanix.BLPrilevo.Inventory.DeletedProductCartWithoutInventory();
                bool resultado = lvDeletedProductCartWithoutInventory.AddDeletedProductCartWithoutInventory(request);
                if (resultado)
                {
                    resultResponse.Messages = new List<string>() { "OK0001" };
                }
                else
                {
                    resultResponse.Messages = new List<string>() { "INF0001" };
                    resultResponse.IsValid = false;
                }

                resultResponse.Parameters = ResponseObject.Serialize<bool>(resultado);

                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        /// <summary>
        /// Lists, per shop, the stock of one product in its unit and box forms.
        /// GetProductAttributesSku expands the SKU into the comma-separated list sent to the
        /// service. The returned rows are grouped by CodigoFarmacia, and each shop with at least
        /// one positive quantity becomes one entry with units, boxes, name and address.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetProductInventory(string sku)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            List<Lanlanix.BLPrilevo.Inventory.ApiInventoryResponse> listReponse = new List<Lanlanix.BLPrilevo.Inventory.ApiInventoryResponse>();
            try
            {
                resultResponse.WithErrors = false;
                resultResponse.IsValid = true;
                resultResponse.Messages = new List<string>() { "OK0001" };

                srf_inventory.ResponseObject response = new srf_inventory.ResponseObject();

                #region KDKinventory

                #region KDK inventory Request

                #region Sku Validation
                string skus = Lanlanix.BLCart.Product.Product.GetProductAttributesSku(sku);
                #endregion
                srf_inventory.InventarioClient cliet = new srf_inventory.InventarioClient();
                string cri = Lanlanix.Shared.Request.ResponseObject.Serialize<srf_inventory.Criterio>(new srf_inventory.Criterio() { Separador = ",", Valor = skus });
                #endregion
                try
                {
                    response = cliet.ConsultarDisponibilidadSku(cri);
                    cliet.Close();
                }
                catch (Exception e)
                {
                    // A failed call is aborted and Ok set to false, which falls through to
                    // INF0002; no timeout code is produced in this method.
                    cliet.Abort();
                    response.Ok = false;
                    Exception ee = new Exception("error al llamar servicio INVENT BUS para Ucontact: " + cri, e);
                    ErrorHandler eh = new ErrorHandler();
                    eh.ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                }

                if (response.Ok)
                {
                    #region process response
                    List<WcfLanlanixCart.srf_inventory.InventarioPrd> inventoryList = ResponseObject.Deserialize<List<WcfLanlanixCart.srf_inventory.InventarioPrd>>(Convert.ToString(response.Value));
                    // Shops are chosen by having any row with Cantidad above 0, but ShopSkus then
                    // takes all of that shop's rows, including rows with zero quantity.
                    foreach (var shop in inventoryList.Where(a => a.Cantidad > 0).Select(a => a.CodigoFarmacia).Distinct().ToList())
                    {
                        #region ShopInfo                        
                        Lanlanix.BLPrilevo.Inventory.ApiInventoryResponse shopres = new Lanlanix.BLPrilevo.Inventory.ApiInventoryResponse();
                        shopres.ShopCode = shop;

                        List<string> ShopSkus = inventoryList.Where(a => a.CodigoFarmacia == shop).Select(a => a.Sku).ToList();
                        // Only the first two SKUs of a shop are read. Unit and ConsignmentStock
                        // fill UnitsQuantity, and Box fills BoxesQuantity. For example, rows unit
                        // 5 and box 2 give UnitsQuantity 5 and BoxesQuantity 2; if both SKUs were
                        // of Unit type, the second would overwrite the first.
                        if (ShopSkus.Count > 1)
                        {

                            switch (Lanlanix.BLCart.Product.Product.ValidateSkuType(ShopSkus[0]))
                            {
                                case (int)Lanlanix.Shared.Enums.SkuType.Unit:
                                    // The lookup finds a row because the SKU came from the same
                                    // shop's rows; the (int) cast keeps only the whole-number
                                    // part.
                                    shopres.UnitsQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Lanlanix.Shared.Enums.SkuType.Box:
                                    shopres.BoxesQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Lanlanix.Shared.Enums.SkuType.ConsignmentStock:
                                    shopres.UnitsQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                            }

                            switch (Lanlanix.BLCart.Product.Product.ValidateSkuType(ShopSkus[1]))
                            {
                                case (int)Lanlanix.Shared.Enums.SkuType.Unit:
                                    shopres.UnitsQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[1] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Lanlanix.Shared.Enums.SkuType.Box:
                                    shopres.BoxesQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[1] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Lanlanix.Shared.Enums.SkuType.ConsignmentStock:
                                    shopres.UnitsQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[1] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                            }
                        }
                        else
                        {
                            // With one SKU, only one of UnitsQuantity or BoxesQuantity is set, and
                            // the other keeps its default.
                            switch (Lanlanix.BLCart.Product.Product.ValidateSkuType(ShopSkus[0]))
                            {
                                case (int)Lanlanix.Shared.Enums.SkuType.Unit:
                                    shopres.UnitsQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Lanlanix.Shared.Enums.SkuType.Box:
                                    shopres.BoxesQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Lanlanix.Shared.Enums.SkuType.ConsignmentStock:
                                    shopres.UnitsQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                            }
                        }

                        // GetShopDataByCode is read by position: index 0 is the name and index 1
                        // the address.
                        List<string> shopData = Lanlanix.BLCart.Shop.Shop.GetShopDataByCode(shop);
                        shopres.ShopName = shopData[0];
                        shopres.Address = shopData[1];
                        #endregion
                        listReponse.Add(shopres);
                    }
                    #endregion

                    // No shop with stock gives INF0001, while a service failure gives INF0002, so
                    // callers can tell the two apart.
                    if (listReponse.Count == 0)
                    {
                        resultResponse.IsValid = false;
                        resultResponse.Messages = new List<string>() { "INF0001" };
                    }
                    resultResponse.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.Inventory.ApiInventoryResponse>>(listReponse);
                }
                else
                {
                    resultResponse.IsValid = false;
                    resultResponse.Messages = new List<string>() { "INF0002" };
                    Exception e = new Exception("Error al obtener inventario desde meldetor |  " + Convert.ToString(response.Messages), null);
                    new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                }

                #endregion

                return resultResponse;
            }
            catch (Exception e)
            {
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        /// <summary>
        /// Same per-shop stock answer as GetProductInventory, limited to one shop code. The shop
        /// and the SKU are checked first, returning INF0003 or INF0004 before any service call. The
        /// result list then holds at most one entry.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetProductInventoryBySkuAndShop(string sku, string shopCode)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            List<Lanlanix.BLPrilevo.Inventory.ApiInventoryResponse> listReponse = new List<Lanlanix.BLPrilevo.Inventory.ApiInventoryResponse>();
            try
            {
                resultResponse.WithErrors = false;
                resultResponse.IsValid = true;
                resultResponse.Messages = new List<string>() { "OK0001" };

                #region Validations

                #region  VerifyShopCode
                if (!Lanlanix.BLCart.Shop.Shop.ValidateShopExistsByCode(shopCode))
                {
                    resultResponse.IsValid = false;
                    resultResponse.Messages = new List<string>() { "INF0003" };
                    return resultResponse;
                }
                #endregion
                #region  VerifyProductSku
                if (!Lanlanix.BLCart.Product.Product.VerifyProductSkuExists(sku))
                {
                    resultResponse.IsValid = false;
                    resultResponse.Messages = new List<string>() { "INF0004" };
                    return resultResponse;
                }

                #endregion
                #endregion


                srf_inventory.ResponseObject response = new srf_inventory.ResponseObject();

                #region KDKinventory

                #region KDK inventory Request

                #region Sku Validation
                string skus = Lanlanix.BLCart.Product.Product.GetProductAttributesSku(sku);
                #endregion

                srf_inventory.InventarioClient cliet = new srf_inventory.InventarioClient();
                string cri = Lanlanix.Shared.Request.ResponseObject.Serialize<srf_inventory.Criterio>(new srf_inventory.Criterio() { Separador = ",", Valor = skus });
                #endregion
                try
                {
                    response = cliet.ConsultarDisponibilidadSku(cri);
                    cliet.Close();
                }
                catch (Exception e)
                {
                    cliet.Abort();
                    response.Ok = false;
                    Exception ee = new Exception("error al llamar servicio INVENT BUS para Ucontact: " + cri, e);
                    ErrorHandler eh = new ErrorHandler();
                    eh.ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                }

                if (response.Ok)
                {
                    #region process response
                    List<WcfLanlanixCart.srf_inventory.InventarioPrd> inventoryList = ResponseObject.Deserialize<List<WcfLanlanixCart.srf_inventory.InventarioPrd>>(Convert.ToString(response.Value));
                    // Filtering on shopCode as well as positive stock leaves at most one shop. A
                    // shop without stock of this product gives an empty list and INF0001.
                    foreach (var shop in inventoryList.Where(a => a.Cantidad > 0 && a.CodigoFarmacia == shopCode).Select(a => a.CodigoFarmacia).Distinct().ToList())
                    {
                        #region ShopInfo                        
                        Lanlanix.BLPrilevo.Inventory.ApiInventoryResponse shopres = new Lanlanix.BLPrilevo.Inventory.ApiInventoryResponse();
                        shopres.ShopCode = shop;

                        List<string> ShopSkus = inventoryList.Where(a => a.CodigoFarmacia == shop).Select(a => a.Sku).ToList();
                        // SKU types are mapped as in GetProductInventory: only the first two SKUs
                        // are read, Box goes to BoxesQuantity and the other types to
                        // UnitsQuantity.
                        if (ShopSkus.Count > 1)
                        {

                            switch (Lanlanix.BLCart.Product.Product.ValidateSkuType(ShopSkus[0]))
                            {
                                case (int)Lanlanix.Shared.Enums.SkuType.Unit:
                                    shopres.UnitsQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Lanlanix.Shared.Enums.SkuType.Box:
                                    shopres.BoxesQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Lanlanix.Shared.Enums.SkuType.ConsignmentStock:
                                    shopres.UnitsQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                            }

                            switch (Lanlanix.BLCart.Product.Product.ValidateSkuType(ShopSkus[1]))
                            {
                                case (int)Lanlanix.Shared.Enums.SkuType.Unit:
                                    shopres.UnitsQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[1] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Lanlanix.Shared.Enums.SkuType.Box:
                                    shopres.BoxesQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[1] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Lanlanix.Shared.Enums.SkuType.ConsignmentStock:
                                    shopres.UnitsQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[1] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                            }
                        }
                        else
                        {
                            switch (Lanlanix.BLCart.Product.Product.ValidateSkuType(ShopSkus[0]))
                            {
                                case (int)Lanlanix.Shared.Enums.SkuType.Unit:
                                    shopres.UnitsQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Lanlanix.Shared.Enums.SkuType.Box:
                                    shopres.BoxesQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Lanlanix.Shared.Enums.SkuType.ConsignmentStock:
                                    shopres.UnitsQuantity = (int)inventoryList.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == shop).FirstOrDefault().Cantidad;
                                    break;
                            }
                        }

                        List<string> shopData = Lanlanix.BLCart.Shop.Shop.GetShopDataByCode(shop);
                        shopres.ShopName = shopData[0];
                        shopres.Address = shopData[1];
                        #endregion
                        listReponse.Add(shopres);
                    }
                    #endregion

                    if (listReponse.Count == 0)
                    {
                        resultResponse.IsValid = false;
                        resultResponse.Messages = new List<string>() { "INF0001" };
                    }
                    resultResponse.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.Inventory.ApiInventoryResponse>>(listReponse);
                }
                else
                {
                    // A failed or refused service call gives INF0002, and the service messages are
                    // logged.
                    resultResponse.IsValid = false;
                    resultResponse.Messages = new List<string>() { "INF0002" };
                    Exception e = new Exception("Error al obtener inventario desde meldetor |  " + Convert.ToString(response.Messages), null);
                    new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                }

                #endregion

                return resultResponse;
            }
            catch (Exception e)
            {
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        // El registro del cliente es el mismo de BombaCart
        public Lanlanix.Shared.Request.ResponseObject SaveClient(Lanlanix.Shared.Request.ResponseObject response)
        {
            return new BombaCart().SaveClient(response);
        }

        /// <summary>
        /// The encrypted registration variants also delegate to a new BombaCart; no logging or
        /// error conversion is added at this level.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject SaveEncryptedClient(Lanlanix.Shared.Request.ResponseObject response)
        {
            return new BombaCart().SaveEncryptedClient(response);
        }

        public Lanlanix.Shared.Request.ResponseObject SaveEncryptedClientCoupon(Lanlanix.Shared.Request.ResponseObject response)
        {
            return new BombaCart().SaveEncryptedClientCoupon(response);
        }

        /// <summary>
        /// Undoes a failed client registration. A new client is rolled back with the flag true. An
        /// existing one is rolled back with false, and then TempData is saved again with the
        /// request's ProgId and UserId. Any exception inside is swallowed, so the caller cannot
        /// tell whether the rollback worked.
        /// </summary>
        private void RollbackClient(bool IsNew, ClientFullEntity TempData, SaveClientResult lvResult, string pError, Lanlanix.Shared.Request.ResponseObject response)
        {
            try
            {
                if (IsNew)
                {
                    // The request payload in response.Parameters is passed as text alongside
                    // pError and the client id from lvResult.
                    ClientFullEntity.ClientRegistrationRollbackWithErrorLog(lvResult.Client.IDClient, pError, response.Parameters.ToString(), true, "");
                }
                else
                {
                    ClientFullEntity.ClientRegistrationRollbackWithErrorLog(lvResult.Client.IDClient, pError, response.Parameters.ToString(), false, "");
                    TempData.ClientToSave(response.ProgId, response.UserId).Save(response.ProgId, response.UserId);
                }
            }
            catch { }
        }

        /// <summary>
        /// Cancels a purchase through three gated steps. The delivery status must still be
        /// PurchasePrimaryDeliveryStatus. The status is then changed to
        /// CanceledPurchaseDeliveryStatus under the CANP ids. Finally a confirmation email is
        /// registered. Each gate that fails sets its own code.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject CancelPurchase(string IDPurchase, string IDClient)
        {
            Lanlanix.Shared.Request.ResponseObject res = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                res.WithErrors = false;
                res.IsValid = true;
                res.Messages = new List<string>() { "OK0001" };
                // IDPurchase must parse as a long and IDClient as an int; bad input reaches the
                // catch.
                if (Lanlanix.BLPrilevo.Purchase.CancelPurchase.ValidateFirstStatus(long.Parse(IDPurchase), Lanlanix.BLPrilevo.Purchase.EmailSettings.PurchasePrimaryDeliveryStatus))
                {
                    if (Lanlanix.BLCart.Purchase.PurchaseByUser.UpdatePurchaseDeliverStatus(long.Parse(IDPurchase), Lanlanix.BLPrilevo.Purchase.EmailSettings.CanceledPurchaseDeliveryStatus, "CANP", "CANP"))
                    {
                        if (Lanlanix.BLPrilevo.Purchase.CancelPurchase.RegisterConfirmationEmail(long.Parse(IDPurchase), int.Parse(IDClient)))
                        {
                            res.IsValid = true;
                        }
                        else
                        {
                            // A failed email registration returns NOTSE001 but keeps IsValid true,
                            // since the status change has already been written by then.
                            res.Messages = new List<string>() { "NOTSE001" };
                            res.IsValid = true;
                        }
                    }
                    else
                    {
                        // The status update was refused: NOTCS001 with IsValid false.
                        res.Messages = new List<string>() { "NOTCS001" };
                        res.IsValid = false;
                    }
                }
                else
                {
                    // The purchase is not in the first delivery status: NOTCPS001, and nothing is
                    // changed.
                    res.Messages = new List<string>() { "NOTCPS001" };
                    res.IsValid = false;
                }

                return res;
            }
            catch (Exception e)
            {
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                res = res.ErrorResponseResult(res);
                return res;
            }
        }

        /// <summary>
        /// Saves the survey through the static SatisfactionSurvey.SaveSatisfactionSurvey. The bool
        /// result selects OK0001 or INF0001 and is returned in Parameters.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject SaveSatisfactionSurvey(Lanlanix.BLCart.Cart.SatisfactionSurvey request)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                resultResponse.WithErrors = false;
                resultResponse.IsValid = true;
                resultResponse.Messages = new List<string>() { "OK0001" };
                bool resultado = Lanlanix.BLCart.Cart.SatisfactionSurvey.SaveSatisfactionSurvey(request);
                if (resultado)
                {
                    resultResponse.Messages = new List<string>() { "OK0001" };
                }
                else
                {
                    resultResponse.Messages = new List<string>() { "INF0001" };
                    resultResponse.IsValid = false;
                }
                resultResponse.Parameters = ResponseObject.Serialize<bool>(resultado);
                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        /// <summary>
        /// Same bool-to-reply mapping, for purchase ratings saved by
        /// CartCheckoutPrilevo.SavePurchaseRating.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject SavePurchaseRating(Lanlanix.BLCart.Cart.SurveyPurchaseRating request)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                resultResponse.WithErrors = false;
                resultResponse.IsValid = true;
                resultResponse.Messages = new List<string>() { "OK0001" };
                bool resultado = Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.SavePurchaseRating(request);
                if (resultado)
                {
                    resultResponse.Messages = new List<string>() { "OK0001" };
                }
                else
                {
                    resultResponse.Messages = new List<string>() { "INF0001" };
                    resultResponse.IsValid = false;
                }
                resultResponse.Parameters = ResponseObject.Serialize<bool>(resultado);
                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        /// <summary>
        /// Takes all filters as strings and parses them: the category as a short, and the shop,
        /// delivery method and top count as ints. A value that does not parse reaches the catch.
        /// The fourth query argument is fixed at 0. An empty result gives INF0001.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetAllReducedProductsByFilter(string IDProductCategory, string IdShop, string IdDeliveryMethod, string FilterTop)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                resultResponse.IsValid = true;
                resultResponse.WithErrors = false;
                resultResponse.Messages = new List<string>() { "OK0001" };

                List<Lanlanix.BLPrilevo.Product.Product> products = new Lanlanix.BLPrilevo.Product.Product().GetAllReducedProductsByFilter(short.Parse(IDProductCategory), int.Parse(IdShop), int.Parse(IdDeliveryMethod), 0, int.Parse(FilterTop));
                if (products.Count() == 0)
                {
                    resultResponse.Messages = new List<string>() { "INF0001" };
                    resultResponse.IsValid = false;
                }

                resultResponse.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.Product.Product>>(products);

                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        /// <summary>
        /// The category goes through ToString and short.Parse, and IdShop and IdDeliveryMethod are
        /// read with .Value, so a null shop or delivery method throws and the catch answers. The
        /// last query argument is fixed at 0.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetAllActiveReducedProductByCategoryAndBrand(SearchProductRequest request)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                resultResponse.IsValid = true;
                resultResponse.WithErrors = false;
                resultResponse.Messages = new List<string>() { "OK0001" };

                List<Lanlanix.BLPrilevo.Product.Product> products = new Lanlanix.BLPrilevo.Product.Product().GetAllActiveReducedProductByCategoryAndBrand(request.Argument, short.Parse(request.IDProductCategory.ToString()), request.IdShop.Value, request.IdDeliveryMethod.Value, 0);
                if (products.Count() == 0)
                {
                    resultResponse.Messages = new List<string>() { "INF0001" };
                    resultResponse.IsValid = false;
                }

                resultResponse.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.Product.Product>>(products);

                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        /// <summary>
        /// Phonetic product search by Argument within IDProductCategory. On failure it first logs
        /// an extra exception carrying the search text and category, then the original one.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetReducedProductsByPhoneticSearch(SearchProductRequest request)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                resultResponse.IsValid = true;
                resultResponse.WithErrors = false;
                resultResponse.Messages = new List<string>() { "OK0001" };

                List<Lanlanix.BLPrilevo.Product.Product> products = new Lanlanix.BLPrilevo.Product.Product().GetProductsByPhoneticSearch(request.Argument, request.IDProductCategory);
                if (products.Count() == 0)
                {
                    resultResponse.Messages = new List<string>() { "INF0001" };
                    resultResponse.IsValid = false;
                }

                resultResponse.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.Product.Product>>(products);

                return resultResponse;
            }
            catch (Exception ex)
            {
                Exception e = new Exception("GetReducedProductsByPhoneticSearch | REQUEST: "+ request.Argument + " | "+ request.IDProductCategory.ToString(), null);
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        /// <summary>
        /// Link-based phonetic search with the same empty-result and error handling as the other
        /// product searches.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetReducedProductsByLink(SearchProductRequest request)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                resultResponse.IsValid = true;
                resultResponse.WithErrors = false;
                resultResponse.Messages = new List<string>() { "OK0001" };

                List<Lanlanix.BLPrilevo.Product.Product> products = new Lanlanix.BLPrilevo.Product.Product().PhoneticSearchReducedProductLink(request.Argument, request.IDProductCategory);
                if (products.Count() == 0)
                {
                    resultResponse.Messages = new List<string>() { "INF0001" };
                    resultResponse.IsValid = false;
                }

                resultResponse.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.Product.Product>>(products);

                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        /// <summary>
        /// Looks up molecule data for pSKU through a BLPrilevo Product but returns BLCart Product
        /// objects, serialized with that type.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetMolecule(string pSKU)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                resultResponse.IsValid = true;
                resultResponse.WithErrors = false;
                resultResponse.Messages = new List<string>() { "OK0001" };

                List<Lanlanix.BLCart.Product.Product> products = new Lanlanix.BLPrilevo.Product.Product().GetMolecule(pSKU);
                if (products.Count() == 0)
                {
                    resultResponse.Messages = new List<string>() { "INF0001" };
                    resultResponse.IsValid = false;
                }

                resultResponse.Parameters = ResponseObject.Serialize<List<Lanlanix.BLCart.Product.Product>>(products);

                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        /// <summary>
        /// Phonetic search variant calling GetProductsByPhoneticSearchAPIS, with the same reply
        /// mapping.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetProductsByPhoneticSearchAPIS(SearchProductRequest request)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                resultResponse.IsValid = true;
                resultResponse.WithErrors = false;
                resultResponse.Messages = new List<string>() { "OK0001" };

                List<Lanlanix.BLPrilevo.Product.Product> products = new Lanlanix.BLPrilevo.Product.Product().GetProductsByPhoneticSearchAPIS(request.Argument, request.IDProductCategory);
                if (products.Count() == 0)
                {
                    resultResponse.Messages = new List<string>() { "INF0001" };
                    resultResponse.IsValid = false;
                }

                resultResponse.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.Product.Product>>(products);

                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        /// <summary>
        /// Obtiene los productos recomendados de acuerdo a la funcionalidad Frecuentemente compradas juntas
        /// </summary>
        /// <param name="request">Contiene el SKU del producto para el cual consultar los productos recomendados</param>
        /// <returns>Retorna la cadena con los productos de frecuentemente compradas juntas</returns>
        public Lanlanix.Shared.Request.ResponseObject GetRecommendedProductsBySku(RecommendedProductRequest request)
        {
            // The business call returns JSON text. Its Message field becomes the only message
            // code, and its ServiceResponse field becomes Parameters as raw text, without
            // serializing it again. The second argument is fixed at 0.
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            string stringResult = "";
            string response = "";
            try
            {
                resultResponse.IsValid = true;
                resultResponse.WithErrors = false;

                string serviceResult = new Lanlanix.BLPrilevo.Product.Product().GetRecommendedProductsBySku(request.Argument, 0);
                // An empty or null reply gives INF0001 and an empty Parameters.
                if (serviceResult != null && serviceResult != "")
                {
                    // The reply is read dynamically. If Message or ServiceResponse is missing,
                    // ToString is called on null and throws, and the catch returns an error reply.
                    dynamic objResult = JsonConvert.DeserializeObject(serviceResult);
                    stringResult = objResult.Message.ToString();
                    response = objResult.ServiceResponse.ToString();
                    string messagesResponse = objResult.MessagesResponse.ToString();
                }
                else
                {
                    stringResult = "INF0001";
                }

                resultResponse.Messages = new List<string>() { stringResult };
                // Any code other than OK0001 marks the reply invalid but not erroneous. For
                // example, Message "INF0001" gives IsValid false, WithErrors false and whatever
                // ServiceResponse held.
                if (resultResponse.Messages.Any(a => a != "OK0001"))
                {
                    resultResponse.WithErrors = false;
                    resultResponse.IsValid = false;
                }

                resultResponse.Parameters = response;
                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        /// <summary>
        /// Obtiene los productos recomendados de acuerdo a la funcionalidad Frecuentemente compradas juntas
        /// </summary>
        /// <param name="request">Contiene el IdCart del carrito para el cual consultar los productos recomendados</param>
        /// <returns>Retorna la cadena con los productos de frecuentemente compradas juntas</returns>
        public Lanlanix.Shared.Request.ResponseObject GetRecommendedProductsByIDCart(RecommendedProductRequest request)
        {
            // Same parsing and mapping as GetRecommendedProductsBySku, with request.Argument
            // passed to GetRecommendedProductsByIDCart.
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            string stringResult = "";
            string response = "";
            try
            {
                resultResponse.IsValid = true;
                resultResponse.WithErrors = false;

                string serviceResult = new Lanlanix.BLPrilevo.Product.Product().GetRecommendedProductsByIDCart(request.Argument, 0);
                if (serviceResult != null && serviceResult != "")
                {
                    dynamic objResult = JsonConvert.DeserializeObject(serviceResult);
                    stringResult = objResult.Message.ToString();
                    response = objResult.ServiceResponse.ToString();
                    string messagesResponse = objResult.MessagesResponse.ToString();
                }
                else
                {
                    stringResult = "INF0001";
                }

                resultResponse.Messages = new List<string>() { stringResult };
                if (resultResponse.Messages.Any(a => a != "OK0001"))
                {
                    resultResponse.WithErrors = false;
                    resultResponse.IsValid = false;
                }

                resultResponse.Parameters = response;
                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        public Lanlanix.Shared.Request.ResponseObject InsertRecommendedProductLog(RecommendedProductRequest request)
        {
            // Logs a recommendation through InsertRecommendedProductLog and maps its JSON reply
            // with the same Message and ServiceResponse rule as the recommendation lookups.
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            string stringResult = "";
            string response = "";
            try
            {
                resultResponse.IsValid = true;
                resultResponse.WithErrors = false;

                string serviceResult = new Lanlanix.BLPrilevo.Product.Product().InsertRecommendedProductLog(request.Argument);
                if (serviceResult != null && serviceResult != "")
                {
                    dynamic objResult = JsonConvert.DeserializeObject(serviceResult);
                    stringResult = objResult.Message.ToString();
                    response = objResult.ServiceResponse.ToString();
                    string messagesResponse = objResult.MessagesResponse.ToString();
                }
                else
                {
                    stringResult = "INF0001";
                }

                resultResponse.Messages = new List<string>() { stringResult };
                if (resultResponse.Messages.Any(a => a != "OK0001"))
                {
                    resultResponse.WithErrors = false;
                    resultResponse.IsValid = false;
                }

                resultResponse.Parameters = response;
                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        /// <summary>
        /// Contiene la informacion del carrito actual
        /// </summary>
        /// <param name="CartIndent">La solicitud con el id que identifica al carrito actual</param>
        /// <returns>Retorna la información del carrito actual</returns>
        public Lanlanix.Shared.Request.ResponseObject GetCartSummary(CartRequest CartIndent)
        {
            // AllowApplyCoupons is copied from settings before anything else, so it is set even on
            // the CARVAL0001 reply.
            Lanlanix.Shared.Request.ResponseObject response = new Lanlanix.Shared.Request.ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            response.AllowApplyCoupons = Lanlanix.BLCart.Setting.Settings.AllowApplyCoupons;
            try
            {
                Lanlanix.BLCart.Cart.Cart temp = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartIndent.IdCart);
                if (temp == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }

                string tempSer = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(temp);

                // Validation runs on the cart as loaded. The cart is then rebuilt by
                // UpdateCartInfoWithExtraInfo with true, and Parameters carries that rebuilt cart
                // while IsValid reflects the earlier validation.
                response.Messages.AddRange(temp.ValidateCart());

                temp = Lanlanix.BLCart.Cart.Cart.UpdateCartInfoWithExtraInfo(CartIndent.IdCart, true);
                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(temp);
                return response;
            }
            catch (Exception e)
            {
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                Exception ee = new Exception("Error al Obtener carrito:  " + Lanlanix.Shared.Request.ResponseObject.Serialize<CartRequest>(CartIndent), null);
                new ErrorHandler().ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Returns only the cart's ProductQueue. No validation is added, so IsValid depends only on
        /// what the new reply's Messages already holds.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetProductsSummary(CartRequest CartIndent)
        {
            Lanlanix.Shared.Request.ResponseObject response = new Lanlanix.Shared.Request.ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            response.AllowApplyCoupons = Lanlanix.BLCart.Setting.Settings.AllowApplyCoupons;
            try
            {
                Lanlanix.BLCart.Cart.Cart temp = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartIndent.IdCart);
                if (temp == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }


                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.Parameters = ResponseObject.Serialize<List<Lanlanix.BLCart.Cart.Product.CartProduct>>(temp.ProductQueue);
                return response;
            }
            catch (Exception e)
            {
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                Exception ee = new Exception("Error al Obtener productos del carrito:  " + Lanlanix.Shared.Request.ResponseObject.Serialize<CartRequest>(CartIndent), null);
                new ErrorHandler().ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Lighter summary: SetCartExtraInfo is applied to the loaded cart without validation or
        /// reload, and the whole cart is serialized.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetLightCartSummary(CartRequest CartIndent)
        {
            Lanlanix.Shared.Request.ResponseObject response = new Lanlanix.Shared.Request.ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            response.AllowApplyCoupons = Lanlanix.BLCart.Setting.Settings.AllowApplyCoupons;
            try
            {
                Lanlanix.BLCart.Cart.Cart temp = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartIndent.IdCart);

                if (temp == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }

                temp = Lanlanix.BLCart.Cart.Cart.SetCartExtraInfo(temp);

                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(temp);

                return response;
            }
            catch (Exception e)
            {
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                Exception ee = new Exception("Error al Obtener carrito:  " + Lanlanix.Shared.Request.ResponseObject.Serialize<CartRequest>(CartIndent), null);
                new ErrorHandler().ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Valida que un cupón de descuento pueda ser agregado a un carrito
        /// </summary>
        /// <param name="IDCart">El id del carrito </param>
        /// <param name="cupon">El código del cupón</param>
        /// <param name="SKU">El SKU del producto</param>
        /// <param name="IDProduct">El id del producto</param>
        /// <param name="IDAttribute">El id del atributo del producto</param>
        /// <param name="Quantity">La cantidad del producto</param>
        /// <returns>Mensaje de validación</returns>
        public Lanlanix.Shared.Request.ResponseObject ValidateAddGiftCertificateCuponToCart(string IDCart, string cupon, string SKU, string IDProduct, string IDAttribute, string Quantity)
        {
            // Checks a gift certificate coupon for one product in a cart. Before the coupon check,
            // the product's discount is read with GETProductDiscountFromDB and passed in a
            // one-item list to GetProductsDiscount for the cart. A null result from the coupon
            // check becomes INF0001, and the null is still serialized.
            Lanlanix.Shared.Request.ResponseObject response = new Lanlanix.Shared.Request.ResponseObject();
            try
            {

                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };
                #region msgs
                List<string> msgs = new List<string>();
                #endregion
                #region discount by body and service
                // IDProduct and IDCart are parsed here, while IDAttribute and Quantity are parsed
                // only at the coupon check, so bad values there fail after the discount step has
                // already run.
                Lanlanix.BLPrilevo.srv_Discount.InfoArticulo _productDiscount =
                  Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.GETProductDiscountFromDB(cupon,
                  int.Parse(IDProduct),
                                             SKU,
                                            Guid.Parse(IDCart));
                System.Collections.Generic.List<Lanlanix.BLPrilevo.srv_Discount.InfoArticulo> _productsDiscount = new List<Lanlanix.BLPrilevo.srv_Discount.InfoArticulo>();
                _productsDiscount.Add(_productDiscount);

                Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.GetProductsDiscount(IDCart, _productsDiscount);

                #endregion

                //Se toma el cupón
                Lanlanix.BLCart.Promotion.Coupon.AddOrDeleteCouponResult lvResult =
                   Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.ValidateAddGiftCertificateCuponToCart(Guid.Parse(IDCart), cupon, SKU, int.Parse(IDProduct), int.Parse(IDAttribute), int.Parse(Quantity));

                // Only a null result counts as failure. Any AddOrDeleteCouponResult, whatever it
                // holds, keeps OK0001 and IsValid true.
                if (lvResult == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "INF0001" };
                }

                response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Promotion.Coupon.AddOrDeleteCouponResult>(lvResult);
                return response;
            }
            catch (Exception e)
            {
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// POST form of the same check, with typed fields, so no string parsing happens here. The
        /// cart id is turned into text only for GetProductsDiscount.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject ValidateAddGiftCertificateCuponToCartPOST(CouponRequest request)
        {
            Lanlanix.Shared.Request.ResponseObject response = new Lanlanix.Shared.Request.ResponseObject();
            try
            {

                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };
                #region msgs
                List<string> msgs = new List<string>();
                #endregion
                #region discount by body and service
                Lanlanix.BLPrilevo.srv_Discount.InfoArticulo _productDiscount =
                  Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.GETProductDiscountFromDB(request.Coupon,
                  request.IDProduct,
                                             request.SKU,
                                            request.IDCart);
                System.Collections.Generic.List<Lanlanix.BLPrilevo.srv_Discount.InfoArticulo> _productsDiscount = new List<Lanlanix.BLPrilevo.srv_Discount.InfoArticulo>();
                _productsDiscount.Add(_productDiscount);

                Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.GetProductsDiscount(request.IDCart.ToString(), _productsDiscount);

                #endregion

                //Se toma el cupón
                Lanlanix.BLCart.Promotion.Coupon.AddOrDeleteCouponResult lvResult =
                   Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.ValidateAddGiftCertificateCuponToCart(request.IDCart, request.Coupon, request.SKU, request.IDProduct, request.IDAttribute, request.Quantity);

                if (lvResult == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "INF0001" };
                }

                response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Promotion.Coupon.AddOrDeleteCouponResult>(lvResult);
                return response;
            }
            catch (Exception e)
            {
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Requests external discounts for a cart, applies them through ProcessExternalDiscount,
        /// and reports coupons as rejected or not applied. The reply is valid when at least one
        /// validated entry has Aplicado 1 and processing succeeded, or in the ConvenioCodigo 9700
        /// case with empty lists. Otherwise it returns DKDISCINF0001 or DKDISCINF0002 with the
        /// coupon list.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject ApplyCouponsFromDokka(string IDCart)
        {
            Lanlanix.Shared.Request.ResponseObject response = new Lanlanix.Shared.Request.ResponseObject();

            try
            {

                Guid lvIDCart;
                // A cart id that is not a GUID returns GUIDTYP001 with WithErrors true, before any
                // other work.
                if (!Guid.TryParse(IDCart, out lvIDCart))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "GUIDTYP001" };
                    return response;
                }

                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "DKDISCOK0001" };

                List<Lanlanix.BLPrilevo.CartProcess.CouponsResponse> responseCupons = new List<Lanlanix.BLPrilevo.CartProcess.CouponsResponse>();
                // The discount answer comes back as text. Empty or null means no answer and gives
                // DKDISCINF0001.
                string resultdescuentos = Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.ApplyCouponsFromDokka(IDCart);
                if (resultdescuentos != null && resultdescuentos != "")
                {
                    // Timeout text inside the answer itself returns CODETIMEOUT0001 with an empty
                    // coupon list.
                    if (resultdescuentos.Contains("timed out") || resultdescuentos.Contains("timeout"))
                    {
                        response.IsValid = false;
                        response.Messages = new List<string>() { "CODETIMEOUT0001" };
                        response.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.CartProcess.CouponsResponse>>(responseCupons);
                        return response;
                    }

                    // ProcessExternalDiscount runs for the cart whatever the answer contains; its
                    // bool matters only when some coupon was applied.
                    Lanlanix.BLPrilevo.CartProcess.ExternalDiscount descuentosdalvolio = ResponseObject.Deserialize<Lanlanix.BLPrilevo.CartProcess.ExternalDiscount>(resultdescuentos);
                    bool resExtre = Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.ProcessExternalDiscount(IDCart);

                    // Example: validated [A Aplicado 1, B Aplicado 0], rejected [C with message
                    // m], processing true. The reply stays DKDISCOK0001 and lists C as Rejected
                    // with "C: m" and B as ActiveNonApplied with "B: no aplicado". With processing
                    // false, the same list returns under DKDISCINF0001.
                    if (descuentosdalvolio.ImpulsoComercialValidado != null && descuentosdalvolio.ImpulsoComercialValidado.Any(a => a.Aplicado == 1))
                    {
                        if (!resExtre)
                        {
                            response.IsValid = false;
                            response.Messages = new List<string>() { "DKDISCINF0001" };
                        }

                        //Agregar errores
                        if (descuentosdalvolio.ImpulsoComercialRechazado != null && descuentosdalvolio.ImpulsoComercialRechazado.Count > 0)
                        {
                            foreach (var item in descuentosdalvolio.ImpulsoComercialRechazado)
                            {
                                Lanlanix.BLPrilevo.CartProcess.CouponsResponse newcoup = new Lanlanix.BLPrilevo.CartProcess.CouponsResponse();
                                newcoup.Code = item.Codigo;
                                // Each rejected entry's Estado is read for its Mensaje, so a null
                                // Estado throws and the catch answers.
                                newcoup.Message = item.Codigo + ": " + item.Estado.Mensaje;
                                newcoup.ListType = (int)Lanlanix.BLPrilevo.CartProcess.CouponsListType.Rejected;
                                responseCupons.Add(newcoup);
                            }
                        }

                        if (descuentosdalvolio.ImpulsoComercialValidado != null && descuentosdalvolio.ImpulsoComercialValidado.Any(a => a.Aplicado == 0))
                        {
                            foreach (var item in descuentosdalvolio.ImpulsoComercialValidado.Where(a => a.Aplicado == 0))
                            {
                                Lanlanix.BLPrilevo.CartProcess.CouponsResponse newcoup = new Lanlanix.BLPrilevo.CartProcess.CouponsResponse();
                                newcoup.Code = item.Codigo;
                                newcoup.Message = item.Codigo+": no aplicado";
                                newcoup.ListType = (int)Lanlanix.BLPrilevo.CartProcess.CouponsListType.ActiveNonApplied;
                                responseCupons.Add(newcoup);
                            }
                        }
                    }
                    else
                    {
                        // With no applied entry, the reply is DKDISCINF0002, and rejected and
                        // not-applied entries are listed in the same way.
                        response.IsValid = false;
                        response.Messages = new List<string>() { "DKDISCINF0002" };
                        if (descuentosdalvolio.ImpulsoComercialRechazado != null && descuentosdalvolio.ImpulsoComercialRechazado.Count > 0)
                        {
                            foreach (var item in descuentosdalvolio.ImpulsoComercialRechazado)
                            {
                                Lanlanix.BLPrilevo.CartProcess.CouponsResponse newcoup = new Lanlanix.BLPrilevo.CartProcess.CouponsResponse();
                                newcoup.Code = item.Codigo;
                                newcoup.Message = item.Codigo + ": " + item.Estado.Mensaje;
                                newcoup.ListType = (int)Lanlanix.BLPrilevo.CartProcess.CouponsListType.Rejected;
                                responseCupons.Add(newcoup);
                            }
                        }

                        if (descuentosdalvolio.ImpulsoComercialValidado != null)
                        {
                            if (descuentosdalvolio.ImpulsoComercialValidado.Any(a => a.Aplicado == 0))
                            {
                                foreach (var item in descuentosdalvolio.ImpulsoComercialValidado.Where(a => a.Aplicado == 0))
                                {
                                    Lanlanix.BLPrilevo.CartProcess.CouponsResponse newcoup = new Lanlanix.BLPrilevo.CartProcess.CouponsResponse();
                                    newcoup.Code = item.Codigo;
                                    newcoup.Message = item.Codigo + ": no aplicado";
                                    newcoup.ListType = (int)Lanlanix.BLPrilevo.CartProcess.CouponsListType.ActiveNonApplied;
                                    responseCupons.Add(newcoup);
                                }
                            }
                        }


                        // One exception: ConvenioCodigo "9700" with both lists null or empty is
                        // reported as valid with CONVOK0001.
                        if (descuentosdalvolio.ConvenioCodigo == "9700" && (descuentosdalvolio.ImpulsoComercialValidado == null || descuentosdalvolio.ImpulsoComercialValidado.Count == 0) && (descuentosdalvolio.ImpulsoComercialRechazado == null || descuentosdalvolio.ImpulsoComercialRechazado.Count == 0))
                        {
                            response.IsValid = true;
                            response.Messages = new List<string>() { "CONVOK0001" };
                        }
                    }
                }
                else
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "DKDISCINF0001" };
                    //error, sin respuesta.
                }

                // On these paths Parameters holds the coupon list, which is empty when nothing was
                // rejected or left unapplied.
                response.Parameters = ResponseObject.Serialize<List<Lanlanix.BLPrilevo.CartProcess.CouponsResponse>>(responseCupons);
                return response;
            }
            catch (Exception e)
            {
                // Logs the cart id first and then the error. A timeout message replaces the codes
                // with CODETIMEOUT0001.
                Exception ee = new Exception("ApplyCouponsFromDokka/" + IDCart, null);
                new ErrorHandler().ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                if (e.Message.Contains("timed out") || e.Message.Contains("timeout"))
                {
                    response.Messages = new List<string>() { "CODETIMEOUT0001" };
                }
                return response;
            }
        }

        /// <summary>
        /// Turns the senior discount request on or off for a cart. Both arguments are checked
        /// before the cart is touched: a bad GUID returns PROLIST0003, and text that bool.TryParse
        /// rejects returns BOOLTYP0001. Both "true" and "False" are accepted, since bool parsing
        /// ignores case.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject SetSeniorDiscountRequest(string cartId, string isRequested)
        {
            Lanlanix.Shared.Request.ResponseObject result = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                Guid idCart;
                if (!Guid.TryParse(cartId, out idCart))
                {
                    result.IsValid = false;
                    result.WithErrors = true;
                    result.Messages = new List<string>() { "PROLIST0003" };
                    return result;
                }
                bool requested;
                if (!bool.TryParse(isRequested, out requested))
                {
                    result.IsValid = false;
                    result.WithErrors = true;
                    result.Messages = new List<string>() { "BOOLTYP0001" };
                    return result;
                }

                // Guid.Parse cannot fail here because TryParse already accepted the same text.
                Lanlanix.BLCart.Cart.Cart cart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(Guid.Parse(cartId));
                result.IsValid = true;
                if (cart == null)
                {
                    result.IsValid = false;
                    result.Messages = new List<string>() { "CARVAL0001" };
                    return result;
                }

                // The flag is written and persisted with UpdateCartToDB. When the flag is turned
                // off, CleanExternalDiscountResponse then runs for the cart.
                cart.PurchaseInfo.IsSeniorDiscountApplied = bool.Parse(isRequested);
                cart.UpdateCartToDB();

                result.Messages = new List<string>() { "OK0001" };

                if (!requested)
                {
                    CartCheckoutPrilevo.CleanExternalDiscountResponse(idCart);
                }
                return result;

            }
            catch (Exception e)
            {
                // Exceptions are rethrown instead of being turned into an error reply, so they
                // reach the service caller.
                throw e;
            }
        }

        /// <summary>
        /// Loads a purchase by numeric id. A missing purchase gives INF0001 with null serialized,
        /// and a non-numeric id reaches the catch.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetPurchaseByIDPurchase(string IDPurchase)
        {
            Lanlanix.Shared.Request.ResponseObject result = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                result.IsValid = true;
                result.WithErrors = false;
                result.Messages = new List<string>() { "OK0001" };
                Lanlanix.BLPrilevo.CartProcess.Purchase purchase = Lanlanix.BLPrilevo.CartProcess.Purchase.GetPurchaseByIDPurchase(long.Parse(IDPurchase));
                if (purchase == null)
                {
                    result.Messages = new List<string>() { "INF0001" };
                    result.IsValid = false;
                }
                result.Parameters = ResponseObject.Serialize<Lanlanix.BLPrilevo.CartProcess.Purchase>(purchase);
                return result;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                result = result.ErrorResponseResult(result);
                return result;
            }
        }

        /// <summary>
        /// Records a purchase made outside the cart. ValidateData returns no Message when the
        /// request is acceptable. The purchase is then saved, an approved card response and the
        /// inventory details are stored, and the purchase goes through its status and flag updates.
        /// If either store step fails, the purchase is removed and ERROR002 is returned.
        /// </summary>
        public Lanlanix.BLCart.ExternalPurchase.ExternalPurchaseResponse SaveExternalPurchase(Lanlanix.BLCart.ExternalPurchase.ExternalPurchaseRequest request)
        {
            Lanlanix.BLCart.ExternalPurchase.ExternalPurchaseResponse response = new Lanlanix.BLCart.ExternalPurchase.ExternalPurchaseResponse();
            response.Success = true;
            try
            {
                Lanlanix.BLCart.ExternalPurchase.InternalResponse validateData = Lanlanix.BLCart.ExternalPurchase.CartDTO.ValidateData(request);
                // A Message from ValidateData is returned as the reply with Success false.
                if (validateData.Message == null)
                {
                    long? IDPurchase = Lanlanix.BLCart.ExternalPurchase.CartDTO.SavePurchase(validateData.Cart, (short)Lanlanix.Shared.Enums.SourceApp.WebWcf, request.UserID, request.ProgID);
                    // Only a positive id counts as saved; null or 0 gives ERROR002 without any
                    // removal.
                    if (IDPurchase.HasValue && IDPurchase > 0)
                    {
                        // The stored card response uses fixed approved values (response 1, code
                        // 00). Only the authorization and reference come from the cart's payment
                        // method, and the order id is the new purchase id as text.
                        bool res1 = Lanlanix.BLCart.Cart.Purchase.PurchaseManager.saveCredomaticResponse(new Credomatic.CredomaticResponse
                        {
                            Avsresponse = null,
                            Authcode = validateData.Cart.PurchaseInfo.CartPaymentMethod.Authorization,
                            Cvvresponse = null,
                            Orderid = IDPurchase.ToString(),
                            Response = 1,
                            Responsetext = "Transaction is approved",
                            Response_code = "00",
                            Transactionid = validateData.Cart.PurchaseInfo.CartPaymentMethod.Reference
                        }, IDPurchase.Value, "CHEKCOUT", validateData.Cart.Client.IdClient.ToString());

                        bool res2 = Lanlanix.BLCart.ExternalPurchase.CartDTO.SaveInventoryInfo(request.ArrayOfInventoryDetail, request.UserID, request.ProgID, IDPurchase.Value);

                        if (!res1 || !res2)
                        {
                            // Removal follows a failure of either store step, before ERROR002 is
                            // returned.
                            Lanlanix.BLCart.ExternalPurchase.CartDTO.RemoveExternalPurchase(IDPurchase.Value);
                            response.Response = new Lanlanix.BLCart.ExternalPurchase.Message() { Code = "ERROR002", Description = "No se puedo guardar la compra" };
                            response.Success = false;
                            return response;
                        }
                        else
                        {
                            response.Response = new Lanlanix.BLCart.ExternalPurchase.Message() { Code = "OK0001", Description = "Completado con éxito" };
                        }

                        // The status moves from Nueva to Procesada. The confirmation-email flag is
                        // set between the two, and the invoice-email and historical flags after
                        // them. These run after OK0001 is set, so if one throws, the catch
                        // replaces the reply with ERROR001 and no removal happens.
                        new Lanlanix.BLCart.Cart.Cart().UpdatePurchaseStatus(IDPurchase.Value, (byte)Lanlanix.BLCart.Enums.PurchaseStatus.Nueva);
                        Lanlanix.BLCart.Cart.Purchase.PurchaseManager.UpdateFlags(Lanlanix.BLCart.Cart.Purchase.PurchaseManager.PurchaseFlags.ConfirmationEmailSent, IDPurchase.Value, true);
                        new Lanlanix.BLCart.Cart.Cart().UpdatePurchaseStatus(IDPurchase.Value, (byte)Lanlanix.BLCart.Enums.PurchaseStatus.Procesada);
                        Lanlanix.BLCart.Cart.Purchase.PurchaseManager.UpdateFlags(Lanlanix.BLCart.Cart.Purchase.PurchaseManager.PurchaseFlags.InvoiceEmailSent, IDPurchase.Value, true);
                        Lanlanix.BLCart.Cart.Purchase.PurchaseManager.UpdateFlags(Lanlanix.BLCart.Cart.Purchase.PurchaseManager.PurchaseFlags.IsHistorical, IDPurchase.Value, true);
                    }
                    else
                    {
                        response.Response = new Lanlanix.BLCart.ExternalPurchase.Message() { Code = "ERROR002", Description = "No se puedo guardar la compra" };
                        response.Success = false;
                    }
                }
                else
                {
                    response.Success = false;
                    response.Response = validateData.Message;

                }
                return response;
            }
            catch (Exception e)
            {
                // Logs the error and the serialized request, then answers ERROR001 with Success
                // false.
                new ErrorHandler().ErrorLog(e, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                Exception ee = new Exception("Error al insertar orden externa:  " + Lanlanix.Shared.Request.ResponseObject.Serialize<Lanlanix.BLCart.ExternalPurchase.ExternalPurchaseRequest>(request), null);
                new ErrorHandler().ErrorLog(ee, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                response.Success = false;
                response.Response = new Lanlanix.BLCart.ExternalPurchase.Message() { Code = "ERROR001", Description = "Error interno del proceso" };
                return response;
            }
        }

        /// <summary>
        /// Validation comes first: any code from NPS.ValidateRequest is returned as the messages,
        /// with Parameters null. Otherwise the save result selects OK0001 or INF0001 and is
        /// serialized.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject SaveNPS(Lanlanix.BLPrilevo.NPS.NPS request)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();

            try
            {
                resultResponse.WithErrors = false;
                resultResponse.IsValid = true;

                var validationRequest = Lanlanix.BLPrilevo.NPS.NPS.ValidateRequest(request);

                if (validationRequest.Any())
                {
                    resultResponse.IsValid = false;
                    resultResponse.Messages = validationRequest;
                    resultResponse.Parameters = null;
                    return resultResponse;
                }

                bool resultado = Lanlanix.BLPrilevo.NPS.NPS.SaveNPS(request);
                if (resultado)
                {
                    resultResponse.Messages = new List<string> { "OK0001" };
                }
                else
                {
                    resultResponse.Messages = new List<string> { "INF0001" };
                    resultResponse.IsValid = false;
                }

                resultResponse.Parameters = ResponseObject.Serialize<bool>(resultado);

                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }

        /// <summary>
        /// Same bool-to-reply mapping, for purchase satisfaction surveys.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject SaveSatisfactionPurchaseSurvey(Lanlanix.BLPrilevo.SatisfactionPurchaseSurvey.SatisfactionPurchaseSurvey request)
        {
            Lanlanix.Shared.Request.ResponseObject resultResponse = new Lanlanix.Shared.Request.ResponseObject();
            try
            {
                resultResponse.WithErrors = false;
                resultResponse.IsValid = true;
                resultResponse.Messages = new List<string>() { "OK0001" };
                bool resultado = Lanlanix.BLPrilevo.SatisfactionPurchaseSurvey.SatisfactionPurchaseSurvey.SaveSatisfactionPurchaseSurvey(request);
                if (resultado)
                {
                    resultResponse.Messages = new List<string>() { "OK0001" };
                }
                else
                {
                    resultResponse.Messages = new List<string>() { "INF0001" };
                    resultResponse.IsValid = false;
                }
                resultResponse.Parameters = ResponseObject.Serialize<bool>(resultado);
                return resultResponse;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
                resultResponse = resultResponse.ErrorResponseResult(resultResponse);
                return resultResponse;
            }
        }


        /// <summary>
        /// Calls SendToPrilevo on a new Lanlanix.BLBomba CartCheckoutPrilevo, a different type from
        /// the Lanlanix.BLPrilevo one used elsewhere in this class. It returns true whenever that
        /// call returns, and exceptions are not caught.
        /// </summary>
        public bool SendToPrilevo()
        {
            new Lanlanix.BLBomba.CartProcess.CartCheckoutPrilevo().SendToPrilevo();
            return true;
        }
        /// <summary>
        /// Parses idpurchase as a long and returns the bool from the static BLPrilevo
        /// SendToPrilevoWCF; bad input throws to the caller.
        /// </summary>
        public bool SendToPrilevoWCF(string idpurchase)
        {
            return Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.SendToPrilevoWCF(long.Parse(idpurchase));
        }
    }
}
