/*
 * Exposes the IBombaCart operations. Most of them wrap calls into the cart, product, inventory,
 * exchange and client business classes in a ResponseObject, whose IsValid, WithErrors, Messages
 * and Parameters fields report the outcome. Checkout operations load a CartCheckoutPrilevo by cart
 * id or by invoice number, copy the request's payment options onto it and run one of its checkout
 * routines. Inventory operations query an external inventory source and replace the temporary rows
 * stored for the request's IDCart. They optionally store shop distances, and only then ask
 * InventoryResponse for availability of that same cart. The class has no fields, so calls share
 * data only through those stores.
 */
using BLEcommerce.Config.Error;
using Lanlanix.Shared.Request;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using Lanlanix.BLCart.Setting;
using Lanlanix.BLCart.Cart.Client;
using Lanlanix.BLCart.Client;
using Lanlanix.BLCart.Promotion.Coupon;
using Lanlanix.BLBomba.CartProcess;
using Lanlanix.BLPrilevo.CartProcess;
using Lanlanix.Shared.Utilities;
using System.Web.Security;
using Lanlanix.BLBomba.srv_Discount;
using Lanlanix.BLCart.Cart;
using Lanlanix.BLCart.Exception;
using Lanlanix.BLCart.Product;
using Lanlanix.BLCart.Product.Combos;
using Lanlanix.BLBomba.Product;
using Lanlanix.BLBomba.Inventory;
using Lanlanix.BLCart.Shop;
using Lanlanix.BLBomba.Zone;
using Lanlanix.BLBomba.Area;
using Lanlanix.BLBomba.Clients;
using Lanlanix.BLBomba.ClientAddress;
using Lanlanix.BLBomba.CreditCardCoupons;
using Lanlanix.BLBomba.ClientPhone;
using WcfLanlanixCart.srf_inventory;
using Lanlanix.BLBomba.ReceiptBombastore;
using Lanlanix.BLBomba.Purchase;
using Lanlanix.BLCart.Cart.Purchase;
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod;
using Lanlanix.BLBomba.FailedCart;
using System.Linq.Expressions;
using Lanlanix.BLBomba.SatisfactionPurchaseSurvey;
using Lanlanix.BLBomba.Exchange;
using Lanlanix.BLCart.Client.ClientAddress;
using Lanlanix.BLPrilevo.NPS;
using BLEcommerce.DAL.CartDAL.DAO.Model;
using Lanlanix.BLCart.Cart.Purchase.Shipping;
using BLEcommerce.DAL.CartDAL;
using System.Data.SqlClient;
using Lanlanix.BLCart.ECOMMERCE.Models;
using Lanlanix.BLBomba.GiftCards;
using Lanlanix.BLBomba.CountryArea;
using Lanlanix.BLPrilevo.Chain;
using ResponseObject = Lanlanix.Shared.Request.ResponseObject;
using CartCheckoutPrilevo = Lanlanix.BLBomba.CartProcess.CartCheckoutPrilevo;
using InventoryResponse = Lanlanix.BLBomba.Inventory.InventoryResponse;
using Product = Lanlanix.BLBomba.Product.Product;
using Constants = Lanlanix.Shared.Constants;


namespace WcfLanlanixCart
{
    /// <summary>
    /// Most operations follow one shape. The ResponseObject starts either optimistic (IsValid true
    /// with OK0001) or pessimistic (IsValid false), and a business call decides the final IsValid
    /// and message codes. The result object is usually serialized into Parameters even when it is
    /// empty, so callers must read IsValid before trusting Parameters. The catches log with the
    /// IDSourceApp setting parsed as a short and return ErrorResponseResult built from the response
    /// in progress. SetSeniorDiscountRequest is the exception: it rethrows instead.
    /// </summary>
    public class BombaCart : IBombaCart
    {
        #region "Inventory"
        /// <summary>
        /// This accessor and the other get… accessors beside it return a new default instance and
        /// touch no other state.
        /// </summary>
        public Lanlanix.BLBomba.Inventory.SearchInventory getSearchInventory()
        {
            return new Lanlanix.BLBomba.Inventory.SearchInventory();
        }
        public Lanlanix.BLBomba.Inventory.InventoryResponse getInventoryResponse()
        {
            return new Lanlanix.BLBomba.Inventory.InventoryResponse();
        }

        public Lanlanix.BLCart.Cart.SatisfactionSurvey getSatisfactionSurvey()
        {
            return new Lanlanix.BLCart.Cart.SatisfactionSurvey();
        }

        public Lanlanix.BLBomba.Product.Product getPrilevoProduct()
        {
            return new Lanlanix.BLBomba.Product.Product();
        }

        public Lanlanix.BLBomba.Exchange.Exchange getPrilevoExchange()
        {
            return new Lanlanix.BLBomba.Exchange.Exchange();
        }

        #region "Carrito de compras"

        /// <summary>
        /// Completes a card checkout after the 3D Secure step, finding the cart by an invoice or
        /// order number instead of a cart id. With UseFAC true, the number comes from
        /// FACRedirect3DSecureResponse.OrderID, so that object must be present or the call fails
        /// into the catch. Otherwise it is the InvoiceNumber decrypted from PaymentExtraInfo. Both
        /// lookups pass CardCredencialsSource.FAC as the source. The cart then runs Checkout(true),
        /// and the response is valid only when the cart reported no messages.
        /// </summary>
        public ResponseObject CartCheckout3DSecure(CartRequest CartInfo)
        {
            var response = new ResponseObject();
            // The response starts invalid, and only the end of a completed checkout can make it
            // valid, so every early return reports failure.
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                CartCheckoutPrilevo loCart = null;
                // Card text is required unless UseFAC is true. A request with neither stops here
                // with CARVAL0001 before any decryption or database work. That is the same code
                // used elsewhere for a missing cart.
                if (string.IsNullOrEmpty(CartInfo.PaymentExtraInfo) && CartInfo.UseFAC != true)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "CARVAL0001" };
                    return response;

                }

                // Text and Key must both be set before Decript3dSecure runs, because InvoiceNumber
                // is only read from creditcard afterwards. The key comes from the CredictKey app
                // setting. The decryption runs on both branches, but only the non-FAC branch reads
                // its InvoiceNumber.
                CreditCard creditcard = new CreditCard();
                response.Messages = new List<string>();
                creditcard.Text = CartInfo.PaymentExtraInfo;
                creditcard.Key = ConfigurationManager.AppSettings["CredictKey"];
                creditcard.Decript3dSecure();


                if (CartInfo.UseFAC == true)
                {
                    loCart = Lanlanix.BLCart.Cart.Cart.LoadCartByInvoceNumber<CartCheckoutPrilevo>(CartInfo.FACRedirect3DSecureResponse.OrderID,
                    (int)Lanlanix.Shared.Constants.CardCredencialsSource.FAC);
                }
                else
                {
                    loCart = Lanlanix.BLCart.Cart.Cart.LoadCartByInvoceNumber<CartCheckoutPrilevo>(creditcard.InvoiceNumber,
                    (int)Lanlanix.Shared.Constants.CardCredencialsSource.FAC);
                }

                // A null cart is turned into a thrown exception rather than a message code. The
                // catch below logs it, and the caller receives the generic error result. The
                // exception text treats a missing cart as an invoice that has already been paid.
                if (loCart == null)
                {
                    throw new Exception("Payment alredy done");
                }
                // Checkout(true) receives no request data, so every payment option it may need is
                // copied onto the loaded cart first. CustomerReference is the client id as text.
                // Messages is replaced with an empty list, so only messages produced by this
                // checkout reach the response.
                loCart.IsCardToSave = CartInfo.IsCardToSave;
                loCart.UseSavedCard = CartInfo.UseSavedCard;
                loCart.IDSavedCard = CartInfo.IDSavedCard;
                loCart.UseFAC = CartInfo.UseFAC;
                loCart.FACRedirect3DSecureResponse = CartInfo.FACRedirect3DSecureResponse;
                loCart.CustomerReference = CartInfo.IdClient.ToString();
                loCart.Messages = new List<string>();
                loCart.CreditCardText = CartInfo.PaymentExtraInfo;
                loCart.IDSavedCard = CartInfo.IDSavedCard;
                loCart.Checkout(true);
                response.Messages.AddRange(loCart.Messages);
                // IsValid is true only when Messages is still empty after checkout; one message of
                // any kind marks the call as failed. Parameters carries the serialized cart in
                // both outcomes, so callers can inspect its state after a refused payment.
                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.WithErrors = false;
                response.Parameters = ResponseObject.Serialize(loCart);
                return response;
            }
            catch (Exception ex)
            {
                // Shared error path. The exception is logged with the IDSourceApp setting parsed
                // as a short. ErrorResponseResult then receives the response built so far,
                // including any fields set before the failure.
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Checks out a cart by its id, in a fixed order. It loads the cart and copies the
        /// request's options, then validates the cart and drops the CARTADDVAL0001 code. It stops
        /// on any remaining validation message, then runs the optional card-bin coupon check. Only
        /// after all that does it call Checkout(true), so nothing reaches the payment step while
        /// validation or the coupon check reports a problem.
        /// </summary>
        public ResponseObject CartCheckout(CartRequest CartInfo)
        {
            var response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                CartCheckoutPrilevo loCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<CartCheckoutPrilevo>(CartInfo.IdCart);
                if (loCart != null)
                {
                    // SetNotDifferentPrice and the IsValid flag are set on the cart before
                    // ValidateCart runs, the same order the other checkout paths use. The request
                    // options are copied here so that validation and checkout both see them.
                    loCart.SetNotDifferentPrice();
                    loCart.IsValid = true;
                    loCart.IsCardToSave = CartInfo.IsCardToSave;
                    loCart.UseSavedCard = CartInfo.UseSavedCard;
                    loCart.IDSavedCard = CartInfo.IDSavedCard;
                    loCart.UseFAC = CartInfo.UseFAC;
                    // Unlike the 3D Secure paths, this path also copies IsAMEX and the purchase's
                    // OnBehalf value before validation.
                    loCart.IsAMEX = CartInfo.IsAMEX;
                    loCart.FACRedirect3DSecureResponse = CartInfo.FACRedirect3DSecureResponse;
                    loCart.CustomerReference = CartInfo.IdClient.ToString();
                    loCart.CreditCardText = CartInfo.PaymentExtraInfo;
                    loCart.PurchaseInfo.OnBehalf = CartInfo.PurchaseOnBehalf;
                    loCart.Messages = new List<string>();
                }
                // This null check comes after the block above, which is skipped for a null cart. A
                // missing cart therefore yields CARVAL0001 with nothing else changed.
                if (loCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "CARVAL0001" };
                    return response;
                }

                // AddRange needs Messages to exist already. Nothing in this method assigns it
                // before this point, so the method relies on a new ResponseObject already holding
                // a list.
                response.Messages.AddRange(loCart.ValidateCart());

                // CARTADDVAL0001 is the one validation code tolerated on this path: it is removed
                // and checkout may continue. Example: if ValidateCart returns only CARTADDVAL0001,
                // the list ends up empty and the call proceeds. If it returns CARTADDVAL0001 and
                // one other code, that other code remains and the call stops. Single throws if the
                // code appears twice, which sends the request to the catch.
                if (response.Messages.Any(a => a == "CARTADDVAL0001"))
                {
                    string CARTADDVAL0001 = response.Messages.Single(r => r == "CARTADDVAL0001");
                    response.Messages.Remove(CARTADDVAL0001);
                }

                if (response.Messages.Count > 0)
                {
                    response.IsValid = false;
                    return response;
                }

                // The setting is compared with the exact string "True", so any other spelling,
                // including "true", turns the check off. The check only runs when the cart has
                // gift certificate coupons. A non-empty result from ValidateCardBinCouponsTOKEN
                // becomes the only message, the cart is serialized, and the call returns with
                // IsValid still false.
                if (Settings.ValidateBinsCoupons == "True")
                {
                    if (loCart.PurchaseInfo.GiftCertificateCouponList != null && loCart.PurchaseInfo.GiftCertificateCouponList.Count > 0)
                    {
                        var responseCoupon = loCart.ValidateCardBinCouponsTOKEN(CartInfo.IdCart);
                        if (responseCoupon != null && responseCoupon != "")
                        {
                            response.Messages = new List<string> { responseCoupon };
                            response.Parameters = ResponseObject.Serialize(loCart);
                            return response;
                        }
                    }                    
                }

                // Checkout(true) writes its outcome into loCart.Messages rather than returning it;
                // those messages decide IsValid below.
                loCart.Checkout(true);
                
                response.Messages.AddRange(loCart.Messages);
                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.WithErrors = false;
                response.Parameters = ResponseObject.Serialize(loCart);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        /// <summary>
        /// Same lookup and option copying as CartCheckout3DSecure, but the cart runs
        /// FACCheckout(true) instead of Checkout(true). The lookup still passes
        /// CardCredencialsSource.FAC as the source. A missing cart again becomes a thrown exception
        /// that ends in the generic error result.
        /// </summary>
        public ResponseObject OrderConfirmFAC(CartRequest CartInfo)
        {
            var response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                CartCheckoutPrilevo loCart = null;
                if (string.IsNullOrEmpty(CartInfo.PaymentExtraInfo) && CartInfo.UseFAC != true)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "CARVAL0001" };
                    return response;

                }

                CreditCard creditcard = new CreditCard();
                response.Messages = new List<string>();
                creditcard.Text = CartInfo.PaymentExtraInfo;
                creditcard.Key = ConfigurationManager.AppSettings["CredictKey"];
                creditcard.Decript3dSecure();


                if (CartInfo.UseFAC == true)
                {
                    loCart = Lanlanix.BLCart.Cart.Cart.LoadCartByInvoceNumber<CartCheckoutPrilevo>(CartInfo.FACRedirect3DSecureResponse.OrderID,
                    (int)Lanlanix.Shared.Constants.CardCredencialsSource.FAC);
                }
                else
                {
                    loCart = Lanlanix.BLCart.Cart.Cart.LoadCartByInvoceNumber<CartCheckoutPrilevo>(creditcard.InvoiceNumber,
                    (int)Lanlanix.Shared.Constants.CardCredencialsSource.FAC);
                }

                if (loCart == null)
                {
                    throw new Exception("Payment alredy done");
                }
                loCart.IsCardToSave = CartInfo.IsCardToSave;
                loCart.UseSavedCard = CartInfo.UseSavedCard;
                loCart.IDSavedCard = CartInfo.IDSavedCard;
                loCart.UseFAC = CartInfo.UseFAC;
                loCart.FACRedirect3DSecureResponse = CartInfo.FACRedirect3DSecureResponse;
                loCart.CustomerReference = CartInfo.IdClient.ToString();
                loCart.Messages = new List<string>();
                loCart.CreditCardText = CartInfo.PaymentExtraInfo;
                loCart.IDSavedCard = CartInfo.IDSavedCard;
                // FACCheckout(true) leaves its outcome in the cart's Messages, which are copied
                // into the response and decide IsValid.
                loCart.FACCheckout(true);
                response.Messages.AddRange(loCart.Messages);
                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.WithErrors = false;
                response.Parameters = ResponseObject.Serialize(loCart);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Same flow as OrderConfirmFAC, with PowerTranzCheckout(true) as the final step. The cart
        /// is found through FACRedirect3DSecureResponse.OrderID when UseFAC is true, or through the
        /// decrypted invoice number otherwise. Both lookups pass CardCredencialsSource.FAC.
        /// </summary>
        public ResponseObject OrderConfirmPowerTranz(CartRequest CartInfo)
        {
            var response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                CartCheckoutPrilevo loCart = null;
                if (string.IsNullOrEmpty(CartInfo.PaymentExtraInfo) && CartInfo.UseFAC != true)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "CARVAL0001" };
                    return response;

                }

                CreditCard creditcard = new CreditCard();
                response.Messages = new List<string>();
                creditcard.Text = CartInfo.PaymentExtraInfo;
                creditcard.Key = ConfigurationManager.AppSettings["CredictKey"];
                creditcard.Decript3dSecure();


                if (CartInfo.UseFAC == true)
                {
                    loCart = Lanlanix.BLCart.Cart.Cart.LoadCartByInvoceNumber<CartCheckoutPrilevo>(CartInfo.FACRedirect3DSecureResponse.OrderID,
                    (int)Lanlanix.Shared.Constants.CardCredencialsSource.FAC);
                }
                else
                {
                    loCart = Lanlanix.BLCart.Cart.Cart.LoadCartByInvoceNumber<CartCheckoutPrilevo>(creditcard.InvoiceNumber,
                    (int)Lanlanix.Shared.Constants.CardCredencialsSource.FAC);
                }

                if (loCart == null)
                {
                    throw new Exception("Payment alredy done");
                }
                loCart.IsCardToSave = CartInfo.IsCardToSave;
                loCart.UseSavedCard = CartInfo.UseSavedCard;
                loCart.IDSavedCard = CartInfo.IDSavedCard;
                loCart.UseFAC = CartInfo.UseFAC;
                loCart.FACRedirect3DSecureResponse = CartInfo.FACRedirect3DSecureResponse;
                loCart.CustomerReference = CartInfo.IdClient.ToString();
                loCart.Messages = new List<string>();
                loCart.CreditCardText = CartInfo.PaymentExtraInfo;
                loCart.IDSavedCard = CartInfo.IDSavedCard;
                // PowerTranzCheckout(true) reports only through loCart.Messages, so an empty list
                // after this call is what makes the response valid.
                loCart.PowerTranzCheckout(true);
                response.Messages.AddRange(loCart.Messages);
                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.WithErrors = false;
                response.Parameters = ResponseObject.Serialize(loCart);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        #endregion

        #region "Carrito de compras - Step 2" 

        /// <summary>
        /// Adds or replaces the delivery address of a cart. The request's client id is overwritten
        /// with the owner of the loaded cart, so the caller's IdClient never decides whose address
        /// is stored. The cart's own messages are appended in both outcomes. AddedAddress is
        /// serialized only when AddReplaceClientAddress succeeded.
        /// </summary>
        public ResponseObject AddAddressToCart(CartRequest CartAddress)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                CartCheckoutPrilevo Cart = Lanlanix.BLCart.Cart.Cart.LoadCartById<CartCheckoutPrilevo>(CartAddress.IdCart);
                if (Cart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "CARVAL0001" };
                    return response;
                }
                int? AreaId = CartAddress.Address.IdDeliveryArea;
                CartAddress.IdClient = Cart.Client.IdClient;
                if (Cart.AddReplaceClientAddress(CartAddress.Address))
                {
                    response.IsValid = true;
                }
                else
                {
                    response.IsValid = false;
                }
                response.Messages.AddRange(Cart.Messages);
                if (response.IsValid)
                {
                    // Only the added address is returned, not the whole cart.
                    response.Parameters = ResponseObject.Serialize(Cart.AddedAddress);
                }
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        #endregion

        #region "Canjes"

        /// <summary>
        /// Upserts redemption exchanges sent as a Base64 string that must decode to a serialized
        /// DataTable. Rows are matched to stored exchanges by Codigo: matches are updated in place
        /// and new codes are added, all saved in one SaveChanges. ProcessExchanges runs only when
        /// that save wrote at least one row. A save that wrote nothing is reported as INF0001, with
        /// IsValid false and Parameters false.
        /// </summary>
        public ResponseObject GetExchanges(string request)
        {

            ResponseObject loReturn = new ResponseObject();
            // result holds the SaveChanges count. It stays 0 whenever nothing was saved, including
            // when the table had no rows.
            int result = 0;
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                DataTable Exchanges = new System.Data.DataTable();

                // The decoded text is deserialized into a DataTable. The loop below reads the
                // columns Laboratorio, Codigo, Descripcion, Mensaje cliente, FechaInicio,
                // FechaFinal and Escenario by name. A table missing any of them makes the DataRow
                // indexer throw, and the call ends in the catch with nothing saved.
                request = Settings.Base64Decode(request);

                List<Lanlanix.BLPrilevo.Model.Exchange> p = new List<Lanlanix.BLPrilevo.Model.Exchange>();
                Exchanges =ResponseObject.Deserialize<DataTable>(request);

                // One context spans the whole batch, and SaveChanges is only called after the
                // loop. A row that fails to parse therefore stops the request before anything is
                // written.
                using (var cx = new Lanlanix.BLPrilevo.Model.PELNEVOCartEntities())
                {
                    foreach (DataRow row in Exchanges.Rows)
                    {
                        var Laboratory = row["Laboratorio"].ToString();
                        var Code = row["Codigo"].ToString();
                        var Description = row["Descripcion"].ToString();
                        var CustomerMessage = row["Mensaje cliente"].ToString();
                        var StartDate = row["FechaInicio"].ToString();
                        var EndDate = row["FechaFinal"].ToString();
                        var Stage = row["Escenario"].ToString();
                        
                        // Codigo is the matching key. Existing rows get every field overwritten
                        // plus Update stamps of WCF; new rows get Create stamps of FSV.
                        // FechaInicio and FechaFinal go through DateTime.Parse with the server
                        // culture, and Escenario through int.Parse. An unparsable value in any row
                        // throws and rejects the whole batch.
                        if (cx.Exchanges.Any(a => a.Code == Code))
                        {
                            var Oc = cx.Exchanges.Where(a => a.Code == Code).FirstOrDefault();
                            Oc.Laboratory = Laboratory;
                            Oc.Code = Code;
                            Oc.Description = Description;
                            Oc.CustomerMessage = CustomerMessage;
                            Oc.StartDate = DateTime.Parse(StartDate);
                            Oc.EndDate = DateTime.Parse(EndDate);
                            Oc.Stage = int.Parse(Stage);
                            Oc.UpdateDate = DateTime.Now;
                            Oc.UpdateProgId = "WCF";
                            Oc.UpdateUserId = "WCF";

                        }
                        else
                        {
                            Lanlanix.BLPrilevo.Model.Exchange nc = new Lanlanix.BLPrilevo.Model.Exchange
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
                                CreateUserId = "FSV",
                            };
                            cx.Exchanges.Add(nc);
                        }

                    }

                    // SaveChanges returns the number of rows written. Example: a batch with one
                    // existing code and one new code writes two rows, so result is 2,
                    // ProcessExchanges runs and Parameters becomes true. An empty table writes
                    // none, skips ProcessExchanges and returns INF0001.
                    result = cx.SaveChanges();

                    if (result > 0)
                    {
                        cx.ProcessExchanges();
                    }


                }




                if (result == 0)
                {
                    loReturn.Messages = new List<string> { "INF0001" };
                    loReturn.IsValid = false;
                }

                loReturn.Parameters = ResponseObject.Serialize(result > 0 ? true : false);

                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }

        }

        /// <summary>
        /// Same upsert as GetExchanges, for a DataTable passed directly without the Base64 decoding
        /// and deserialization step. The same seven column names are required and the same
        /// all-or-nothing save applies. ProcessExchanges again runs only when rows were written.
        /// </summary>
        public ResponseObject GetExchangesII(DataTable request)
        {

            ResponseObject loReturn = new ResponseObject();
            int result = 0;
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                using (var cx = new Lanlanix.BLPrilevo.Model.PELNEVOCartEntities())
                {
                    foreach (DataRow row in request.Rows)
                    {
                        var Laboratory = row["Laboratorio"].ToString();
                        var Code = row["Codigo"].ToString();
                        var Description = row["Descripcion"].ToString();
                        var CustomerMessage = row["Mensaje cliente"].ToString();
                        var StartDate = row["FechaInicio"].ToString();
                        var EndDate = row["FechaFinal"].ToString();
                        var Stage = row["Escenario"].ToString();

                        if (cx.Exchanges.Any(a => a.Code == Code))
                        {
                            var Oc = cx.Exchanges.Where(a => a.Code == Code).FirstOrDefault();
                            Oc.Laboratory = Laboratory;
                            Oc.Code = Code;
                            Oc.Description = Description;
                            Oc.CustomerMessage = CustomerMessage;
                            Oc.StartDate = DateTime.Parse(StartDate);
                            Oc.EndDate = DateTime.Parse(EndDate);
                            Oc.Stage = int.Parse(Stage);
                            Oc.UpdateDate = DateTime.Now;
                            Oc.UpdateProgId = "WCF";
                            Oc.UpdateUserId = "WCF";
                            
                        }
                        else
                        {
                            Lanlanix.BLPrilevo.Model.Exchange nc = new Lanlanix.BLPrilevo.Model.Exchange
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
                                CreateUserId = "FSV",
                            };
                            cx.Exchanges.Add(nc);
                        }

                    }

                    result = cx.SaveChanges();

                    if (result > 0)
                    {
                        cx.ProcessExchanges();
                    }

                }

                if (result == 0)
                {
                    loReturn.Messages = new List<string> { "INF0001" };
                    loReturn.IsValid = false;
                }

                loReturn.Parameters = ResponseObject.Serialize(result > 0 ? true : false);

                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }

        }

        /// <summary>
        /// Builds a two-row table with the seven exchange columns and passes it through
        /// GetExchangesII, so calling it really writes or updates those exchanges in the store. The
        /// Codigo values "1" and "02" are compared as strings, so they are two separate codes.
        /// result is 1 when GetExchangesII reported IsValid and 0 otherwise, and Parameters carries
        /// that as a boolean.
        /// </summary>
        public ResponseObject TestExchange()
        {

            ResponseObject loReturn = new ResponseObject();
            int result = 0;
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };
                DataTable Exchanges = new System.Data.DataTable();
                Exchanges.TableName = "Canjes";
                Exchanges.Clear();
                Exchanges.Columns.Add("Laboratorio");
                Exchanges.Columns.Add("Codigo");
                Exchanges.Columns.Add("Descripcion");
                Exchanges.Columns.Add("Mensaje cliente");
                Exchanges.Columns.Add("FechaInicio");
                Exchanges.Columns.Add("FechaFinal");
                Exchanges.Columns.Add("Escenario");

                DataRow _ravi = Exchanges.NewRow();
                _ravi["Laboratorio"] = "test wcf";
                _ravi["Descripcion"] = "test wcf";
                _ravi["Mensaje cliente"] = "500";
                _ravi["FechaInicio"] = "2019-07-24 00:00:00.000";
                _ravi["FechaFinal"] = "2019-08-24 00:00:00.000";
                _ravi["Codigo"] = "1";
                _ravi["Escenario"] = "1";

                Exchanges.Rows.Add(_ravi);

                DataRow ravi = Exchanges.NewRow();
                ravi["Laboratorio"] = "test wcfII";
                ravi["Descripcion"] = "test wcfII";
                ravi["Mensaje cliente"] = "500";
                ravi["FechaInicio"] = "2019-07-24 00:00:00.000";
                ravi["FechaFinal"] = "2019-08-24 00:00:00.000";
                ravi["Codigo"] = "02";
                ravi["Escenario"] = "1";
                Exchanges.Rows.Add(ravi);

                result = this.GetExchangesII(Exchanges).IsValid ? 1 : 0;
                List<Lanlanix.BLPrilevo.Model.Exchange> p = new List<Lanlanix.BLPrilevo.Model.Exchange>();
                this.DataTableToJsonObj(Exchanges);
                ResponseObject.Serialize(Exchanges);

                loReturn.Parameters = ResponseObject.Serialize(result > 0 ? true : false);

                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }

        }
        /// <summary>
        /// Writes a DataTable as a JSON array with one object per row, using column names as keys.
        /// Every cell is converted with ToString and quoted through JsonConvert.ToString, so all
        /// values become JSON strings and DBNull becomes an empty string. Example: columns Codigo
        /// and Escenario with one row (1, 1) give [{"Codigo":"1","Escenario":"1"}]. A table with no
        /// rows returns null rather than an empty array.
        /// </summary>
        public string DataTableToJsonObj(DataTable dt)
        {
            DataSet ds = new DataSet();
            // Merging into a new DataSet makes the rows reachable as ds.Tables[0], which every
            // lookup below reads.
            ds.Merge(dt);
            StringBuilder JsonString = new StringBuilder();
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                JsonString.Append("[");
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    JsonString.Append("{");
                    // Within a row, every column except the last is followed by a comma. Names are
                    // written as they are; values go through JsonConvert.ToString, which adds the
                    // quotes and escapes quotes and control characters.
                    for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                    {
                        if (j < ds.Tables[0].Columns.Count - 1)
                        {
                            JsonString.Append("\"" + ds.Tables[0].Columns[j].ColumnName.ToString() + "\":" + JsonConvert.ToString(ds.Tables[0].Rows[i][j].ToString()) + ",");
                        }
                        else if (j == ds.Tables[0].Columns.Count - 1)
                        {
                            JsonString.Append("\"" + ds.Tables[0].Columns[j].ColumnName.ToString() + "\":" + JsonConvert.ToString(ds.Tables[0].Rows[i][j].ToString()));
                        }
                    }
                    // Every row's closing brace gets a comma except the last one, so the array
                    // never ends with a trailing comma.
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
        /// Returns every stored exchange. An empty list is still serialized into Parameters, but
        /// IsValid becomes false with INF0001, so callers can tell an empty store from success.
        /// </summary>
        public ResponseObject GetAllExchanges()
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                List<Exchange> lstResult = Exchange.GetAllExchanges();
                if (lstResult.Count <= 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(lstResult);

                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Returns the redemption rules for one SKU, with the same empty-list rule as
        /// GetAllExchanges: INF0001 and IsValid false, while Parameters still holds the serialized
        /// empty list.
        /// </summary>
        public ResponseObject GetRedemptionRules(string sku)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                List<RedemptionRule> lstResult = RedemptionRule.GetRedemptionRules(sku);
                if (lstResult.Count <= 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(lstResult);

                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        #endregion

        /// <summary>
        /// Forwards the raw obj string to the Clients.svc/SearchClientAddress operation through
        /// Settings.CallPostServiceMethod and returns its response unchanged. There is no try block
        /// here, so any exception from the call reaches the caller.
        /// </summary>
        public static ResponseObject SearchClientAddress(string obj)
        {
            string method = "Clients.svc/SearchClientAddress";
            return Settings.CallPostServiceMethod(obj, method);
        }

        /// <summary>
        /// Availability lookup through the InventarioClient service. The SKUs plus their box SKUs
        /// are sent as one comma-separated criterion. On success, the per-pharmacy quantities
        /// replace this cart's TempInventory rows and shop distances may be stored.
        /// InventoryResponse.GetProductInventory then builds the answer for the same cart. A failed
        /// service call is logged and reported as INF0001 instead of an error result.
        /// </summary>
        public ResponseObject GetProductsInventoryOLD(SearchInventory request)
        {
            var loReturn = new ResponseObject();
            GoogleApiResponse objResponse = new GoogleApiResponse();
            List<GoogleApiElement> lstDuration = new List<GoogleApiElement>();
            try
            {
                loReturn.WithErrors = false;
                loReturn.IsValid = true;
                loReturn.Messages = new List<string> { "OK0001" };



                srf_inventory.ResponseObject objInqResponse = new srf_inventory.ResponseObject();

                #region "Caja"
                // Valor is the plain concatenation of request.Skus and this string, with no
                // separator added between them. A non-empty box list therefore has to carry its
                // own leading comma to keep the criterion comma-separated.
                string sBoxInventorySku = InventoryResponse.GetBoxInventorySkus(request.Skus);
                #endregion

                // A new InventarioClient is created for every call and is closed or aborted before
                // the inner try ends, so no channel is kept between requests.
                InventarioClient wsClient = new InventarioClient();
                Criterio objCriterio = new Criterio { Separador = "," };
                objCriterio.Valor = request.Skus + sBoxInventorySku;
                string requestInvent = ResponseObject.Serialize(objCriterio);
                try
                {
                    // Close runs only after a successful call. On failure the channel is aborted
                    // instead, Ok is forced to false and the error is logged. The method then
                    // continues into the INF0001 branch rather than the outer catch.
                    objInqResponse = wsClient.ConsultarDisponibilidadSku(requestInvent);
                    wsClient.Close();
                }
                catch (Exception inven)
                {
                    wsClient.Abort();
                    objInqResponse.Ok = false;
                    Exception bus = new Exception("error al llamar servicio INVENT BUS: " + requestInvent, inven);
                    new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                }

                // Ok is false either because the service said so or because the call failed and
                // the catch above forced it.
                if (objInqResponse.Ok)
                {

                    // Value is converted to text and deserialized into InventarioPrd lines, each
                    // carrying a pharmacy code, a pharmacy name, a SKU and a quantity.
                    List<InventarioPrd> lstInventoryResponse = ResponseObject.Deserialize<List<InventarioPrd>>(
                        Convert.ToString(objInqResponse.Value));

                    #region Registro de inventario temporal
                    // Old temporary rows for this cart are deleted in their own context before the
                    // new ones are added, so each lookup replaces the data rather than
                    // accumulating it. Guid.Parse throws for an IDCart that is not a GUID, which
                    // sends the call to the catch.
                    using (var cx = new Lanlanix.BLPrilevo.Model.PELNEVOCartEntities())
                    {
                        cx.DeleteTempData(Guid.Parse(request.IDCart));
                    }

                    using (var cx = new Lanlanix.BLPrilevo.Model.PELNEVOCartEntities())
                    {
                        foreach (var oProd in lstInventoryResponse)
                        {
                            // Each inventory line becomes one TempInventory row keyed by the
                            // request's IDCart, with SERVICE as the program and user stamps. All
                            // rows are saved together by the SaveChanges after the loop.
                            Lanlanix.BLPrilevo.Model.TempInventory nc =
                            new Lanlanix.BLPrilevo.Model.TempInventory
                            {
                                Cantidad = Convert.ToInt32(oProd.Cantidad),
                                CodigoFarmacia = oProd.CodigoFarmacia,
                                Farmacia = oProd.Farmacia,
                                Sku = oProd.Sku,
                                IDCart = request.IDCart,
                                CreateDate = DateTime.Now,
                                CreateProgId = "SERVICE",
                                CreateUserId = "SERVICE"
                            };

                            cx.TempInventories.Add(nc);
                        }
                        cx.SaveChanges();
                    }
                    #endregion

                    // Distance data is only gathered when AllowDistanceMatrix is on and
                    // IDDeliveryMethod equals 2. Any failure inside, whether from a request, an
                    // unexpected JSON shape or the database, returns INF0001 at once. It logs both
                    // a message with the serialized request and the original exception, and no
                    // availability is computed.
                    if (Settings.AllowDistanceMatrix)
                    {
                        try
                        {
                            if (request.IDDeliveryMethod == 2)
                            {
                                List<InventoryShopsResponse> lstShopPoints = new List<InventoryShopsResponse>();
                                lstShopPoints = InventoryResponse.GetInventoryShopsPoints(request.IDCart, request.IDAddress);

                                int intSHop = 0;
                                if (lstShopPoints != null && lstShopPoints.Count > 0)
                                {

                                    // Shop points without a URL are dropped from the list itself,
                                    // not just skipped by the loop, because the insert below pairs
                                    // lstDuration and lstShopPoints by index. Example: points A
                                    // (URL), B (no URL) and C (URL) become A and C. The loop
                                    // fetches two results, and the TempShopInventory rows get
                                    // aliases A and C in that order.
                                    lstShopPoints = lstShopPoints.Where(a => a.URL != null && a.URL != "").ToList();
                                    foreach (InventoryShopsResponse orShop in lstShopPoints.Where(a => a.URL != null && a.URL != ""))
                                    {
                                        // ServicePointManager settings are process-wide, so
                                        // assigning them here before each request also changes
                                        // them for every other outgoing connection in the process.
                                        ServicePointManager.Expect100Continue = true;
                                        ServicePointManager.SecurityProtocol =
                                            SecurityProtocolType.Ssl3 |
                                            SecurityProtocolType.Tls |
                                            SecurityProtocolType.Tls11 |
                                            SecurityProtocolType.Tls12;


                                        // Each shop URL is fetched with a plain GET, and the body
                                        // is read as JSON into GoogleApiResponse. Only the first
                                        // element of the first row is kept, so an answer with no
                                        // rows throws and ends in the INF0001 branch below.
                                        using (var response = WebRequest.Create(orShop.URL).GetResponse())

                                        using (var streamReader = new StreamReader(response.GetResponseStream()))
                                        {
                                            string responseText = streamReader.ReadToEnd();
                                            objResponse = ResponseObject.Deserialize<GoogleApiResponse>(responseText);
                                        }

                                        lstDuration.Add(objResponse.rows[0].elements[0]);

                                    }

                                    // Distance rows are written in a separate context from the
                                    // inventory rows, after all URLs have answered. A failure on
                                    // any URL leaves no distance rows for this call.
                                    using (var cx = new Lanlanix.BLPrilevo.Model.PELNEVOCartEntities())
                                    {
                                        foreach (var oDistance in lstDuration)
                                        {
                                            // intSHop walks lstShopPoints in step with
                                            // lstDuration, giving each stored distance the alias
                                            // of the shop whose URL produced it. Distance holds
                                            // the numeric value; DistanceText and Duration hold
                                            // the text forms.
                                            Lanlanix.BLPrilevo.Model.TempShopInventory nc =
                                            new Lanlanix.BLPrilevo.Model.TempShopInventory
                                            {
                                                Alias = lstShopPoints[intSHop].Alias,
                                                DistanceText = oDistance.distance.text,
                                                Distance = oDistance.distance.value,
                                                Duration = oDistance.duration.text,
                                                IDCart = request.IDCart,
                                                CreateDate = DateTime.Now,
                                                CreateProgId = "SERVICE",
                                                CreateUserId = "SERVICE"
                                            };

                                            cx.TempShopInventories.Add(nc);
                                            intSHop++;

                                        }

                                        cx.SaveChanges();
                                    }


                                }


                            }
                        }
                        catch (Exception api)
                        {
                            loReturn.IsValid = false;
                            loReturn.Messages = new List<string> { "INF0001" };
                            Exception bus = new Exception("Error al llamar api google |  " + ResponseObject.Serialize(request), null);
                            new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                            new ErrorHandler().ErrorLog(api, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                            return loReturn;
                        }

                    }
                    // Availability is requested for the same IDCart the temporary rows above were
                    // stored under, after those rows were saved. An empty list sets INF0001 and
                    // IsValid false but is still serialized into Parameters.
                    List<InventoryResponse> lstResult = InventoryResponse.GetProductInventory(
                        request.IDShop, request.IDAddress, request.IDDeliveryMethod, request.Skus
                    , request.Quantities, request.IDCart);
                    if (lstResult.Count == 0)
                    {
                        loReturn.IsValid = false;
                        loReturn.Messages = new List<string> { "INF0001" };
                    }

                    loReturn.Parameters = ResponseObject.Serialize(lstResult);

                }
                else
                {
                    // Reached when the inventory service answered Ok false or the call failed
                    // above. The response becomes INF0001, and the service's messages are logged
                    // as text.
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    var sInqResponse = ResponseObject.Deserialize<List<Message>>(Convert.ToString(objInqResponse.Messages));

                    Exception bus = new Exception("Error al obtener inventario |  " +
                                                                    Convert.ToString(objInqResponse.Messages), null);
                    new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));

                }

                return loReturn;

            }
            catch (Exception ex)
            {
                // Besides the usual logging and error result, per-cart inventory data is removed
                // through DeleteProductInventotyByIDCart. A failed lookup therefore leaves nothing
                // behind for this cart.
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                InventoryResponse.DeleteProductInventotyByIDCart(request.IDCart);
                return loReturn;
            }
        }

        /// <summary>
        /// Current availability lookup. The criterion is sent through GetDokkaInventory, and its
        /// JSON answer is stored with SaveDokkaResponse after the cart's temporary data is cleared.
        /// Optional shop distances follow, then InventoryResponse.GetProductInventory builds the
        /// answer. When combos are enabled, it also requests external combos for the cart's combo
        /// products at the first shop that has stock. Timeouts anywhere are reported as
        /// CODETIMEOUT0001.
        /// </summary>
        public ResponseObject GetProductsInventory(SearchInventory request)
        {
            var loReturn = new ResponseObject();
            GoogleApiResponse objResponse = new GoogleApiResponse();
            List<GoogleApiElement> lstDuration = new List<GoogleApiElement>();
            string objInv = "";
            try
            {
                loReturn.WithErrors = false;
                loReturn.IsValid = true;
                loReturn.Messages = new List<string> { "OK0001" };
                // idCart is parsed up front, so a malformed IDCart fails before any outside call.
                // It ends in the catch, which also clears the cart's inventory data.
                var idCart = Guid.Parse(request.IDCart);
                srf_inventory.ResponseObject objInqResponse = new srf_inventory.ResponseObject();

                #region "Caja"
                // Same concatenation rule as in GetProductsInventoryOLD: no separator is inserted
                // before the box SKUs.
                string sBoxInventorySku = InventoryResponse.GetBoxInventorySkus(request.Skus);
                #endregion

                InventarioClient wsClient = new InventarioClient();
                // The Criterio is serialized once here and again when passed to GetDokkaInventory,
                // so that call receives the serialized form of the JSON string.
                Criterio objCriterio = new Criterio { Separador = "," };
                objCriterio.Valor = request.Skus + sBoxInventorySku;
                string requestInvent = ResponseObject.Serialize(objCriterio);
                try
                {
                    objInv = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetDokkaInventory(ResponseObject.Serialize(requestInvent));
                }
                catch (Exception inven)
                {
                    Exception bus = new Exception("error al llamar servicio INVENT BUS: " + requestInvent, inven);
                    new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                    new ErrorHandler().ErrorLog(inven, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                    // Only timeouts end the call here, detected by "timed out" or "timeout" in the
                    // exception message. Other errors leave objInv empty and fall through to the
                    // INF0001 branch at the end.
                    if (inven.Message.Contains("timed out") || inven.Message.Contains("timeout"))
                    {
                        loReturn.Messages = new List<string> { "CODETIMEOUT0001" };
                        loReturn.IsValid = false;
                        return loReturn;
                    }
                }

                if (objInv != "" && objInv != null)
                {

                    // The answer is a serialized srf_inventory.ResponseObject, and its Value is
                    // passed to SaveDokkaResponse as text. The cart's previous temporary data is
                    // deleted first so the saved answer replaces it. A false result from
                    // SaveDokkaResponse stops the call with INF0001.
                    objInqResponse = ResponseObject.Deserialize<srf_inventory.ResponseObject>(objInv);

                    //PROCESO DE INVENTARIO
                    Lanlanix.BLPrilevo.Inventory.InventoryResponse.DeleteTempData(Guid.Parse(request.IDCart));



                    if (!Lanlanix.BLPrilevo.Inventory.InventoryResponse.SaveDokkaResponse(request.IDCart, objInqResponse.Value.ToString()))
                    {
                        loReturn.IsValid = false;
                        loReturn.Messages = new List<string> { "INF0001" };
                        return loReturn;
                    }

                    // Distance gathering matches GetProductsInventoryOLD, except in its failure
                    // path: a timeout message replaces INF0001 with CODETIMEOUT0001, while IsValid
                    // stays false.
                    if (Settings.AllowDistanceMatrix)
                    {
                        try
                        {
                            if (request.IDDeliveryMethod == 2)
                            {
                                List<InventoryShopsResponse> lstShopPoints = new List<InventoryShopsResponse>();
                                lstShopPoints = InventoryResponse.GetInventoryShopsPoints(request.IDCart, request.IDAddress);

                                int intSHop = 0;
                                if (lstShopPoints != null && lstShopPoints.Count > 0)
                                {

                                    lstShopPoints = lstShopPoints.Where(a => a.URL != null && a.URL != "").ToList();
                                    foreach (InventoryShopsResponse orShop in lstShopPoints.Where(a => a.URL != null && a.URL != ""))
                                    {
                                        ServicePointManager.Expect100Continue = true;
                                        ServicePointManager.SecurityProtocol =
                                            SecurityProtocolType.Ssl3 |
                                            SecurityProtocolType.Tls |
                                            SecurityProtocolType.Tls11 |
                                            SecurityProtocolType.Tls12;


                                        using (var response = WebRequest.Create(orShop.URL).GetResponse())

                                        using (var streamReader = new StreamReader(response.GetResponseStream()))
                                        {
                                            string responseText = streamReader.ReadToEnd();
                                            objResponse = ResponseObject.Deserialize<GoogleApiResponse>(responseText);
                                        }

                                        lstDuration.Add(objResponse.rows[0].elements[0]);

                                    }

                                    using (var cx = new Lanlanix.BLPrilevo.Model.PELNEVOCartEntities())
                                    {
                                        foreach (var oDistance in lstDuration)
                                        {
                                            Lanlanix.BLPrilevo.Model.TempShopInventory nc =
                                            new Lanlanix.BLPrilevo.Model.TempShopInventory
                                            {
                                                Alias = lstShopPoints[intSHop].Alias,
                                                DistanceText = oDistance.distance.text,
                                                Distance = oDistance.distance.value,
                                                Duration = oDistance.duration.text,
                                                IDCart = request.IDCart,
                                                CreateDate = DateTime.Now,
                                                CreateProgId = "SERVICE",
                                                CreateUserId = "SERVICE"
                                            };

                                            cx.TempShopInventories.Add(nc);
                                            intSHop++;

                                        }

                                        cx.SaveChanges();
                                    }


                                }


                            }
                        }
                        catch (Exception api)
                        {
                            loReturn.IsValid = false;
                            loReturn.Messages = new List<string> { "INF0001" };
                            Exception bus = new Exception("Error al llamar api google |  " + ResponseObject.Serialize(request), null);
                            new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                            new ErrorHandler().ErrorLog(api, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                            if (api.Message.Contains("timed out") || api.Message.Contains("timeout"))
                            {
                                loReturn.Messages = new List<string> { "CODETIMEOUT0001" };
                            }
                            return loReturn;
                        }

                    }
                    // Runs only after SaveDokkaResponse succeeded and any distance rows were
                    // stored for the same IDCart. An empty list gives INF0001.
                    List<InventoryResponse> lstResult = InventoryResponse.GetProductInventory(
                        request.IDShop, request.IDAddress, request.IDDeliveryMethod, request.Skus
                    , request.Quantities, request.IDCart);
                    if (lstResult.Count == 0)
                    {
                        loReturn.IsValid = false;
                        loReturn.Messages = new List<string> { "INF0001" };
                    }
                    else if (lstResult != null)
                    {

                        // Combo handling only starts when at least one product has inventory
                        // detail. Any exception inside is logged and swallowed, so combo problems
                        // never change the availability already computed.
                        if (lstResult.Any(a => a.InventoryDetailList != null && a.InventoryDetailList.Count > 0))
                        {
                            try
                            {
                                var lstResults = lstResult.Where(a => a.InventoryDetailList != null && a.InventoryDetailList.Count > 0).ToList();
                                // The cart is loaded only for its ProductQueue; combo products are
                                // the lines with IsItForCombo set.
                                Lanlanix.BLCart.Cart.Cart objCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(idCart);

                                if (objCart != null && Settings.AllowDokkaCombos)
                                {
                                    if (objCart.ProductQueue.Any(a => a.IsItForCombo))
                                    {
                                        // The shop code comes from the first detail of the first
                                        // product that has details. Example: results [R1 with no
                                        // details, R2 with details at shop S7] give S7, and every
                                        // combo product in the cart is then checked against S7.
                                        string sShopCode = lstResults[0].InventoryDetailList[0].ShopCode;
                                        foreach (var item in objCart.ProductQueue.Where(z => z.IsItForCombo))
                                        {
                                            string parentSku = "";
                                            // The parent SKU is the Sku3 of the first selected
                                            // attribute when the product has attributes, otherwise
                                            // the product's own Sku. The cart service's add and
                                            // remove operations pick a SKU by the same rule.
                                            if (item.SelectedAttributes != null && item.SelectedAttributes.Count > 0)
                                            {
                                                parentSku = item.SelectedAttributes[0].Sku3;
                                            }
                                            else
                                            {
                                                parentSku = item.Sku;
                                            }


                                            // ValidateAddressProduct gates each item; a combo
                                            // product that fails it is left as it is.
                                            if (Combos.ValidateAddressProduct(parentSku, idCart))
                                            {
                                                // Success is a plain substring test for "Ok":true in
                                                // the returned text, so an answer formatted with a
                                                // space after the colon does not count as success.
                                                if (Combos.GetCombosFromDokka(parentSku, sShopCode, Guid.Parse(request.IDCart)).Contains("\"Ok\":true"))
                                                {
                                                    // ProcessExternalCombos gets the parent SKU, the
                                                    // cart id as text and the item's IdCombo. Its
                                                    // boolean result is not inspected here, whereas
                                                    // GetProductInventoryJSON flags failures.
                                                    Combos.ProcessExternalCombos(parentSku, request.IDCart, item.IdCombo);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception exHFC)
                            {
                                new ErrorHandler().ErrorLog(exHFC, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                            }



                        }
                    }



                    loReturn.Parameters = ResponseObject.Serialize(lstResult);

                }
                else
                {
                    // Reached when the inventory text is empty, either because the call failed
                    // without a timeout or because it returned nothing. The log includes the
                    // serialized request.
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    var sInqResponse = ResponseObject.Deserialize<List<srf_inventory.Message>>(Convert.ToString(objInqResponse.Messages));

                    Exception bus = new Exception("Error al obtener inventario |  " + ResponseObject.Serialize(request) + " |  " +
                                                                    Convert.ToString(objInqResponse.Messages), null);
                    new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));

                }

                return loReturn;

            }
            catch (Exception ex)
            {
                // Logs the serialized request alongside the exception and clears the cart's
                // inventory data. The message is replaced with CODETIMEOUT0001 when the exception
                // text mentions a timeout.
                Exception bus = new Exception("Error al obtener inventario |  " + ResponseObject.Serialize(request), null);
                new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                InventoryResponse.DeleteProductInventotyByIDCart(request.IDCart);
                if (ex.Message.Contains("timed out") || ex.Message.Contains("timeout"))
                {
                    loReturn.Messages = new List<string> { "CODETIMEOUT0001" };
                }
                return loReturn;
            }
        }

        /// <summary>
        /// Cart-driven variant of GetProductsInventory. The inventory request is built by
        /// GetDokkaInventoryRequest from the cart id and SKUs and sent through GetInventoryByChain.
        /// Availability comes from the BLPrilevo InventoryResponse.GetProductInventoryJSON, using
        /// request.ProductsJson instead of separate SKU and quantity lists. Combo products that
        /// cannot get a combo at the chosen shop are flagged with NoComboForShop in the returned
        /// list.
        /// </summary>
        public ResponseObject GetProductInventoryJSON(SearchInventory request)
        {
            var loReturn = new ResponseObject();
            GoogleApiResponse objResponse = new GoogleApiResponse();
            List<GoogleApiElement> lstDuration = new List<GoogleApiElement>();
            string objInv = "";
            try
            {
                loReturn.WithErrors = false;
                loReturn.IsValid = true;
                loReturn.Messages = new List<string> { "OK0001" };
                var idCart = Guid.Parse(request.IDCart);
                var objInqResponse = new srf_inventory.ResponseObject();

                // The request text is built from the cart id and SKUs rather than from a Criterio,
                // and it is logged verbatim if the call fails.
                string requestInvent = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetDokkaInventoryRequest(request.IDCart, request.Skus);
                try
                {
                    objInv = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetInventoryByChain(requestInvent);
                }
                catch (Exception inven)
                {
                    Exception bus = new Exception("error al llamar servicio INVENT BUS: " + requestInvent, inven);
                    new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                    new ErrorHandler().ErrorLog(inven, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                    // The timeout test runs before the 503 test, so a message containing both
                    // returns CODETIMEOUT0001. A message containing 503 or Server Unavailable
                    // returns CODE503001. Any other failure leaves objInv empty and ends in the
                    // INF0001 branch.
                    if (inven.Message.Contains("timed out") || inven.Message.Contains("timeout"))
                    {
                        loReturn.Messages = new List<string> { "CODETIMEOUT0001" };
                        loReturn.IsValid = false;
                        return loReturn;
                    }
                    if (inven.Message.Contains("503") || inven.Message.Contains("Server Unavailable"))
                    {
                        loReturn.Messages = new List<string> { "CODE503001" };
                        loReturn.IsValid = false;
                        return loReturn;
                    }
                }

                if (objInv != "" && objInv != null)
                {
                    objInqResponse = ResponseObject.Deserialize<srf_inventory.ResponseObject>(objInv);
                    Lanlanix.BLPrilevo.Inventory.InventoryResponse.DeleteTempData(Guid.Parse(request.IDCart));

                    // Same replace-then-save rule as GetProductsInventory: the cart's old
                    // temporary data is deleted first, and a false SaveDokkaResponse stops the
                    // call with INF0001.
                    if (!Lanlanix.BLPrilevo.Inventory.InventoryResponse.SaveDokkaResponse(request.IDCart, objInqResponse.Value.ToString()))
                    {
                        loReturn.IsValid = false;
                        loReturn.Messages = new List<string> { "INF0001" };
                        return loReturn;
                    }

                    // Distance gathering and its timeout handling are the same as in
                    // GetProductsInventory.
                    if (Settings.AllowDistanceMatrix)
                    {
                        try
                        {
                            if (request.IDDeliveryMethod == 2)
                            {
                                List<InventoryShopsResponse> lstShopPoints = new List<InventoryShopsResponse>();
                                lstShopPoints = InventoryResponse.GetInventoryShopsPoints(request.IDCart, request.IDAddress);

                                int intSHop = 0;
                                if (lstShopPoints != null && lstShopPoints.Count > 0)
                                {
                                    lstShopPoints = lstShopPoints.Where(a => a.URL != null && a.URL != "").ToList();
                                    foreach (InventoryShopsResponse orShop in lstShopPoints.Where(a => a.URL != null && a.URL != ""))
                                    {
                                        ServicePointManager.Expect100Continue = true;
                                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 |
                                                                               SecurityProtocolType.Tls |
                                                                               SecurityProtocolType.Tls11 |
                                                                               SecurityProtocolType.Tls12;


                                        using (var response = WebRequest.Create(orShop.URL).GetResponse())

                                        using (var streamReader = new StreamReader(response.GetResponseStream()))
                                        {
                                            string responseText = streamReader.ReadToEnd();
                                            objResponse = ResponseObject.Deserialize<GoogleApiResponse>(responseText);
                                        }

                                        lstDuration.Add(objResponse.rows[0].elements[0]);

                                    }

                                    using (var cx = new Lanlanix.BLPrilevo.Model.PELNEVOCartEntities())
                                    {
                                        foreach (var oDistance in lstDuration)
                                        {
                                            Lanlanix.BLPrilevo.Model.TempShopInventory nc =
                                            new Lanlanix.BLPrilevo.Model.TempShopInventory
                                            {
                                                Alias = lstShopPoints[intSHop].Alias,
                                                DistanceText = oDistance.distance.text,
                                                Distance = oDistance.distance.value,
                                                Duration = oDistance.duration.text,
                                                IDCart = request.IDCart,
                                                CreateDate = DateTime.Now,
                                                CreateProgId = "SERVICE",
                                                CreateUserId = "SERVICE"
                                            };

                                            cx.TempShopInventories.Add(nc);
                                            intSHop++;

                                        }

                                        cx.SaveChanges();
                                    }
                                }
                            }
                        }
                        catch (Exception api)
                        {
                            loReturn.IsValid = false;
                            loReturn.Messages = new List<string> { "INF0001" };
                            Exception bus = new Exception("Error al llamar api google |  " + ResponseObject.Serialize(request), null);
                            new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                            new ErrorHandler().ErrorLog(api, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                            if (api.Message.Contains("timed out") || api.Message.Contains("timeout"))
                            {
                                loReturn.Messages = new List<string> { "CODETIMEOUT0001" };
                            }
                            return loReturn;
                        }

                    }
                    // ProductsJson describes the products here instead of separate SKU and
                    // quantity strings. An empty list gives INF0001 but is still serialized.
                    List<Lanlanix.BLPrilevo.Inventory.InventoryResponse> lstResult = Lanlanix.BLPrilevo.Inventory.InventoryResponse.GetProductInventoryJSON(
                        request.IDShop, request.IDAddress, request.IDDeliveryMethod, request.ProductsJson, request.IDCart);
                    if (lstResult.Count == 0)
                    {
                        loReturn.IsValid = false;
                        loReturn.Messages = new List<string> { "INF0001" };
                    }
                    else if (lstResult != null)
                    {

                        if (lstResult.Any(a => a.InventoryDetailList != null && a.InventoryDetailList.Count > 0))
                        {
                            try
                            {
                                // Same shop selection as GetProductsInventory: the first detail of
                                // the first product with details supplies the shop code.
                                var lstResults = lstResult.Where(a => a.InventoryDetailList != null && a.InventoryDetailList.Count > 0).ToList();                               
                                Lanlanix.BLCart.Cart.Cart objCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(idCart);

                                if (objCart != null && Settings.AllowDokkaCombos)
                                {
                                    if (objCart.ProductQueue.Any(a => a.IsItForCombo))
                                    {
                                        string sShopCode = lstResults[0].InventoryDetailList[0].ShopCode;
                                        foreach (var item in objCart.ProductQueue.Where(z => z.IsItForCombo))
                                        {
                                            string parentSku = "";
                                            if (item.SelectedAttributes != null && item.SelectedAttributes.Count > 0)
                                            {
                                                parentSku = item.SelectedAttributes[0].Sku3;
                                            }
                                            else
                                            {
                                                parentSku = item.Sku;
                                            }

                                            if (Combos.ValidateAddressProduct(parentSku, idCart))
                                            {
                                                if (Combos.GetCombosFromDokka(parentSku, sShopCode, Guid.Parse(request.IDCart)).Contains("\"Ok\":true"))
                                                {
                                                    // A product is flagged NoComboForShop when
                                                    // ProcessExternalCombos returns false or the combo
                                                    // lookup lacks "Ok":true. The flag goes on the
                                                    // result whose LocalCartProductId matches the cart
                                                    // item; an item with no matching result is skipped.
                                                    // Items failing ValidateAddressProduct are neither
                                                    // processed nor flagged.
                                                    if (!Combos.ProcessExternalCombos(parentSku, request.IDCart, item.IdCombo))
                                                    {
                                                        var vResult = lstResult.FirstOrDefault(r => r.LocalCartProductId == item.LocalCartProductId);
                                                        if (vResult != null)
                                                            vResult.NoComboForShop = true;
                                                    }
                                                }
                                                else
                                                {
                                                    var vResult = lstResult.FirstOrDefault(r => r.LocalCartProductId == item.LocalCartProductId);
                                                    if (vResult != null)
                                                        vResult.NoComboForShop = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception exHFC)
                            {
                                new ErrorHandler().ErrorLog(exHFC, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                            }
                        }
                    }

                    loReturn.Parameters = ResponseObject.Serialize(lstResult);

                }
                else
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    var sInqResponse = ResponseObject.Deserialize<List<srf_inventory.Message>>(Convert.ToString(objInqResponse.Messages));

                    Exception bus = new Exception("Error al obtener inventario |  " + ResponseObject.Serialize(request) + " |  " +
                                                                    Convert.ToString(objInqResponse.Messages), null);
                    new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));

                }

                return loReturn;

            }
            catch (Exception ex)
            {
                Exception bus = new Exception("Error al obtener inventario |  " + ResponseObject.Serialize(request), null);
                new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                InventoryResponse.DeleteProductInventotyByIDCart(request.IDCart);
                if (ex.Message.Contains("timed out") || ex.Message.Contains("timeout"))
                {
                    loReturn.Messages = new List<string> { "CODETIMEOUT0001" };
                }
                return loReturn;
            }
        }

        /// <summary>
        /// Queries availability through InventoryResponse.GetProductInventoryII with shop, address,
        /// delivery method, SKUs and quantities, but with no cart id and no inventory service call.
        /// No empty-list check is made, so IsValid stays true even when nothing is returned.
        /// </summary>
        public ResponseObject GetProductInventoryII(SearchInventory request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.WithErrors = false;
                loReturn.IsValid = true;
                loReturn.Messages = new List<string> { "OK0001" };

                InventoryDetail InventoryDetail = new InventoryDetail
                {
                    ProductSKU = "5001",
                    Quantity = 10,
                    ShopCode = "S01"
                };

                InventoryDetail InventoryDetailII = new InventoryDetail
                {
                    ProductSKU = "5002",
                    Quantity = 10,
                    ShopCode = "S01"
                };

                XMLManager.Serialize(new List<InventoryDetail> { InventoryDetail, InventoryDetailII });

                List<InventoryResponse> lstResult = InventoryResponse.GetProductInventoryII(
                    request.IDShop, request.IDAddress, request.IDDeliveryMethod, request.Skus
                    , request.Quantities);

                loReturn.Parameters = ResponseObject.Serialize(lstResult);

                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }
        /// <summary>
        /// Calls the business-layer variant that works without an inventory service result, passing
        /// the cart id. Empty results give INF0001. A failure also clears the cart's inventory
        /// data, as in the other inventory operations.
        /// </summary>
        public ResponseObject GetProductsInventoryWithoutInventory(SearchInventory request)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.WithErrors = false;
                response.IsValid = true;
                response.Messages = new List<string> { "OK0001" };
                List<InventoryResponse> lstResult = InventoryResponse.GetProductsInventoryWithoutInventory(
                    request.IDShop, request.IDAddress, request.IDDeliveryMethod, request.Skus
                    , request.Quantities, request.IDCart);
                if (lstResult.Count == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(lstResult);

                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));                
                response = response.ErrorResponseResult(response);
                InventoryResponse.DeleteProductInventotyByIDCart(request.IDCart);
                return response;
            }
        }

        /// <summary>
        /// Records a product removed from a cart for lack of inventory. The business method's
        /// boolean becomes both Parameters and the OK0001 or INF0001 code.
        /// </summary>
        public ResponseObject AddDeletedProductCartWithoutInventory(DeletedProductCartWithoutInventory request)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.WithErrors = false;
                response.IsValid = true;
                response.Messages = new List<string> { "OK0001" };
                bool blnResult = new DeletedProductCartWithoutInventory().AddDeletedProductCartWithoutInventory(request);

                if(blnResult)
                {
                    response.Messages = new List<string> { "OK0001" };
                }
                else
                {
                    response.Messages = new List<string> { "INF0001" };
                    response.IsValid = false;
                }

                response.Parameters = ResponseObject.Serialize(blnResult);

                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Per-shop stock for one SKU. GetProductAttributesSku supplies the criterion sent to the
        /// inventory service, and the answer is grouped by pharmacy code. Only shops with at least
        /// one line of positive Cantidad are kept. Each shop entry gets unit and box quantities
        /// from its first two SKUs, and its name and address from GetShopDataByCode.
        /// </summary>
        public ResponseObject GetProductInventory(string sku)
        {
            var loReturn = new ResponseObject();
            List<ApiInventoryResponse> lstProduct = new List<ApiInventoryResponse>();
            try
            {
                loReturn.WithErrors = false;
                loReturn.IsValid = true;
                loReturn.Messages = new List<string> { "OK0001" };

                srf_inventory.ResponseObject objInqResponse = new srf_inventory.ResponseObject();

                #region "Caja"
                // The box SKU lookup result is the whole criterion here; unlike the cart lookups,
                // no request SKU list is concatenated with it.
                string sBoxInventorySku = Lanlanix.BLCart.Product.Product.GetProductAttributesSku(sku);
                #endregion

                #region "WS Invent Bus"
                // Same client handling as GetProductsInventoryOLD: Close on success, or Abort plus
                // a forced Ok false on failure. The failure is logged instead of reaching the
                // outer catch.
                InventarioClient wsClient = new InventarioClient();
                Criterio objCriterio = new Criterio { Separador = "," };
                objCriterio.Valor = sBoxInventorySku;
                string requestInvent = ResponseObject.Serialize(objCriterio);
                try
                {
                    objInqResponse = wsClient.ConsultarDisponibilidadSku(requestInvent);
                    wsClient.Close();
                }
                catch (Exception inven)
                {
                    wsClient.Abort();
                    objInqResponse.Ok = false;
                    Exception bus = new Exception("error al llamar servicio INVENT BUS para Ucontact: " + requestInvent, inven);
                    new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                }

                if (objInqResponse.Ok)
                {

                    List<InventarioPrd> lstInventoryResponse = ResponseObject.Deserialize<List<InventarioPrd>>(
                        Convert.ToString(objInqResponse.Value));
                    // Shops are chosen from positive lines, but ShopSkus then lists every SKU of
                    // that shop, zero quantities included. Example: lines (S1, unit SKU, 5), (S1,
                    // box SKU, 0) and (S2, unit SKU, 0) give one entry for S1 with UnitsQuantity 5
                    // and BoxesQuantity 0. S2 is left out.
                    foreach (var item in lstInventoryResponse.Where(a => a.Cantidad > 0).Select(a => a.CodigoFarmacia).Distinct().ToList())
                    {
                        ApiInventoryResponse objApiInventoryResponse = new ApiInventoryResponse();
                        objApiInventoryResponse.ShopCode = item;

                        var ShopSkus = lstInventoryResponse.Where(a => a.CodigoFarmacia == item).Select(a => a.Sku).ToList();

                        // Only the first two SKUs of a shop are read. Unit and Jar both fill
                        // UnitsQuantity, and Box fills BoxesQuantity. When both SKUs have the same
                        // type the second value overwrites the first, and any SKU type outside
                        // those three is ignored.
                        if (ShopSkus.Count > 1)
                        {
                            switch (Lanlanix.BLCart.Product.Product.ValidateSkuType(ShopSkus[0]))
                            {
                                case (int)Constants.SkuType.Unit:
                                    objApiInventoryResponse.UnitsQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Constants.SkuType.Box:
                                    objApiInventoryResponse.BoxesQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Constants.SkuType.Jar:
                                    objApiInventoryResponse.UnitsQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                default:
                                    break;
                            }

                            switch (Lanlanix.BLCart.Product.Product.ValidateSkuType(ShopSkus[1]))
                            {
                                case (int)Constants.SkuType.Unit:
                                    objApiInventoryResponse.UnitsQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[1] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Constants.SkuType.Box:
                                    objApiInventoryResponse.BoxesQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[1] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Constants.SkuType.Jar:
                                    objApiInventoryResponse.UnitsQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[1] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            switch (Lanlanix.BLCart.Product.Product.ValidateSkuType(ShopSkus[0]))
                            {
                                case (int)Constants.SkuType.Unit:
                                    objApiInventoryResponse.UnitsQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Constants.SkuType.Box:
                                    objApiInventoryResponse.BoxesQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Constants.SkuType.Jar:
                                    objApiInventoryResponse.UnitsQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                default:
                                    break;
                            }
                        }

                        // GetShopDataByCode is read by position: index 0 is used as the shop name
                        // and index 1 as the address.
                        var shopData = Lanlanix.BLCart.Shop.Shop.GetShopDataByCode(item);
                        objApiInventoryResponse.ShopName = shopData[0];
                        objApiInventoryResponse.Address = shopData[1];
                        lstProduct.Add(objApiInventoryResponse);
                    }

                    if (lstProduct.Count == 0)
                    {
                        loReturn.IsValid = false;
                        loReturn.Messages = new List<string> { "INF0001" };
                    }

                    loReturn.Parameters = ResponseObject.Serialize(lstProduct);

                }
                else
                {
                    // A failed or refused service call gives INF0002 here, while an empty shop
                    // list after a successful call gives INF0001.
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0002" };
                    Exception bus = new Exception("Error al obtener inventario desde meldetor |  " +
                                                                    Convert.ToString(objInqResponse.Messages), null);
                    new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));

                }

                return loReturn;
                #endregion



            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Same per-shop stock lookup as GetProductInventory, narrowed to one shop. The shop code
        /// and the SKU are checked against stored data first, returning INF0003 or INF0004 before
        /// the inventory service is called. The grouping keeps only lines of that shop, so at most
        /// one entry is returned.
        /// </summary>
        public ResponseObject GetProductInventoryBySkuAndShop(string sku, string shopCode)
        {
            var loReturn = new ResponseObject();
            List<ApiInventoryResponse> lstProduct = new List<ApiInventoryResponse>();
            try
            {
                loReturn.WithErrors = false;
                loReturn.IsValid = true;
                loReturn.Messages = new List<string> { "OK0001" };

                if (!Lanlanix.BLCart.Shop.Shop.ValidateShopExistsByCode(shopCode))
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0003" };
                    return loReturn;
                }

                if (!Lanlanix.BLCart.Product.Product.VerifyProductSkuExists(sku))
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0004" };
                    return loReturn;
                }


                srf_inventory.ResponseObject objInqResponse = new srf_inventory.ResponseObject();

                #region "Caja"
                string sBoxInventorySku = Lanlanix.BLCart.Product.Product.GetProductAttributesSku(sku);
                #endregion

                #region "WS Invent Bus"
                InventarioClient wsClient = new InventarioClient();
                Criterio objCriterio = new Criterio { Separador = "," };
                objCriterio.Valor = sBoxInventorySku;
                string requestInvent = ResponseObject.Serialize(objCriterio);
                try
                {
                    objInqResponse = wsClient.ConsultarDisponibilidadSku(requestInvent);
                    wsClient.Close();
                }
                catch (Exception inven)
                {
                    wsClient.Abort();
                    objInqResponse.Ok = false;
                    Exception bus = new Exception("error al llamar servicio INVENT BUS para Ucontact: " + requestInvent, inven);
                    new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                }

                if (objInqResponse.Ok)
                {

                    List<InventarioPrd> lstInventoryResponse = ResponseObject.Deserialize<List<InventarioPrd>>(
                        Convert.ToString(objInqResponse.Value));
                    // The shop filter narrows the grouping to shopCode. The loop runs at most
                    // once, and not at all when that shop has no line with positive quantity.
                    foreach (var item in lstInventoryResponse.Where(a => a.Cantidad > 0 && a.CodigoFarmacia == shopCode).Select(a => a.CodigoFarmacia).Distinct().ToList())
                    {
                        ApiInventoryResponse objApiInventoryResponse = new ApiInventoryResponse();
                        objApiInventoryResponse.ShopCode = item;

                        var ShopSkus = lstInventoryResponse.Where(a => a.CodigoFarmacia == item).Select(a => a.Sku).ToList();

                        if (ShopSkus.Count > 1)
                        {
                            switch (Lanlanix.BLCart.Product.Product.ValidateSkuType(ShopSkus[0]))
                            {
                                case (int)Constants.SkuType.Unit:
                                    objApiInventoryResponse.UnitsQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Constants.SkuType.Box:
                                    objApiInventoryResponse.BoxesQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Constants.SkuType.Jar:
                                    objApiInventoryResponse.UnitsQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                default:
                                    break;
                            }

                            switch (Lanlanix.BLCart.Product.Product.ValidateSkuType(ShopSkus[1]))
                            {
                                case (int)Constants.SkuType.Unit:
                                    objApiInventoryResponse.UnitsQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[1] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Constants.SkuType.Box:
                                    objApiInventoryResponse.BoxesQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[1] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Constants.SkuType.Jar:
                                    objApiInventoryResponse.UnitsQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[1] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            switch (Lanlanix.BLCart.Product.Product.ValidateSkuType(ShopSkus[0]))
                            {
                                case (int)Constants.SkuType.Unit:
                                    objApiInventoryResponse.UnitsQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Constants.SkuType.Box:
                                    objApiInventoryResponse.BoxesQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                case (int)Constants.SkuType.Jar:
                                    objApiInventoryResponse.UnitsQuantity =
                                    (int)lstInventoryResponse.Where(a => a.Sku == ShopSkus[0] && a.CodigoFarmacia == item).FirstOrDefault().Cantidad;
                                    break;
                                default:
                                    break;
                            }
                        }

                        var shopData = Lanlanix.BLCart.Shop.Shop.GetShopDataByCode(item);
                        objApiInventoryResponse.ShopName = shopData[0];
                        objApiInventoryResponse.Address = shopData[1];
                        lstProduct.Add(objApiInventoryResponse);
                    }

                    // No positive stock at the shop gives INF0001 with an empty serialized list.
                    if (lstProduct.Count == 0)
                    {
                        loReturn.IsValid = false;
                        loReturn.Messages = new List<string> { "INF0001" };
                    }

                    loReturn.Parameters = ResponseObject.Serialize(lstProduct);

                }
                else
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0002" };
                    Exception bus = new Exception("Error al obtener inventario desde meldetor |  " +
                                                                    Convert.ToString(objInqResponse.Messages), null);
                    new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));

                }

                return loReturn;
                #endregion



            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }



        #endregion

        #region "Cancelar compra"

        /// <summary>
        /// SaveClient, SaveEncryptedClient and SaveEncryptedClientCoupon differ only in the two
        /// flags passed to SaveClientData. One flag says whether Parameters must be decrypted
        /// first; the other says whether a coupon is registered after the save.
        /// </summary>
        public ResponseObject SaveClient(ResponseObject response)
        {
            return SaveClientData(response, false, false);
        }

        public ResponseObject SaveEncryptedClient(ResponseObject response)
        {
            return SaveClientData(response, true, false);
        }

        public ResponseObject SaveEncryptedClientCoupon(ResponseObject response)
        {
            return SaveClientData(response, true, true);
        }

        /// <summary>
        /// Registra o actualiza el cliente que viene en Parameters (cifrado con Encryption en las variantes Encrypted);
        /// la variante Coupon registra además su cupón de bienvenida. Si un paso falla después de guardar, se revierte.
        /// </summary>
        private ResponseObject SaveClientData(ResponseObject response, bool pEncrypted, bool pWithCoupon)
        {
            // A null Parameters is treated as an empty string before decryption and
            // deserialization. lvResult stays null until Save returns, which is how the catch
            // knows whether anything has to be undone.
            var loReturn = new ResponseObject();
            loReturn.IsValid = false;
            loReturn.WithErrors = false;
            bool IsNew = false;
            ClientFullEntity TempData = null;
            SaveClientResult lvResult = null;
            try
            {
                string clientJson = response.Parameters == null ? "" : response.Parameters.ToString();
                if (pEncrypted)
                {
                    clientJson = Encryption.DecryptData(clientJson);
                }
                ClientFullEntity client = ResponseObject.Deserialize<ClientFullEntity>(clientJson);
                // Validation receives the coupon flag, so coupon rules apply only to the coupon
                // variant. Any error code stops the call with IsValid false before anything is
                // read or written.
                List<string> errors = ClientFullEntity.ValidateEntityData(client, pWithCoupon);
                if (errors.Count > 0)
                {
                    loReturn.Messages = errors;
                    return loReturn;
                }

                // TempData is the client as stored before this save, or null for a client not yet
                // stored. It is what RollbackClient writes back for an existing client.
                TempData = ClientFullEntity.GetClientFullData(client.IDClient);
                IsNew = TempData == null;
                // ClientToSave builds the object to persist from the request, and both it and Save
                // receive the request's ProgId and UserId.
                lvResult = client.ClientToSave(response.ProgId, response.UserId).Save(response.ProgId, response.UserId);

                // AddClientCoupon runs after the client save, using the id returned by Save. When
                // it fails, the save is undone and CLICPN0001 is returned.
                if (pWithCoupon && !ClientFullEntity.AddClientCoupon(lvResult.Client.IDClient, client.Coupon))
                {
                    RollbackClient(IsNew, TempData, lvResult, "CLICPN0001", response);
                    loReturn.Messages = new List<string> { "CLICPN0001" };
                    return loReturn;
                }

                // PasswordHash is cleared on the saved object before it is serialized into
                // Parameters, so the hash is not sent back.
                lvResult.Client.PasswordHash = null;
                loReturn.IsValid = true;
                loReturn.Messages = new List<string> { "OK0001" };
                loReturn.Parameters = ResponseObject.Serialize(lvResult.Client);
                return loReturn;
            }
            catch (Exception ex)
            {
                // An exception after Save is undone with the exception text as the error. An
                // exception before Save has nothing to undo, since lvResult is still null.
                if (lvResult != null)
                {
                    RollbackClient(IsNew, TempData, lvResult, ex.Message, response);
                }
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Undoes a client save. A new client is rolled back with the flag true. An existing one is
        /// rolled back with false and then re-saved from the snapshot taken before the failed save.
        /// Every exception is swallowed, so a failing rollback never replaces the result the caller
        /// is already building.
        /// </summary>
        private void RollbackClient(bool IsNew, ClientFullEntity TempData, SaveClientResult lvResult, string pError, ResponseObject response)
        {
            try
            {
                if (IsNew)
                {
                    ClientFullEntity.ClientRegistrationRollbackWithErrorLog(lvResult.Client.IDClient, pError, response.Parameters.ToString(), true);
                }
                else
                {
                    ClientFullEntity.ClientRegistrationRollbackWithErrorLog(lvResult.Client.IDClient, pError, response.Parameters.ToString(), false);
                    TempData.ClientToSave(response.ProgId, response.UserId).Save(response.ProgId, response.UserId);
                }
            }
            catch { }
        }

        /// <summary>
        /// Cancels a purchase in three steps, each depending on the previous. The purchase must
        /// still be in PurchasePrimaryDeliveryStatus; its status is then set to
        /// CanceledPurchaseDeliveryStatus with CANP as program and user; finally a confirmation
        /// email is registered. A failed email registration keeps IsValid true but replaces OK0001
        /// with NOTSE001. A failed update gives NOTCS001, and a failed status check gives
        /// NOTCPS001. Non-numeric ids throw while parsing and end in the catch.
        /// </summary>
        public ResponseObject CancelPurchase(string IDPurchase, string IDClient)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.WithErrors = false;
                loReturn.IsValid = true;
                loReturn.Messages = new List<string> { "OK0001" };

                if (Lanlanix.BLBomba.Purchase.CancelPurchase.ValidateFirstStatus(long.Parse(IDPurchase), EmailSettings.PurchasePrimaryDeliveryStatus))
                {
                    if (Lanlanix.BLCart.Purchase.PurchaseByUser.UpdatePurchaseDeliverStatus(long.Parse(IDPurchase),
                        EmailSettings.CanceledPurchaseDeliveryStatus, "CANP", "CANP"))
                    {
                        if (Lanlanix.BLBomba.Purchase.CancelPurchase.RegisterConfirmationEmail(long.Parse(IDPurchase), int.Parse(IDClient)))
                        {
                            loReturn.IsValid = true;
                        }
                        else
                        {
                            loReturn.Messages = new List<string> { "NOTSE001" };
                            loReturn.IsValid = true;
                        }
                    }
                    else
                    {
                        loReturn.Messages = new List<string> { "NOTCS001" };
                        loReturn.IsValid = false;
                    }
                }
                else
                {
                    loReturn.Messages = new List<string> { "NOTCPS001" };
                    loReturn.IsValid = false;
                }

                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }


        #endregion     

        #region "SurveyPurchaseRating" 

        /// <summary>
        /// Saves a cart satisfaction survey. The boolean result is echoed in Parameters and maps to
        /// OK0001 or INF0001.
        /// </summary>
        public ResponseObject SaveSatisfactionSurvey(Lanlanix.BLCart.Cart.SatisfactionSurvey request)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.WithErrors = false;
                response.IsValid = true;
                response.Messages = new List<string> { "OK0001" };
                bool blnResult = Lanlanix.BLCart.Cart.SatisfactionSurvey.SaveSatisfactionSurvey(request);
                if (blnResult)
                {
                    response.Messages = new List<string> { "OK0001" };
                }
                else
                {
                    response.Messages = new List<string> { "INF0001" };
                    response.IsValid = false;
                }
                response.Parameters = ResponseObject.Serialize(blnResult);

                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Saves a purchase rating through CartCheckoutPrilevo.SavePurchaseRating, with the same
        /// boolean-to-message mapping as the survey operation.
        /// </summary>
        public ResponseObject SavePurchaseRating(SurveyPurchaseRating request)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.WithErrors = false;
                response.IsValid = true;
                response.Messages = new List<string> { "OK0001" };
                bool blnResult = Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.SavePurchaseRating(request);
                if (blnResult)
                {
                    response.Messages = new List<string> { "OK0001" };
                }
                else
                {
                    response.Messages = new List<string> { "INF0001" };
                    response.IsValid = false;
                }
                response.Parameters = ResponseObject.Serialize(blnResult);

                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        #endregion

        #region "Products"

        /// <summary>
        /// The string arguments are parsed here: the category as short, and the shop, delivery
        /// method and top filter as int. A non-numeric value throws and returns the error result.
        /// The fourth argument passed to the product query is always 0. An empty result gives
        /// INF0001 and IsValid false.
        /// </summary>
        public ResponseObject GetAllReducedProductsByFilter(
                             string IDProductCategory, string IdShop
                           , string IdDeliveryMethod, string FilterTop)
        {
            var response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                List<Lanlanix.BLBomba.Product.Product> lstResult = new Lanlanix.BLBomba.Product.Product().GetAllReducedProductsByFilter(
                            short.Parse(IDProductCategory), int.Parse(IdShop), int.Parse(IdDeliveryMethod), 0, int.Parse(FilterTop));
                if (lstResult.Count() == 0)
                {
                    response.Messages = new List<string> { "INF0001" };
                    response.IsValid = false;
                }
                response.Parameters = ResponseObject.Serialize(lstResult);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// IdShop and IdDeliveryMethod are read with .Value, so a missing value throws
        /// InvalidOperationException and ends in the catch. The category goes through ToString and
        /// short.Parse.
        /// </summary>
        public ResponseObject GetAllActiveReducedProductByCategoryAndBrand(SearchProductRequest request)
        {
            var response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                List<Lanlanix.BLBomba.Product.Product> lstResult = new Lanlanix.BLBomba.Product.Product().GetAllActiveReducedProductByCategoryAndBrand(request.Argument,
                    short.Parse(request.IDProductCategory.ToString()), request.IdShop.Value, request.IdDeliveryMethod.Value);
                if (lstResult.Count() == 0)
                {
                    response.Messages = new List<string> { "INF0001" };
                    response.IsValid = false;
                }
                response.Parameters = ResponseObject.Serialize(lstResult);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Phonetic product search by argument and category. On failure, an extra log entry records
        /// the search argument and category before the exception itself; the other product searches
        /// do not log this.
        /// </summary>
        public ResponseObject GetReducedProductsByPhoneticSearch(SearchProductRequest request)
        {
            var response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                List<Lanlanix.BLBomba.Product.Product> lstResult = new Lanlanix.BLBomba.Product.Product().GetProductsByPhoneticSearch(request.Argument, request.IDProductCategory);
                if (lstResult.Count() == 0)
                {
                    response.Messages = new List<string> { "INF0001" };
                    response.IsValid = false;
                }
                response.Parameters = ResponseObject.Serialize(lstResult);
                return response;
            }
            catch (Exception ex)
            {
                Exception bus = new Exception("GetReducedProductsByPhoneticSearch | REQUEST: " + request.Argument + " | " + request.IDProductCategory.ToString());
                new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Link-based variant of the phonetic search, sharing its empty-result rule.
        /// </summary>
        public ResponseObject GetReducedProductsByLink(SearchProductRequest request)
        {
            var response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                List<Lanlanix.BLBomba.Product.Product> lstResult = new Lanlanix.BLBomba.Product.Product().PhoneticSearchReducedProductLink(request.Argument, request.IDProductCategory);
                if (lstResult.Count() == 0)
                {
                    response.Messages = new List<string> { "INF0001" };
                    response.IsValid = false;
                }
                response.Parameters = ResponseObject.Serialize(lstResult);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Looks up products sharing a molecule with pSKU. The result is a list of BLCart products,
        /// although the lookup lives on the BLBomba product class.
        /// </summary>
        public ResponseObject GetMolecule(string pSKU)
        {
            var response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                List<Lanlanix.BLCart.Product.Product> lstResult = new Lanlanix.BLBomba.Product.Product().GetMolecule(pSKU);
                if (lstResult.Count() == 0)
                {
                    response.Messages = new List<string> { "INF0001" };
                    response.IsValid = false;
                }
                response.Parameters = ResponseObject.Serialize(lstResult);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// APIS variant of the phonetic search, with the same empty-result handling.
        /// </summary>
        public ResponseObject GetProductsByPhoneticSearchAPIS(SearchProductRequest request)
        {
            var response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };

                List<Lanlanix.BLBomba.Product.Product> lstResult = new Lanlanix.BLBomba.Product.Product().GetProductsByPhoneticSearchAPIS(request.Argument, request.IDProductCategory);
                if (lstResult.Count() == 0)
                {
                    response.Messages = new List<string> { "INF0001" };
                    response.IsValid = false;
                }
                response.Parameters = ResponseObject.Serialize(lstResult);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Recommended products for a SKU. The business call returns a JSON string that is read
        /// dynamically. Its Message becomes the only message code, and its ServiceResponse text
        /// goes into Parameters as is, without being serialized again. Any code other than OK0001
        /// makes IsValid false while WithErrors stays false. An empty answer gives INF0001. A
        /// missing Message or ServiceResponse property throws when ToString is called and ends in
        /// the catch.
        /// </summary>
        public ResponseObject GetRecommendedProductsBySku(RecommendedProductRequest request)
        {
            var response = new ResponseObject();
            string sResponse = "";
            string sResult = "";
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                string Response = new Lanlanix.BLPrilevo.Product.Product().GetRecommendedProductsBySku(request.Argument, 0);
                if (Response != null && Response != "")
                {
                    // JsonConvert.DeserializeObject without a target type yields a JObject, read
                    // here through dynamic member access.
                    dynamic Obj = JsonConvert.DeserializeObject(Response);
                    sResponse = Obj.Message.ToString();
                    sResult = Obj.ServiceResponse.ToString();
                    string sMessagesResponse = Obj.MessagesResponse.ToString();
                }
                else
                {
                    sResponse = "INF0001";
                }
                response.Messages = new List<string> { sResponse };
                if (response.Messages.Any(a => a != "OK0001"))
                {
                    response.WithErrors = false;
                    response.IsValid = false;
                }
                response.Parameters = sResult;
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Same JSON unpacking as GetRecommendedProductsBySku, with request.Argument passed to the
        /// cart-based lookup and 0 as its second argument.
        /// </summary>
        public ResponseObject GetRecommendedProductsByIDCart(RecommendedProductRequest request)
        {
            var response = new ResponseObject();
            string sResponse = "";
            string sResult = "";
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                string Response = new Lanlanix.BLPrilevo.Product.Product().GetRecommendedProductsByIDCart(request.Argument, 0);
                if (Response != null && Response != "")
                {
                    dynamic Obj = JsonConvert.DeserializeObject(Response);
                    sResponse = Obj.Message.ToString();
                    sResult = Obj.ServiceResponse.ToString();
                    string sMessagesResponse = Obj.MessagesResponse.ToString();
                }
                else
                {
                    sResponse = "INF0001";
                }
                response.Messages = new List<string> { sResponse };
                if (response.Messages.Any(a => a != "OK0001"))
                {
                    response.WithErrors = false;
                    response.IsValid = false;
                }
                response.Parameters = sResult;
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Logs a recommendation event and unpacks the answer the same way, so the logging call's
        /// own Message code decides IsValid.
        /// </summary>
        public ResponseObject InsertRecommendedProductLog(RecommendedProductRequest request)
        {
            var response = new ResponseObject();
            string sResponse = "";
            string sResult = "";
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                string Response = new Lanlanix.BLPrilevo.Product.Product().InsertRecommendedProductLog(request.Argument);
                if (Response != null && Response != "")
                {
                    dynamic Obj = JsonConvert.DeserializeObject(Response);
                    sResponse = Obj.Message.ToString();
                    sResult = Obj.ServiceResponse.ToString();
                    string sMessagesResponse = Obj.MessagesResponse.ToString();
                }
                else
                {
                    sResponse = "INF0001";
                }
                response.Messages = new List<string> { sResponse };
                if (response.Messages.Any(a => a != "OK0001"))
                {
                    response.WithErrors = false;
                    response.IsValid = false;
                }
                response.Parameters = sResult;
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        #endregion

        #region "Cart"

        /// <summary>
        /// Validates the stored cart, then serializes a fresh copy from
        /// UpdateCartInfoWithExtraInfo(id, true). Messages therefore describe the cart as first
        /// loaded, while Parameters show the refreshed one. AllowApplyCoupons is set before the
        /// try, so the flag is already on the response before any failure.
        /// </summary>
        public ResponseObject GetCartSummary(CartRequest CartIndent)
        {
            var response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            response.AllowApplyCoupons = Settings.AllowApplyCoupons;
            try
            {
                List<InfoArticulo> loArticulo = new List<InfoArticulo>();
                Lanlanix.BLCart.Cart.Cart Cart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartIndent.IdCart);

                if (Cart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "CARVAL0001" };
                    return response;
                }

                // Validation runs on the first load, and its messages are kept even though a
                // different, refreshed cart object is serialized below.
                response.Messages.AddRange(Cart.ValidateCart());

                Cart = Lanlanix.BLCart.Cart.Cart.UpdateCartInfoWithExtraInfo(CartIndent.IdCart, true);
                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.Parameters = ResponseObject.Serialize(Cart);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                Exception bus = new Exception("Error al Obtener carrito:  " + ResponseObject.Serialize(CartIndent));
                new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Returns only the ProductQueue of the refreshed cart and skips ValidateCart. IsValid
        /// therefore depends only on whether Messages is already empty on a new ResponseObject.
        /// </summary>
        public ResponseObject GetProductsSummary(CartRequest CartIndent)
        {
            var response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            response.AllowApplyCoupons = Settings.AllowApplyCoupons;
            try
            {
                List<InfoArticulo> loArticulo = new List<InfoArticulo>();
                Lanlanix.BLCart.Cart.Cart Cart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartIndent.IdCart);

                if (Cart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "CARVAL0001" };
                    return response;
                }

                Cart = Lanlanix.BLCart.Cart.Cart.UpdateCartInfoWithExtraInfo(CartIndent.IdCart, true);
                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.Parameters = ResponseObject.Serialize(Cart.ProductQueue);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                Exception bus = new Exception("Error al Obtener productos del carrito:  " + ResponseObject.Serialize(CartIndent));
                new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Lighter summary with no validation and no reload from storage: SetCartExtraInfo fills
        /// extra data on the loaded cart, which is then serialized.
        /// </summary>
        public ResponseObject GetLightCartSummary(CartRequest CartIndent)
        {
            var response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            response.AllowApplyCoupons = Settings.AllowApplyCoupons;
            try
            {
                List<InfoArticulo> loArticulo = new List<InfoArticulo>();
                Lanlanix.BLCart.Cart.Cart Cart = new Lanlanix.BLCart.Cart.Cart();
                Cart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartIndent.IdCart);

                if (Cart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "CARVAL0001" };
                    return response;
                }
                Cart = Lanlanix.BLCart.Cart.Cart.SetCartExtraInfo(Cart);
                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.Parameters = ResponseObject.Serialize(Cart);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                Exception bus = new Exception("Error al Obtener carrito:  " + ResponseObject.Serialize(CartIndent));
                new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }



        #endregion

        #region "Coupons"
        /// <summary>
        /// Applies a gift certificate coupon to one product line. The discount for coupon, product,
        /// SKU and cart is read first and passed to GetProductsDiscount as a one-item list. Only
        /// then does ValidateAddGiftCertificateCuponToCart decide the result; a null result gives
        /// INF0001. All numeric and GUID arguments are parsed here, so a malformed value ends in
        /// the catch.
        /// </summary>
        public ResponseObject ValidateAddGiftCertificateCuponToCart(string IDCart, string cupon, string SKU, string IDProduct, string IDAttribute, string Quantity)
        {
            var response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                List<string> lstMessages = new List<string>();
                InfoArticulo loArticulo =
                    CartCheckoutPrilevo.GETProductDiscountFromDB(cupon, int.Parse(IDProduct), SKU, Guid.Parse(IDCart));
                List<InfoArticulo> lstArticulos = new List<InfoArticulo>();
                lstArticulos.Add(loArticulo);
                CartCheckoutPrilevo.GetProductsDiscount(IDCart, lstArticulos);

                AddOrDeleteCouponResult vResult =
               CartCheckoutPrilevo.ValidateAddGiftCertificateCuponToCart(Guid.Parse(IDCart), cupon, SKU, int.Parse(IDProduct), int.Parse(IDAttribute), int.Parse(Quantity));
                if (vResult == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(vResult);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// POST form of the coupon operation taking a typed CouponRequest, so no string parsing is
        /// needed; the steps and their order are the same.
        /// </summary>
        public ResponseObject ValidateAddGiftCertificateCuponToCartPOST(CouponRequest request)
        {
            var response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                List<string> lstMessages = new List<string>();
                InfoArticulo loArticulo =
                    CartCheckoutPrilevo.GETProductDiscountFromDB(request.Coupon, request.IDProduct, request.SKU, request.IDCart);
                List<InfoArticulo> lstArticulos = new List<InfoArticulo>();
                lstArticulos.Add(loArticulo);
                CartCheckoutPrilevo.GetProductsDiscount(request.IDCart.ToString(), lstArticulos);

                AddOrDeleteCouponResult vResult =
               CartCheckoutPrilevo.ValidateAddGiftCertificateCuponToCart(request.IDCart, request.Coupon, request.SKU, request.IDProduct, request.IDAttribute, request.Quantity);
                if (vResult == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "INF0001" };
                }
                response.Parameters = ResponseObject.Serialize(vResult);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Applies external discounts to a cart. A non-GUID id returns GUIDTYP001 with WithErrors
        /// true. The answer from CartCheckoutPrilevo.ApplyCouponsFromDokka is checked for timeout
        /// text and deserialized into ExternalDiscount. ProcessExternalDiscount then runs on the
        /// cart before the result is inspected. Parameters always carries a list of CouponsResponse
        /// entries for rejected codes and for validated but not applied codes.
        /// </summary>
        public ResponseObject ApplyCouponsFromDokka(string IDCart)
        {
            var response = new ResponseObject();
            try
            {
                Guid result;
                if (!Guid.TryParse(IDCart, out result))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string> { "GUIDTYP001" };
                    return response;
                }
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "DKDISCOK0001" };
                List<string> lstMessages = new List<string>();
                List<string> lstResponse = new List<string>();
                List<CouponsResponse> lstResult = new List<CouponsResponse>();
                string sResponse = Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.ApplyCouponsFromDokka(IDCart);
                if (sResponse != null && sResponse != "")
                {
                    // Timeout is detected in the returned text itself, not only through
                    // exceptions. It yields CODETIMEOUT0001 with an empty coupon list and skips
                    // ProcessExternalDiscount.
                    if (sResponse.Contains("timed out") || sResponse.Contains("timeout"))
                    {
                        response.IsValid = false;
                        response.Messages = new List<string> { "CODETIMEOUT0001" };
                        response.Parameters = ResponseObject.Serialize(lstResult);
                        return response;
                    }


                    // ProcessExternalDiscount runs whatever the answer contains. Its boolean only
                    // matters in the applied branch, where false turns the result into
                    // DKDISCINF0001.
                    ExternalDiscount ExternalDiscount = ResponseObject.Deserialize<ExternalDiscount>(sResponse);
                    bool reset = Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.ProcessExternalDiscount(IDCart);

                    // The branch depends on whether any validated entry has Aplicado equal to 1.
                    // Example: validated [A applied 1, B applied 0], rejected [C with message M]
                    // and reset true keep DKDISCOK0001. They return C: M as Rejected, followed by
                    // B: no aplicado as ActiveNonApplied. With reset false, the same lists come
                    // back under DKDISCINF0001 with IsValid false.
                    if (ExternalDiscount.ImpulsoComercialValidado != null && ExternalDiscount.ImpulsoComercialValidado.Any(a => a.Aplicado == 1))
                    {
                        if (!reset)
                        {
                            response.IsValid = false;
                            response.Messages = new List<string> { "DKDISCINF0001" };
                        }

                        if (ExternalDiscount.ImpulsoComercialRechazado != null && ExternalDiscount.ImpulsoComercialRechazado.Count > 0)
                        {
                            foreach (var item in ExternalDiscount.ImpulsoComercialRechazado)
                            {
                                // Each rejected entry becomes a CouponsResponse whose message is
                                // its code, a colon and its Estado.Mensaje.
                                CouponsResponse coupon = new CouponsResponse();
                                coupon.Code = item.Codigo;
                                coupon.Message = item.Codigo + ": " + item.Estado.Mensaje;
                                coupon.ListType = (int)CouponsListType.Rejected;
                                lstResult.Add(coupon);
                            }
                        }

                        if (ExternalDiscount.ImpulsoComercialValidado != null && ExternalDiscount.ImpulsoComercialValidado.Any(a => a.Aplicado == 0))
                        {

                            foreach (var item in ExternalDiscount.ImpulsoComercialValidado.Where(a => a.Aplicado == 0))
                            {
                                CouponsResponse coupon = new CouponsResponse();
                                coupon.Code = item.Codigo;
                                coupon.Message = item.Codigo + ": no aplicado";
                                coupon.ListType = (int)CouponsListType.ActiveNonApplied;
                                lstResult.Add(coupon);
                            }

                        }
                    }
                    else
                    {
                        // No applied entry means failure with DKDISCINF0002, still listing
                        // rejected and not-applied codes in the same order as above.
                        response.IsValid = false;
                        response.Messages = new List<string> { "DKDISCINF0002" };

                        if (ExternalDiscount.ImpulsoComercialRechazado != null && ExternalDiscount.ImpulsoComercialRechazado.Count > 0)
                        {
                            foreach (var item in ExternalDiscount.ImpulsoComercialRechazado)
                            {
                                CouponsResponse coupon = new CouponsResponse();
                                coupon.Code = item.Codigo;
                                coupon.Message = item.Codigo + ": " + item.Estado.Mensaje;
                                coupon.ListType = (int)CouponsListType.Rejected;
                                lstResult.Add(coupon);
                            }
                        }

                        if (ExternalDiscount.ImpulsoComercialValidado != null && ExternalDiscount.ImpulsoComercialValidado.Any(a => a.Aplicado == 0))
                        {
                            foreach (var item in ExternalDiscount.ImpulsoComercialValidado.Where(a => a.Aplicado == 0))
                            {
                                CouponsResponse coupon = new CouponsResponse();
                                coupon.Code = item.Codigo;
                                coupon.Message = item.Codigo + ": no aplicado";
                                coupon.ListType = (int)CouponsListType.ActiveNonApplied;
                                lstResult.Add(coupon);
                            }

                        }

                        // One case overrides that failure: ConvenioCodigo 9700 with both lists
                        // empty or absent is reported as success with CONVOK0001 and an empty
                        // coupon list.
                        if (ExternalDiscount.ConvenioCodigo == "9700" && (ExternalDiscount.ImpulsoComercialValidado == null || ExternalDiscount.ImpulsoComercialValidado.Count == 0)
                            && (ExternalDiscount.ImpulsoComercialRechazado == null || ExternalDiscount.ImpulsoComercialRechazado.Count == 0))
                        {
                            response.IsValid = true;
                            response.Messages = new List<string> { "CONVOK0001" };
                        }
                    }

                }
                else
                {
                    // An empty answer from the external call is reported as DKDISCINF0001 with an
                    // empty list, and ProcessExternalDiscount is not run.
                    response.IsValid = false;
                    response.Messages = new List<string> { "DKDISCINF0001" };
                }

                response.Parameters = ResponseObject.Serialize(lstResult);

                return response;
            }
            catch (Exception ex)
            {
                // The log records the operation and cart id before the exception. A timeout in the
                // exception text overrides the message with CODETIMEOUT0001.
                Exception bus = new Exception("ApplyCouponsFromDokka/" + IDCart, null);
                new ErrorHandler().ErrorLog(bus, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                if (ex.Message.Contains("timed out") || ex.Message.Contains("timeout"))
                {
                    response.Messages = new List<string> { "CODETIMEOUT0001" };
                }
                return response;
            }


        }
        #endregion

        #region "SeniorDicount"

      

        /// <summary>
        /// Stores whether the senior discount is requested on the cart's PurchaseInfo. The id must
        /// be a GUID (PROLIST0003 otherwise). The flag must parse as a boolean, which bool.TryParse
        /// accepts in any letter case (BOOLTYP0001 otherwise). Turning it off also clears the
        /// cart's stored external discount response through CleanExternalDiscountResponse.
        /// Exceptions are rethrown instead of being logged and converted.
        /// </summary>
        public ResponseObject SetSeniorDiscountRequest(string cartId, string isRequested)
        {

            ResponseObject response = new ResponseObject();

            try
            {

                Guid _cartId;

                if (!Guid.TryParse(cartId,out _cartId))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string> { "PROLIST0003" };

                    return response;
                }

                bool _isRequested;

                if (!bool.TryParse(isRequested, out _isRequested))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string> { "BOOLTYP0001" };

                    return response;
                }

                Lanlanix.BLCart.Cart.Cart cart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(Guid.Parse(cartId));
                response.IsValid = true;

                if (cart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string> { "CARVAL0001" };
                    return response;
                }

                cart.PurchaseInfo.IsSeniorDiscountApplied = bool.Parse(isRequested);
                // The cart is saved before any external discount cleanup, so the flag stays stored
                // even if the cleanup throws.
                cart.UpdateCartToDB();

                response.Messages = new List<string> { "OK0001" };
                if (!_isRequested)
                {
                    Lanlanix.BLPrilevo.CartProcess.CartCheckoutPrilevo.CleanExternalDiscountResponse(_cartId);
                }

                return response;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }


        #endregion

        #region "Client Vouchers"

        /// <summary>
        /// Loads one purchase by numeric id. A missing purchase gives INF0001, and Parameters holds
        /// the serialization of null.
        /// </summary>
        public ResponseObject GetPurchaseByIDPurchase(string IDPurchase)
        {
            var response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string> { "OK0001" };
                Lanlanix.BLBomba.CartProcess.Purchase purchase = Lanlanix.BLBomba.CartProcess.Purchase.GetPurchaseByIDPurchase(long.Parse(IDPurchase));
                if (purchase == null)
                {
                    response.Messages = new List<string> { "INF0001" };
                    response.IsValid = false;
                }
                response.Parameters = ResponseObject.Serialize(purchase);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        #endregion

        #region "NPS"
        /// <summary>
        /// NPS answers are validated first; any validation codes are returned as Messages with
        /// Parameters null and nothing saved. Otherwise the save result maps to OK0001 or INF0001
        /// and is echoed in Parameters.
        /// </summary>
        public ResponseObject SaveNPS(Lanlanix.BLPrilevo.NPS.NPS request)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.WithErrors = false;
                response.IsValid = true;
                List<string> validate = NPS.ValidateRequest(request);
                if (validate.Any())
                {
                    response.IsValid = false;
                    response.Messages = validate;
                    response.Parameters = null;
                    return response;
                }
                bool blnResult = NPS.SaveNPS(request);
                if (blnResult)
                {
                    response.Messages = new List<string> { "OK0001" };
                }
                else
                {
                    response.Messages = new List<string> { "INF0001" };
                    response.IsValid = false;
                }
                response.Parameters = ResponseObject.Serialize(blnResult);

                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        #endregion

        /// <summary>
        /// Saves a satisfaction purchase survey with the same boolean-to-message mapping as the
        /// other save operations.
        /// </summary>
        public ResponseObject SaveSatisfactionPurchaseSurvey(SatisfactionPurchaseSurvey request)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.WithErrors = false;
                response.IsValid = true;
                response.Messages = new List<string> { "OK0001" };
                bool blnResult = SatisfactionPurchaseSurvey.SaveSatisfactionPurchaseSurvey(request);
                if (blnResult)
                {
                    response.Messages = new List<string> { "OK0001" };
                }
                else
                {
                    response.Messages = new List<string> { "INF0001" };
                    response.IsValid = false;
                }
                response.Parameters = ResponseObject.Serialize(blnResult);
                return response;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Runs SendToPrilevo on a new CartCheckoutPrilevo and reports true whenever it returns.
        /// There is no try block, so any exception goes straight to the caller.
        /// </summary>
        public bool SendToPrilevo()
        {
            CartCheckoutPrilevo loCart = new CartCheckoutPrilevo();

            loCart.SendToPrilevo();
            return true;
        }
    }
}
