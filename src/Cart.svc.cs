/*
 * Implements the ICart operations over Lanlanix.BLCart.Cart.Cart. Most operations load a cart by
 * id, change it through cart methods, persist it with UpdateCartToDB and return the cart, or part
 * of it, serialized in a ResponseObject. Card payment has preorder operations that return a
 * Credomaticpurchase, and 3D Secure operations that find the cart again by an invoice number or
 * complete an app purchase. Client-scoped reads check the usertoken and source headers against
 * Settings, comparing the decrypted token with the requested client id. Most catches log through
 * ErrorHandler and return ErrorResponseResult.
 */
using BLEcommerce.Config.Error;
using Credomatic;
using Lanlanix.BLCart.Cart;
using Lanlanix.BLCart.Cart.CartUberEstimation;
using Lanlanix.BLCart.Cart.Client;
using Lanlanix.BLCart.Cart.Client.ClientAddress;
using Lanlanix.BLCart.Cart.Favorite;
using Lanlanix.BLCart.Cart.Product;
using Lanlanix.BLCart.Cart.Product.Attribute;
using Lanlanix.BLCart.Cart.Product.ProductSet;
using Lanlanix.BLCart.Cart.Purchase;
using Lanlanix.BLCart.Cart.Purchase.DeliveryMethod;
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod;
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Credomatic;
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod.FAC;
using Lanlanix.BLCart.Cart.Purchase.PaymentMethod.PowerTranz;
using Lanlanix.BLCart.Cart.Purchase.Tax;
using Lanlanix.BLCart.Cart.XML;
using Lanlanix.BLCart.Client;
using Lanlanix.BLCart.ExternalPurchase;
using Lanlanix.BLCart.Product;
using Lanlanix.BLCart.Product.Combos;
using Lanlanix.BLCart.Purchase;
using Lanlanix.BLCart.Setting;
using Lanlanix.BLCart.Shop;
using Lanlanix.Shared.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.ServiceModel.Web;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Most operations reload the cart from storage by the request's IdCart rather than trusting
    /// cart data in the request, and write changes back with UpdateCartToDB.
    /// </summary>
    public class Cart : ICart
    {
        #region Methods created only for serialization
        /// <summary>
        /// This accessor and the others in its region build a new default instance and have no
        /// other effect.
        /// </summary>
        public CreditCard getCreditCard()
        {
            return new CreditCard();
        }

        public Lanlanix.BLCart.Cart.Cart getEmptyCart()
        {
            return new Lanlanix.BLCart.Cart.Cart();
        }

        public ClientFavoriteOrder getEmptyCartClientFavoriteOrder()
        {
            return new ClientFavoriteOrder();
        }

        public ClientFavoriteProduct getEmptyCartClientFavoriteProduct()
        {
            return new ClientFavoriteProduct();
        }

        public ClientInfo getEmptyCartClientInfo()
        {
            return new ClientInfo();
        }

        public Lanlanix.BLCart.Cart.Purchase.DeliveryMethod.DeliveryMethod getEmptyCartDeliveryMethod()
        {
            return new Lanlanix.BLCart.Cart.Purchase.DeliveryMethod.DeliveryMethod();
        }

        public Lanlanix.BLCart.Cart.Purchase.PaymentMethod.PaymentMethod getEmptyCartPaymentMethod()
        {
            return new Lanlanix.BLCart.Cart.Purchase.PaymentMethod.PaymentMethod();
        }

        public CartProduct getEmptyCartProduct()
        {
            return new CartProduct();
        }

        public CartProductAttribute getEmptyCartProductAttribute()
        {
            return new CartProductAttribute();
        }

        public CartProductSet getEmptyCartProductSet()
        {
            return new CartProductSet();
        }

        public PurchaseManager getEmptyCartPurchaseManager()
        {
            return new PurchaseManager();
        }

        public Lanlanix.BLCart.Cart.Purchase.Tax.Tax getEmptyCartTax()
        {
            return new Lanlanix.BLCart.Cart.Purchase.Tax.Tax();
        }

        public CartError getDummyCartError()
        {
            return new CartError();
        }

        public Credomaticpurchase getDummyCredomaticpurchase()
        {
            return new Credomaticpurchase();
        }

        public Purchase getDummyPurchase()
        {
            return new Purchase();
        }

        public Lanlanix.BLCart.ReducedProduct.Product getDummyReducedProduct()
        {
            return new Lanlanix.BLCart.ReducedProduct.Product();
        }

        public Lanlanix.BLCart.ReducedProduct.ClientFavoriteProduct getDummyClientFavoriteProduct()
        {
            return new Lanlanix.BLCart.ReducedProduct.ClientFavoriteProduct();
        }
        #endregion Methods created only for serialization

        /// <summary>
        /// Returns the stored FAC response for an order id, but only when the pUser and pPassword
        /// headers match the FACResponseUser and FACResponsePassword settings. The result is the
        /// raw CredomaticResponseAPP rather than a ResponseObject. A header mismatch and an
        /// exception both come back as a new empty object, and only the error log tells them apart.
        /// </summary>
        public Credomatic.CredomaticResponseAPP GetAPPFACResponse(string pOrderId)
        {
            ResponseObject response = new ResponseObject();
            Credomatic.CredomaticResponseAPP appFACResponse = new Credomatic.CredomaticResponseAPP();
            response.IsValid = false;
            response.WithErrors = false;

            try
            {
                // Both headers are compared with the configured values as plain strings, and a
                // mismatch returns before the order is read.
                string lvFACUser = ConfigurationManager.AppSettings["FACResponseUser"];
                string lvFACPassword = ConfigurationManager.AppSettings["FACResponsePassword"];
                var incommingHeaders = WebOperationContext.Current.IncomingRequest.Headers;
                if (incommingHeaders["pUser"] != lvFACUser || incommingHeaders["pPassword"] != lvFACPassword)
                {
                    response.Messages = new List<string>() { "VALAPP001" };
                    return new Credomatic.CredomaticResponseAPP();
                }
                response.Messages = new List<string>();
                appFACResponse = Lanlanix.BLCart.Cart.Cart.GetAPPFACResponse(pOrderId);

                return appFACResponse;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return new Credomatic.CredomaticResponseAPP();
            }
        }

        /// <summary>
        /// Adds or replaces a cart address after a chain of checks, each of which returns early.
        /// The cart must exist (CARVAL0001) and its client must be active (CARTVAL007). With
        /// A_FranchiseVal on, a franchise shop is refused (CARTVALFRAN01). The cart's messages are
        /// appended whatever AddReplaceClientAddress returns.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject AddAddressToCart(CartRequest CartAddress)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;

            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartAddress.IdCart);
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                else if (!new ClientFullEntity().ValidateActiveUser(lvCart.Client.IdClient))
                {
                    response.Messages = new List<string>() { "CARTVAL007" };
                    response.IsValid = false;
                    return response;
                }
                else if (Settings.A_FranchiseVal && Lanlanix.BLCart.Shop.Shop.ValidateFranchiseShop(CartAddress.Address.IdShop))
                {
                    response.Messages = new List<string>() { "CARTVALFRAN01" };
                    response.IsValid = false;
                    return response;
                }
                else if (CartAddress.Address.IdShop != 0 && Lanlanix.BLCart.Shop.Shop.CheckShopType(CartAddress.Address.IdShop, 8) && CartAddress.Address.TableNumber > 0)
                {
                    DateTime baseDate = DateTime.Now;
                    baseDate = baseDate.AddMinutes(Settings.DefaultSalonOrderTime);
                    CartAddress.Address.PickupTime = baseDate.ToString("hh:mm tt");
                }

                // The cart owner replaces the request's IdClient before the address is stored, so
                // the caller cannot choose the client.
                CartAddress.IdClient = lvCart.Client.IdClient;
                if (lvCart.AddReplaceClientAddress(CartAddress.Address))
                {
                    response.IsValid = true;
                }
                else
                {
                    response.IsValid = false;
                }
                response.Messages.AddRange(lvCart.Messages);

                // Only the added address is returned, serialized as a CartAddress.
                if (response.IsValid)
                {
                    response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Client.ClientAddress.CartAddress>(lvCart.AddedAddress);
                }

                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Lists all delivery methods. Parameters is serialized even when the list is null or
        /// empty, but IsValid is true only when it has at least one entry.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetDeliveryMethods()
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                List<Lanlanix.BLCart.Cart.Purchase.DeliveryMethod.DeliveryMethod> lvDeliveryMethodList = Lanlanix.BLCart.Cart.Purchase.DeliveryMethod.DeliveryMethod.getAllDeliveryMethods();
                response.Parameters = ResponseObject.Serialize<List<Lanlanix.BLCart.Cart.Purchase.DeliveryMethod.DeliveryMethod>>(lvDeliveryMethodList);
                response.IsValid = lvDeliveryMethodList != null && lvDeliveryMethodList.Count() > 0 ? true : false;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
            return response;
        }

        /// <summary>
        /// Sets or replaces the cart's payment method. OnBehalf is copied before the change, and
        /// the cart is saved only when AddReplacePaymentMethod succeeds. The cart's messages are
        /// returned only on failure, and Parameters is never set.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject AddPaymentMethodToCart(CartRequest CartPayment)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartPayment.IdCart);
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                lvCart.PurchaseInfo.OnBehalf = CartPayment.PurchaseOnBehalf;
                CartPayment.IdClient = lvCart.Client.IdClient;
                if (lvCart.AddReplacePaymentMethod(CartPayment.PaymentMethod))
                {
                    lvCart.UpdateCartToDB();
                    response.IsValid = true;
                }
                else
                {
                    response.Messages.AddRange(lvCart.Messages);
                    response.IsValid = false;
                }
                return response;

            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Lists all payment methods with the same rule as GetDeliveryMethods: IsValid needs at
        /// least one entry.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetPaymentsMethods()
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                List<Lanlanix.BLCart.Cart.Purchase.PaymentMethod.PaymentMethod> lvPaymentMethodList = Lanlanix.BLCart.Cart.Purchase.PaymentMethod.PaymentMethod.GetAllPaymentMethods();
                response.Parameters = ResponseObject.Serialize<List<Lanlanix.BLCart.Cart.Purchase.PaymentMethod.PaymentMethod>>(lvPaymentMethodList);
                response.IsValid = lvPaymentMethodList != null && lvPaymentMethodList.Count() > 0 ? true : false;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
            return response;
        }

        /// <summary>
        /// Adds a product to a cart. The SKU used for combo work is the Sku3 of the first selected
        /// attribute, or the product Sku when there are no attributes. With AllowDokkaCombos on,
        /// ValidateComboProduct may refuse the add with its own code. After a successful add, a
        /// combo product also triggers ProcessExternalCombos before the cart is saved and reloaded
        /// through UpdateCartInfoWithExtraInfo. IsValid comes from UpdateCartToDB.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject AddProductToCart(CartRequest CRequest)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            string lvProductSKU = "";
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CRequest.IdCart);
                bool lvAllowDokkaCombos = Settings.AllowDokkaCombos;
                // CRequest.Product is read before the cart null check, so a request without a
                // product throws here and gets the error result instead of CARVAL0001.
                lvProductSKU = CRequest.Product.SelectedAttributes != null &&
                               CRequest.Product.SelectedAttributes.Count > 0 ?
                               CRequest.Product.SelectedAttributes[0].Sku3 : CRequest.Product.Sku;
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                // Combo validation happens before the cart is changed, so a refused combo leaves
                // the cart untouched.
                if (lvAllowDokkaCombos)
                {
                    //if this is a combo product it validate that the combo attributes isn't missing
                    string responseMessage = Combos.ValidateComboProduct(lvProductSKU, CRequest.Product.Quantity,
                        CRequest.IdCart, CRequest.Product.ComboQuantity, CRequest.Product.IdCombo, CRequest.Product.IsItForCombo);
                    if (responseMessage != null && responseMessage != "")
                    {
                        response.IsValid = false;
                        response.Messages = new List<string>() { responseMessage };
                        return response;
                    }
                }
                if (lvCart.AddProduct(CRequest.Product))
                {
                    if (lvAllowDokkaCombos)
                    {
                        // if the product is an external combo it search all the products external combos to add combos if it exists 
                        if (CRequest.Product.IsItForCombo)
                        {
                            Combos.ProcessExternalCombos(lvProductSKU, CRequest.IdCart.ToString(), CRequest.Product.IdCombo);
                        }
                    }

                    // IsValid follows the save result, and the reload after it runs whether or not
                    // the save succeeded.
                    response.IsValid = lvCart.UpdateCartToDB();
                    lvCart = Lanlanix.BLCart.Cart.Cart.UpdateCartInfoWithExtraInfo(CRequest.IdCart, true);
                }
                else
                {
                    response.IsValid = false;
                    if (lvCart.Messages != null && lvCart.Messages.Count() > 0)
                    {
                        response.Messages.AddRange(lvCart.Messages);
                    }
                }
                // AddedProduct is read from whatever object lvCart holds now: the reloaded cart
                // after a successful add, or the original one after a refused add.
                response.Parameters = ResponseObject.Serialize<CartProduct>(lvCart.AddedProduct);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Open variant of AddProductToCart. Combo validation also receives the product's
        /// LocalCartProductId, and the add goes through AddProductOpen. The cart is saved but not
        /// reloaded, so AddedProduct comes from the cart that performed the add.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject AddProductToCartOpen(CartRequest CRequest)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            string lvProductSKU = "";
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CRequest.IdCart);
                bool lvAllowDokkaCombos = Settings.AllowDokkaCombos;
                lvProductSKU = CRequest.Product.SelectedAttributes != null &&
                               CRequest.Product.SelectedAttributes.Count > 0 ?
                               CRequest.Product.SelectedAttributes[0].Sku3 : CRequest.Product.Sku;
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                if (lvAllowDokkaCombos)
                {
                    //if this is a combo product it validate that the combo attributes isn't missing
                    string responseMessage = Combos.ValidateComboProductOpen(lvProductSKU, CRequest.Product.Quantity,
                        CRequest.IdCart, CRequest.Product.ComboQuantity, CRequest.Product.IdCombo, CRequest.Product.IsItForCombo, CRequest.Product.LocalCartProductId);
                    if (responseMessage != null && responseMessage != "")
                    {
                        response.IsValid = false;
                        response.Messages = new List<string>() { responseMessage };
                        return response;
                    }
                }
                if (lvCart.AddProductOpen(CRequest.Product))
                {
                    if (lvAllowDokkaCombos)
                    {
                        // if the product is an external combo it search all the products external combos to add combos if it exists 
                        if (CRequest.Product.IsItForCombo)
                        {
                            Combos.ProcessExternalCombos(lvProductSKU, CRequest.IdCart.ToString(), CRequest.Product.IdCombo);
                        }
                    }

                    response.IsValid = lvCart.UpdateCartToDB();
                }
                else
                {
                    response.IsValid = false;
                    if (lvCart.Messages != null && lvCart.Messages.Count() > 0)
                    {
                        response.Messages.AddRange(lvCart.Messages);
                    }
                }
                response.Parameters = ResponseObject.Serialize<CartProduct>(lvCart.AddedProduct);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Adds every product of a combo in request order. With combos enabled, each product's SKU
        /// is collected and validated, and the first refused validation or add returns at once.
        /// UpdateCartToDB is only called after the loop, so an early return skips it.
        /// ProcessExternalCombos then receives the serialized SKU list and the IdCombo of the first
        /// product. When combos are disabled the list stays empty, and its serialized empty form is
        /// passed.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject ComboAddProductsToCart(CartRequest CRequest)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            List<string> lvSKUList = new List<string>();
            string lvSKU = "";
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CRequest.IdCart);
                bool lvAllowDokkaCombos = Settings.AllowDokkaCombos;
                Guid lvIdCart = CRequest.IdCart;
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                else if (CRequest.ComboProducts == null || CRequest.ComboProducts.Count() == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "ERRCOM0002" };
                    return response;
                }
                foreach (CartProduct product in CRequest.ComboProducts)
                {
                    if (lvAllowDokkaCombos)
                    {

                        //if this is a combo product it validate that the combo attributes isn't missing
                        lvSKU = product.SelectedAttributes != null &&
                                product.SelectedAttributes.Count() > 0 ?
                                product.SelectedAttributes[0].Sku3 : product.Sku;
                        lvSKUList.Add(lvSKU);
                        string responseMessage = Combos.ValidateComboProduct(lvSKU, product.Quantity,
                            lvIdCart, product.ComboQuantity, product.IdCombo, product.IsItForCombo);
                        if (responseMessage != null && responseMessage != "")
                        {
                            response.IsValid = false;
                            response.Messages = new List<string>() { responseMessage };
                            return response;
                        }
                        //if the combo is invalid it exit the loop and return the response
                    }
                    if (!lvCart.AddProduct(product))
                    {
                        response.IsValid = false;
                        if (lvCart.Messages != null && lvCart.Messages.Count() > 0)
                        {
                            response.Messages.AddRange(lvCart.Messages);
                        }
                        return response;
                    }
                }
                //After all the products of the combo has been added to the cart it process the combo
                Combos.ProcessExternalCombos(ResponseObject.Serialize<List<string>>(lvSKUList), lvIdCart.ToString(),
                                                CRequest.ComboProducts[0].IdCombo);
                response.IsValid = lvCart.UpdateCartToDB();
                lvCart = Lanlanix.BLCart.Cart.Cart.UpdateCartInfoWithExtraInfo(CRequest.IdCart, true);
                response.Parameters = ResponseObject.Serialize<CartProduct>(lvCart.AddedProduct);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Open variant of ComboAddProductsToCart. It uses ValidateComboProductOpen with each
        /// LocalCartProductId and AddProductOpen, and returns AddedProduct without reloading the
        /// cart after the save.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject ComboAddProductsToCartOpen(CartRequest CRequest)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            List<string> lvSKUList = new List<string>();
            string lvSKU = "";
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CRequest.IdCart);
                bool lvAllowDokkaCombos = Settings.AllowDokkaCombos;
                Guid lvIdCart = CRequest.IdCart;
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                else if (CRequest.ComboProducts == null || CRequest.ComboProducts.Count() == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "ERRCOM0002" };
                    return response;
                }


                foreach (CartProduct product in CRequest.ComboProducts)
                {
                    if (lvAllowDokkaCombos)
                    {

                        //if this is a combo product it validate that the combo attributes isn't missing
                        lvSKU = product.SelectedAttributes != null &&
                                product.SelectedAttributes.Count() > 0 ?
                                product.SelectedAttributes[0].Sku3 : product.Sku;
                        lvSKUList.Add(lvSKU);
                        string responseMessage = Combos.ValidateComboProductOpen(lvSKU, product.Quantity,
                            lvIdCart, product.ComboQuantity, product.IdCombo, product.IsItForCombo, product.LocalCartProductId);
                        if (responseMessage != null && responseMessage != "")
                        {
                            response.IsValid = false;
                            response.Messages = new List<string>() { responseMessage };
                            return response;
                        }
                        //if the combo is invalid it exit the loop and return the response
                    }
                    if (!lvCart.AddProductOpen(product))
                    {
                        response.IsValid = false;
                        if (lvCart.Messages != null && lvCart.Messages.Count() > 0)
                        {
                            response.Messages.AddRange(lvCart.Messages);
                        }
                        return response;
                    }
                }
                //After all the products of the combo has been added to the cart it process the combo
                Combos.ProcessExternalCombos(ResponseObject.Serialize<List<string>>(lvSKUList), lvIdCart.ToString(),
                                                    CRequest.ComboProducts[0].IdCombo);
                response.IsValid = lvCart.UpdateCartToDB();
                response.Parameters = ResponseObject.Serialize<CartProduct>(lvCart.AddedProduct);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Validates the stored cart, then serializes the copy returned by
        /// UpdateCartInfoWithExtraInfo with false as its second argument, where the BombaCart
        /// summary passes true. Messages come from the first load, Parameters from the refreshed
        /// cart.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetCartSummary(CartRequest CartIndent)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            response.AllowApplyCoupons = Settings.AllowApplyCoupons;

            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = new Lanlanix.BLCart.Cart.Cart();
                Lanlanix.BLCart.Cart.Cart cartToCheckErrors = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartIndent.IdCart);
                if (cartToCheckErrors == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }

                response.Messages.AddRange(cartToCheckErrors.ValidateCart());

                lvCart = Lanlanix.BLCart.Cart.Cart.UpdateCartInfoWithExtraInfo(CartIndent.IdCart, false);

                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Empties a cart and saves it, then rebuilds the object through LoadCartByXML; that
        /// rebuilt cart is what Parameters returns. The rebuild runs even when the save failed.
        /// Only after a successful save is the clearing logged with RemoveProductsLogOpen, using an
        /// empty SKU, 1 and 0.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject ClearCart(CartRequest CartIdentification)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = new Lanlanix.BLCart.Cart.Cart { IdCart = CartIdentification.IdCart };
                lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(lvCart.IdCart);
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                response.IsValid = lvCart.ClearCart();
                if (response.IsValid)
                {
                    response.IsValid = lvCart.UpdateCartToDB();

                    Lanlanix.BLCart.Cart.Cart refreshCart =
                        new Lanlanix.BLCart.Cart.Cart { IdCart = lvCart.IdCart };
                    lvCart =
                        Lanlanix.BLCart.Cart.Cart.LoadCartByXML<Lanlanix.BLCart.Cart.Cart>(
                            refreshCart.CartUpdate());
                    if (response.IsValid)
                    {
                        lvCart.RemoveProductsLogOpen("", lvCart.IdCart.ToString(), 1, 0);
                    }
                }
                response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
            return response;
        }

        /// <summary>
        /// Direct checkout. OnBehalf is saved before validation whenever the request carries one,
        /// so it stays stored even if validation then fails. Unlike the preorder paths, every
        /// validation message stops the call, CARTADDVAL0001 included. Checkout(true) reports
        /// through the cart's Messages, and the serialized cart is returned.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject CartCheckout(CartRequest CartInfo)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartInfo.IdCart);
                //Custom solid necesities
                if (lvCart != null)
                {
                    // SetNotDifferentPrice and CreditCardText are set before validation, as in the
                    // other checkout paths.
                    lvCart.SetNotDifferentPrice();
                    lvCart.CreditCardText = CartInfo.PaymentExtraInfo;
                    lvCart.PurchaseInfo.OnBehalf = CartInfo.PurchaseOnBehalf;
                    if (!String.IsNullOrEmpty(CartInfo.PurchaseOnBehalf)) { lvCart.UpdateCartToDB(); }
                }
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                response.Messages.AddRange(lvCart.ValidateCart());

                if (response.Messages.Count > 0)
                {
                    response.IsValid = false;
                    return response;
                }

                // Checkout(true) leaves its outcome in the cart's Messages, which alone decide
                // IsValid.
                lvCart.Checkout(true);


                response.Messages.AddRange(lvCart.Messages);
                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Finishes a checkout after 3D Secure. The card text is required and is decrypted with the
        /// CredictKey setting to get the invoice number, and the cart is found by that number. When
        /// no cart matches, the call returns CARVAL0001 and logs an exception instead of throwing
        /// it. Otherwise Checkout(true) runs and the cart is serialized.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject CartCheckout3DSecure(CartRequest CartInfo)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = null;
                if (String.IsNullOrEmpty(CartInfo.PaymentExtraInfo))
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                var cardDetail = new CreditCard();
                response.Messages = new List<string>();
                cardDetail.Text = CartInfo.PaymentExtraInfo;
                cardDetail.Key = ConfigurationManager.AppSettings["CredictKey"];
                cardDetail.Decript3dSecure();
                // The literal 7 is the second argument of the invoice lookup, the position where
                // the BombaCart 3D Secure path passes CardCredencialsSource.FAC.
                lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartByInvoceNumber<Lanlanix.BLCart.Cart.Cart>(cardDetail.InvoiceNumber, 7);
                if (lvCart != null)
                {
                    lvCart.CreditCardText = CartInfo.PaymentExtraInfo;
                    lvCart.Checkout(true);

                    response.Messages.AddRange(lvCart.Messages);
                    response.IsValid = response.Messages.Count > 0 ? false : true;
                    response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);

                }
                else
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    //save the 3dsecure response
                    ErrorHandler instance = new ErrorHandler();
                    instance.ErrorLog(new Exception("Payment alredy done: " + CartInfo.PaymentExtraInfo), Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                    return response;
                }
                return response;

            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Completes an app checkout from a 3D Secure response. The response object is required
        /// (APPVAL0004), and ValidateAPPPurchase returning true for the invoice number refuses the
        /// call (APPVAL0001). Otherwise the static APPCheckout runs with false, the invoice number
        /// and the source, and returns message codes: an empty list means success. Parameters is
        /// set to null.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject APPCheckout3DSecure(APPRequest CartInfo)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;

            try
            {
                if (CartInfo.FACRedirect3DSecureResponse == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "APPVAL0004" };
                    return response;
                }
                else if (Lanlanix.BLCart.Cart.Cart.ValidateAPPPurchase(CartInfo.InvoiceNumber))
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "APPVAL0001" };
                    return response;
                }
                else
                {
                    response.Messages = new List<string>();

                    List<string> checkoutResult = Lanlanix.BLCart.Cart.Cart.APPCheckout(
                    CartInfo.FACRedirect3DSecureResponse, false, CartInfo.InvoiceNumber, CartInfo.Source);

                    response.Messages.AddRange(checkoutResult);
                    response.IsValid = response.Messages.Count > 0 ? false : true;
                    response.Parameters = null;
                    return response;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Same checks as APPCheckout3DSecure, with ExternalPowerTranzCheckout as the completing
        /// call.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject ExternalPowerTranzCheckout(APPRequest CartInfo)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;

            try
            {
                if (CartInfo.FACRedirect3DSecureResponse == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "APPVAL0004" };
                    return response;
                }
                else if (Lanlanix.BLCart.Cart.Cart.ValidateAPPPurchase(CartInfo.InvoiceNumber))
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "APPVAL0001" };
                    return response;
                }
                else
                {
                    response.Messages = new List<string>();

                    List<string> checkoutResult = Lanlanix.BLCart.Cart.Cart.ExternalPowerTranzCheckout(
                    CartInfo.FACRedirect3DSecureResponse, false, CartInfo.InvoiceNumber, CartInfo.Source);

                    response.Messages.AddRange(checkoutResult);
                    response.IsValid = response.Messages.Count > 0 ? false : true;
                    response.Parameters = null;
                    return response;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// First step of a 3D Secure card checkout. After loading the cart and copying the card
        /// options, the cart is validated with CARTADDVAL0001 ignored. Cards refused under
        /// NotAllowAmex are stopped with CARDERR0001. With ValidateBinsCoupons on, gift certificate
        /// coupons are checked against the card bin. Secured3dCheckout then returns a
        /// Credomaticpurchase, which is serialized on success; on failure the cart itself is
        /// serialized instead.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject Cart3DSecurePurchaseSave(CartRequest CartInfo)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartInfo.IdCart);
                if (lvCart != null)
                {
                    // Messages is reset before any check so only this request's messages are
                    // returned. CreditCardText is set here because the card checks further down
                    // run on this cart.
                    lvCart.Messages = new List<string>();
                    lvCart.SetNotDifferentPrice();
                    lvCart.CreditCardText = CartInfo.PaymentExtraInfo;
                    lvCart.CustomerReference = CartInfo.IdClient.ToString();
                    lvCart.IsCardToSave = CartInfo.IsCardToSave;
                    lvCart.UseFAC = CartInfo.UseFAC;
                    lvCart.UseSavedCard = CartInfo.UseSavedCard;
                    lvCart.IDSavedCard = CartInfo.IDSavedCard;
                    lvCart.PurchaseInfo.OnBehalf = CartInfo.PurchaseOnBehalf;
                    if (!String.IsNullOrEmpty(CartInfo.PurchaseOnBehalf)) { lvCart.UpdateCartToDB(); }
                }
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                response.Messages.AddRange(lvCart.ValidateCart());
                // As in the other preorder paths, a duplicated CARTADDVAL0001 makes Single throw,
                // ending in the catch.
                if (response.Messages.Any(a => a == "CARTADDVAL0001"))
                {
                    String ErrorMessageToRemove = response.Messages.Single(r => r == "CARTADDVAL0001");
                    response.Messages.Remove(ErrorMessageToRemove);
                    //this is for the secured des, in the first purchase it would be error because the des for the card is not activated yet.
                }
                if (response.Messages.Count > 0)
                {
                    response.IsValid = false;
                    return response;
                }

                // The card check runs only when the NotAllowAmex setting is exactly "True", and a
                // true result from ValidateCardStartNumber refuses the card. IsValid is still
                // false from the start when this returns.
                if (ConfigurationManager.AppSettings["NotAllowAmex"] == "True" && lvCart.ValidateCardStartNumber())
                {
                    response.Messages = new List<string>() { "CARDERR0001" };
                    return response;
                }

                // The bin check needs ValidateBinsCoupons to be exactly "True" and at least one
                // gift certificate coupon. A non-empty message from it ends the call.
                if (Lanlanix.BLCart.Setting.Settings.ValidateBinsCoupons == "True")
                {
                    if (lvCart.PurchaseInfo.GiftCertificateCouponList != null)
                    {
                        if (lvCart.PurchaseInfo.GiftCertificateCouponList.Count > 0)
                        {
                            string messageResponse = lvCart.ValidateCardBinCoupons(CartInfo.IdCart);
                            if (messageResponse != null && messageResponse != "")
                            {
                                response.Messages = new List<string>() { messageResponse };
                                return response;
                            }
                        }
                    }
                }

                // Secured3dCheckout returns the purchase to submit and also leaves messages on the
                // cart; those messages alone decide IsValid.
                Credomaticpurchase credomaticPurchase = lvCart.Secured3dCheckout();


                response.Messages.AddRange(lvCart.Messages);
                response.IsValid = response.Messages.Count > 0 ? false : true;
                // IDSavedCard is copied from the cart in both outcomes, so the caller gets the
                // saved card id the cart holds after the attempt.
                response.IDSavedCard = lvCart.IDSavedCard;
                if (response.IsValid)
                {
                    response.Parameters = ResponseObject.Serialize<Credomaticpurchase>(credomaticPurchase);
                }
                else
                {
                    response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);
                }
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// App preorder without a stored cart: the new cart only carries the client reference and
        /// the card text. ValidateAPPPurchase returning true for the invoice refuses the call
        /// (APPVAL0001), and NotAllowAmex may refuse the card (APPVAL0003). APPPreorder3DSecure
        /// then creates the purchase from the invoice, amount and source. On success Parameters is
        /// the purchase's Submit value; otherwise it is an empty string.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject APPPreorder3DSecure(APPRequest CartInfo)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = new Lanlanix.BLCart.Cart.Cart();
                // CustomerReference and CreditCardText are set before the checks because
                // ValidateCardStartNumber and the preorder both run on this cart object.
                lvCart.CustomerReference = CartInfo.IDClient.ToString();
                lvCart.CreditCardText = CartInfo.PaymentExtraInfo;
                lvCart.Messages = new List<string>();

                if (Lanlanix.BLCart.Cart.Cart.ValidateAPPPurchase(CartInfo.InvoiceNumber))
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "APPVAL0001" };
                    return response;
                }

                //Validacion de no permitir tarjetas amex
                if (ConfigurationManager.AppSettings["NotAllowAmex"] == "True"
                    && lvCart.ValidateCardStartNumber())
                {
                    response.Messages = new List<string>() { "APPVAL0003" };
                    return response;
                }

                Credomaticpurchase credomaticPurchase = lvCart.APPPreorder3DSecure(CartInfo.InvoiceNumber,
                    CartInfo.Amount, CartInfo.Source);

                response.Messages.AddRange(lvCart.Messages);
                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.IDSavedCard = lvCart.IDSavedCard;

                if (response.IsValid)
                {
                    response.Parameters = credomaticPurchase.Submit;
                }
                else
                {
                    response.Parameters = "";
                }

                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Same as APPPreorder3DSecure, with ExternalPowerTranzPreorder creating the purchase and
        /// the same codes for refused invoices and cards.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject ExternalPowerTranzPreorder(APPRequest CartInfo)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {

                Lanlanix.BLCart.Cart.Cart lvCart = new Lanlanix.BLCart.Cart.Cart();
                lvCart.CustomerReference = CartInfo.IDClient.ToString();
                lvCart.CreditCardText = CartInfo.PaymentExtraInfo;
                lvCart.Messages = new List<string>();

                if (Lanlanix.BLCart.Cart.Cart.ValidateAPPPurchase(CartInfo.InvoiceNumber))
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "APPVAL0001" };
                    return response;
                }

                //Validacion de no permitir tarjetas amex
                if (ConfigurationManager.AppSettings["NotAllowAmex"] == "True"
                    && lvCart.ValidateCardStartNumber())
                {
                    response.Messages = new List<string>() { "APPVAL0003" };
                    return response;
                }

                Credomaticpurchase credomaticPurchase = lvCart.ExternalPowerTranzPreorder(CartInfo.InvoiceNumber,
                    CartInfo.Amount, CartInfo.Source);

                response.Messages.AddRange(lvCart.Messages);
                response.IsValid = response.Messages.Count > 0 ? false : true;
                response.IDSavedCard = lvCart.IDSavedCard;

                if (response.IsValid)
                {
                    response.Parameters = credomaticPurchase.Submit;
                }
                else
                {
                    response.Parameters = "";
                }

                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// FAC preorder, with the same sequence as Cart3DSecurePurchaseSave: load and copy options,
        /// validate ignoring CARTADDVAL0001, check the card brand, check bin coupons, then call
        /// FAC3DSecurePreorder. A valid result returns the serialized Credomaticpurchase, otherwise
        /// the serialized cart.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject PreorderFAC(CartRequest CartInfo)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartInfo.IdCart);

                if (lvCart != null)
                {
                    lvCart.Messages = new List<string>();
                    lvCart.SetNotDifferentPrice();
                    lvCart.CreditCardText = CartInfo.PaymentExtraInfo;
                    lvCart.CustomerReference = CartInfo.IdClient.ToString();
                    lvCart.IsCardToSave = CartInfo.IsCardToSave;
                    lvCart.UseFAC = CartInfo.UseFAC;
                    lvCart.UseSavedCard = CartInfo.UseSavedCard;
                    lvCart.IDSavedCard = CartInfo.IDSavedCard;
                    lvCart.PurchaseInfo.OnBehalf = CartInfo.PurchaseOnBehalf;
                    if (!String.IsNullOrEmpty(CartInfo.PurchaseOnBehalf)) { lvCart.UpdateCartToDB(); }
                }
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }

                response.Messages.AddRange(lvCart.ValidateCart());

                if (response.Messages.Any(a => a == "CARTADDVAL0001"))
                {
                    String ErrorMessageToRemove = response.Messages.Single(r => r == "CARTADDVAL0001");
                    response.Messages.Remove(ErrorMessageToRemove);
                    //this is for the secured des, in the first purchase it would be error because the des for the card is not activated yet.
                }

                if (response.Messages.Count > 0)
                {
                    response.IsValid = false;
                    return response;
                }

                if (ConfigurationManager.AppSettings["NotAllowAmex"] == "True" && lvCart.ValidateCardStartNumber())
                {
                    response.Messages = new List<string>() { "CARDERR0001" };
                    return response;
                }

                if (Lanlanix.BLCart.Setting.Settings.ValidateBinsCoupons == "True")
                {
                    if (lvCart.PurchaseInfo.GiftCertificateCouponList != null)
                    {
                        if (lvCart.PurchaseInfo.GiftCertificateCouponList.Count > 0)
                        {
                            string messageResponse = lvCart.ValidateCardBinCoupons(CartInfo.IdCart);
                            if (messageResponse != null && messageResponse != "")
                            {
                                response.Messages = new List<string>() { messageResponse };
                                return response;
                            }
                        }
                    }
                }

                Credomaticpurchase credomaticPurchase = lvCart.FAC3DSecurePreorder();

                response.Messages.AddRange(lvCart.Messages);

                response.IsValid = response.Messages.Count > 0 ? false : true;

                response.IDSavedCard = lvCart.IDSavedCard;

                if (response.IsValid)
                {
                    response.Parameters = ResponseObject.Serialize<Credomaticpurchase>(credomaticPurchase);
                }
                else
                {
                    response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);
                }
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// PowerTranz preorder, following PreorderFAC and adding two card limits before the bin
        /// coupon check. With V_MaxNumberOfCards on, a request that wants to save its card is
        /// refused with CARDMNSCERR0001 when ValidateCardsCapping returns true for the cart's
        /// client. With V_MaxCardNumXDay on, ValidateCardsCappingDayLimit returning true refuses
        /// any card with CARDMNOCPDERR0001.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject PreorderPowerTranz(CartRequest CartInfo)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartInfo.IdCart);

                if (lvCart != null)
                {
                    lvCart.Messages = new List<string>();
                    lvCart.SetNotDifferentPrice();
                    lvCart.CreditCardText = CartInfo.PaymentExtraInfo;
                    lvCart.CustomerReference = CartInfo.IdClient.ToString();
                    lvCart.IsCardToSave = CartInfo.IsCardToSave;
                    lvCart.UseFAC = CartInfo.UseFAC;
                    lvCart.UseSavedCard = CartInfo.UseSavedCard;
                    lvCart.IDSavedCard = CartInfo.IDSavedCard;
                    lvCart.PurchaseInfo.OnBehalf = CartInfo.PurchaseOnBehalf;
                    if (!String.IsNullOrEmpty(CartInfo.PurchaseOnBehalf)) { lvCart.UpdateCartToDB(); }
                }
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }

                response.Messages.AddRange(lvCart.ValidateCart());

                if (response.Messages.Any(a => a == "CARTADDVAL0001"))
                {
                    String ErrorMessageToRemove = response.Messages.Single(r => r == "CARTADDVAL0001");
                    response.Messages.Remove(ErrorMessageToRemove);
                    //this is for the secured des, in the first purchase it would be error because the des for the card is not activated yet.
                }

                if (response.Messages.Count > 0)
                {
                    response.IsValid = false;
                    return response;
                }

                if (ConfigurationManager.AppSettings["NotAllowAmex"] == "True" && lvCart.ValidateCardStartNumber())
                {
                    response.Messages = new List<string>() { "CARDERR0001" };
                    return response;
                }

                if (Lanlanix.BLCart.Setting.Settings.V_MaxNumberOfCards)
                {
                    if (CartInfo.IsCardToSave == true && lvCart.ValidateCardsCapping(lvCart.Client.IdClient))
                    {
                        response.Messages = new List<string>() { "CARDMNSCERR0001" };
                        return response;
                    }
                }
                if (Lanlanix.BLCart.Setting.Settings.V_MaxCardNumXDay)
                {
                    if (lvCart.ValidateCardsCappingDayLimit(lvCart.Client.IdClient))
                    {
                        response.Messages = new List<string>() { "CARDMNOCPDERR0001" };
                        return response;
                    }
                }
                if (Lanlanix.BLCart.Setting.Settings.ValidateBinsCoupons == "True")
                {
                    if (lvCart.PurchaseInfo.GiftCertificateCouponList != null)
                    {
                        if (lvCart.PurchaseInfo.GiftCertificateCouponList.Count > 0)
                        {
                            string messageResponse = lvCart.ValidateCardBinCoupons(CartInfo.IdCart);
                            if (messageResponse != null && messageResponse != "")
                            {
                                response.Messages = new List<string>() { messageResponse };
                                return response;
                            }
                        }
                    }
                }

                // Runs only after every check passed. As in the FAC path, a valid result returns
                // the serialized purchase and a failure returns the serialized cart, with
                // IDSavedCard copied either way.
                Credomaticpurchase credomaticPurchase = lvCart.PowerTranz3DSecurePreorder();

                response.Messages.AddRange(lvCart.Messages);

                response.IsValid = response.Messages.Count > 0 ? false : true;

                response.IDSavedCard = lvCart.IDSavedCard;

                if (response.IsValid)
                {
                    response.Parameters = ResponseObject.Serialize<Credomaticpurchase>(credomaticPurchase);
                }
                else
                {
                    response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);
                }
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Returns the cart for the given id and client, leaving GetOrCreateCart to decide whether
        /// one is created. A null result keeps IsValid false, while Parameters holds the
        /// serialization of null.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetOrCreateCart(CartRequest CartIndent)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = new Lanlanix.BLCart.Cart.Cart();
                lvCart.IdCart = CartIndent.IdCart;
                // GetOrCreateCart receives the cart id and the client id only through this object,
                // so both are set on it first.
                lvCart.Client.IdClient = CartIndent.IdClient;
                lvCart = lvCart.GetOrCreateCart();
                response.WithErrors = false;
                if (lvCart != null)
                {
                    response.IsValid = true;
                }
                response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Sums Quantity over every line of the stored cart. Example: lines with 2, 1 and 3 units
        /// return 6. A missing cart returns 0 with IsValid false instead of CARVAL0001.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetTotalOfProducts(CartRequest CartIndent)
        {
            var totalProducts = 0;
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = new Lanlanix.BLCart.Cart.Cart();
                lvCart.IdCart = CartIndent.IdCart;
                lvCart.Client.IdClient = CartIndent.IdClient;

                Lanlanix.BLCart.Cart.Cart lvCartHelper = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartIndent.IdCart);
                response.WithErrors = false;
                if (lvCartHelper != null)
                {
                    response.IsValid = true;
                    totalProducts = lvCartHelper.ProductQueue.Sum(x => x.Quantity);
                }
                response.Parameters = ResponseObject.Serialize<int>(totalProducts);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Returns the cart's TemporalProduct. A missing cart gives CARVAL0001, and a cart without
        /// a temporal product gives CARVAL0003, both with IsValid false.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetTemporalProduct(CartRequest CartInfo)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CartInfo.IdCart);
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                else if (lvCart.TemporalProduct == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0003" };
                }
                else
                {
                    response.Parameters = ResponseObject.Serialize<CartProduct>(lvCart.TemporalProduct);
                    response.IsValid = true;
                }
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Removes one product and saves the cart. Only after a successful save is the removal
        /// logged with RemoveProductsLogOpen, passing the SKU picked by the same Sku3-or-Sku rule,
        /// 2 and the product's IdCombo. The cart is serialized whether or not the removal happened,
        /// and IsValid stays false when RemoveProduct refuses.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject RemoveProductFromCart(CartRequest CRequest)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CRequest.IdCart);
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                
                if (lvCart.RemoveProduct(CRequest.Product))
                {
                    response.IsValid = lvCart.UpdateCartToDB();
                    if (response.IsValid) {
                        string lvSKU = "";
                        lvSKU = CRequest.Product.SelectedAttributes != null &&
                               CRequest.Product.SelectedAttributes.Count > 0 ?
                               CRequest.Product.SelectedAttributes[0].Sku3 : CRequest.Product.Sku;
                        lvCart.RemoveProductsLogOpen(lvSKU, CRequest.IdCart.ToString(), 2, CRequest.Product.IdCombo);
                    }

                }
                response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        public Lanlanix.Shared.Request.ResponseObject RemoveComboProductsFromCart(CartRequest CRequest)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(CRequest.IdCart);
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                else if (CRequest.ComboProducts == null || CRequest.ComboProducts.Count() == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "ERRCOM0003" };
                    return response;
                }

                // RemoveComboProducts receives the distinct LocalCartProductId values, and the
                // number it returns must equal the number of products sent. Example: for two
                // products with ids 4 and 7, a return of 2 logs both products and saves the cart.
                // A return of 1 logs and saves nothing, and IsValid stays false.
                var lvComboProductIDs = new HashSet<int>(CRequest.ComboProducts.Select(p => p.LocalCartProductId));
                if (lvCart.RemoveComboProducts(lvComboProductIDs) == CRequest.ComboProducts.Count())
                {
                    foreach (var prod in CRequest.ComboProducts)
                    {
                        string lvSKU = prod.SelectedAttributes != null &&
                                prod.SelectedAttributes.Count > 0 ?
                                prod.SelectedAttributes[0].Sku3 : prod.Sku;
                        lvCart.RemoveProductsLogOpen(lvSKU, CRequest.IdCart.ToString(), 2, prod.IdCombo);
                    }
                    response.IsValid = lvCart.UpdateCartToDB();
                }
                response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Parses the category and cart id and reports, as a boolean, whether the cart holds a
        /// product of that category. Malformed values end in the catch.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject IdentifyIfCartHasProductsOfSpecificCategory(string IDProductCategory, string IDCart)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };
                bool productCategoryExists = new Lanlanix.BLCart.Cart.Cart().IdentifyIfCartHasProductsOfSpecificCategory(int.Parse(IDProductCategory), Guid.Parse(IDCart));
                response.Parameters = ResponseObject.Serialize<bool>(productCategoryExists);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Lightweight validation where IsValid starts true. Only CARVAL0001 or ERR0001 turn it
        /// false, and ERR0001 also sets WithErrors. Any other code is returned in Messages and
        /// Parameters while the response stays valid.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject ValidateCartLight(CartRequest CartIndent)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = true;
            response.WithErrors = false;
            try
            {
                List<string> lvMessages = Lanlanix.BLCart.Cart.Cart.ValidateCartLight(CartIndent.IdCart);

                if (lvMessages.Contains("CARVAL0001"))
                {
                    response.IsValid = false;
                }
                if (lvMessages.Contains("ERR0001"))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                }
                response.Messages = lvMessages;
                response.Parameters = ResponseObject.Serialize<List<string>>(lvMessages);
                return response;
            }
            catch (Exception ex)
            {
                Exception ex1 =
                    new Exception("Error al obtener validaciones del carrito:  " +
                                    ResponseObject.Serialize<CartRequest>(CartIndent));

                ErrorHandler instance2 = new ErrorHandler();
                instance2.ErrorLog(ex1, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));


                ErrorHandler instance1 = new ErrorHandler();
                instance1.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Refreshes the cart through UpdateCartInfoLight after confirming it exists. A null
        /// refresh is reported as ERR0001 with WithErrors true.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject UpdateCartInfoLight(CartRequest CartIndent)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = true;
            response.WithErrors = false;
            try
            {
                if (!Lanlanix.BLCart.Cart.Cart.ValidateCartExists(CartIndent.IdCart))
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }

                Lanlanix.BLCart.Cart.Cart lvCart = Lanlanix.BLCart.Cart.Cart.UpdateCartInfoLight(CartIndent.IdCart, true);
                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "ERR0001" };
                    return response;
                }

                response.Messages = new List<string>() { "OK0001" };
                response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);
                return response;
            }
            catch (Exception ex)
            {
                Exception ex1 =
                    new Exception("Error al obtener validaciones del carrito:  " +
                                    ResponseObject.Serialize<CartRequest>(CartIndent));

                ErrorHandler instance2 = new ErrorHandler();
                instance2.ErrorLog(ex1, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));


                ErrorHandler instance1 = new ErrorHandler();
                instance1.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Rolls back a failed purchase behind the header check used by several client operations.
        /// IDClient must be an integer (TOKEN0004), and a source header is needed when
        /// UserSorceRequired is on (TOKEN0002). A usertoken header is needed when UserTokenRequired
        /// is on or the source is listed in SecurityTokenSource (TOKEN0003). In that token case,
        /// the decrypted token must equal IDClient as a string and not be expired, otherwise
        /// TOKEN0001.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject FailedPurchaseRollback(string IDPurchase, string IDClient)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                bool success = false;
                var lvHeaders = WebOperationContext.Current.IncomingRequest.Headers;
                string lvToken = lvHeaders["usertoken"];
                string lvSource = lvHeaders["source"];
                int lvNumber;
                // SecurityTokenSource is split on commas without trimming. "APP, WEB" yields "APP"
                // and " WEB", so a source header of WEB would not match the second entry.
                List<string> lvSourceList = Settings.SecurityTokenSource.Split(',').ToList();

                if (!int.TryParse(IDClient, out lvNumber))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0004" };
                    return response;
                }
                if ((Settings.UserSorceRequired) && (string.IsNullOrEmpty(lvSource)))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0002" };
                    return response;
                }
                if ((Settings.UserTokenRequired && string.IsNullOrEmpty(lvToken)) ||
                    (lvSourceList.Contains(lvSource) && string.IsNullOrEmpty(lvToken)))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0003" };
                    return response;
                }


                response.Messages = new List<string>() { "OK0001" };
                response.WithErrors = false;
                // The token is decrypted only when the earlier checks demanded one; otherwise the
                // rollback runs without any token.
                if (Settings.UserTokenRequired || lvSourceList.Contains(lvSource))
                {
                    bool isExpired = false;
                    string tokenResponse = Encryption.DecryptToken(lvToken, out isExpired);

                    // The comparison is between strings, not numbers. A token for client 15
                    // matches IDClient 15 but not 015, even though both pass int.TryParse above.
                    if (IDClient == tokenResponse && isExpired == false)
                    {
                        // The third argument to FailedPurchaseRollback is always 6. Its boolean
                        // becomes IsValid and is echoed in Parameters.
                        success = Lanlanix.BLCart.Cart.Cart.FailedPurchaseRollback(
                                        int.Parse(IDPurchase), int.Parse(IDClient), 6);
                        response.IsValid = success;
                        if (!success)
                        {
                            response.Messages = new List<string>() { "ROLLB0001" }; //Error message when the rollback is partial like some how it couldn't delete an aspatransaction
                        }
                    }
                    else
                    {
                        response.Messages = new List<string>() { "TOKEN0001" }; //Wrong Token Message
                        response.IsValid = false;
                    }
                }
                else
                {
                    success = Lanlanix.BLCart.Cart.Cart.FailedPurchaseRollback(
                                        int.Parse(IDPurchase), int.Parse(IDClient), 6);
                    response.IsValid = success;
                    if (!success)
                    {
                        response.Messages = new List<string>() { "ROLLB0001" }; //Error message when the rollback is partial like some how it couldn't delete an aspatransaction
                    }
                }


                response.Parameters = ResponseObject.Serialize<bool>(success);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance1 = new ErrorHandler();
                instance1.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        #region Favorites

        /// <summary>
        /// Deletes a favorite order identified by client and favorite id. IsValid is the delete
        /// result, and no message code is added.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject DeleteCartAsFavorite(CartRequest CartInfo)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                ClientFavoriteOrder lvFavoriteOrder = new ClientFavoriteOrder
                {
                    IDClient = CartInfo.IdClient,
                    IDClientFavoriteOrder = CartInfo.IdFavoriteOrder
                };
                response.IsValid = lvFavoriteOrder.DeleteFavoriteOrder();

            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
            return response;
        }

        /// <summary>
        /// Deletes a favorite product for a client, and a false result gives INF0001. This catch,
        /// like those of the other favorite-product operations without logging, returns the error
        /// result without recording the exception.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject DeleteClientFavoriteProduct(CartRequest CartInfo)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                ClientFavoriteProduct lvFavoriteProduct = new ClientFavoriteProduct();

                if (!lvFavoriteProduct.DeleteClientFavoriteProduct(CartInfo.IdFavoriteProduct, CartInfo.IdClient))
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "INF0001" };
                }

                return response;
            }
            catch (Exception)
            {

                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Loads a favorite product by id and refreshes it from current product data before
        /// returning it. A missing one gives FAVVAL0001, and no message is set on success.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetClientFavoriteProduct(string IdClientFavoriteProduct)
        {

            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                CartProduct lvProduct = ClientFavoriteProduct.GetClientFoviteProduct(int.Parse(IdClientFavoriteProduct));
                if (lvProduct == null)
                {
                    response.Messages = new List<string>() { "FAVVAL0001" };
                    response.IsValid = false;

                }
                else
                {
                    //UpdateProduct
                    lvProduct.updateProductInfoFromDB();
                    response.Parameters = ResponseObject.Serialize<CartProduct>(lvProduct);
                }


                return response;
            }
            catch (Exception)
            {

                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Lists a client's favorite products, passing false as the second argument. An empty list
        /// gives INF0001 but is still serialized.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetClientFavoriteProductsByClientID(string IDClient)
        {

            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                ClientFavoriteProduct lvFavoriteProduct = new ClientFavoriteProduct();

                List<ClientFavoriteProduct> lvProductList = lvFavoriteProduct.GetClientFavoriteProductsByClientID(int.Parse(IDClient), false);
                if (lvProductList.Count() == 0)
                {
                    response.Messages = new List<string>() { "INF0001" };
                    response.IsValid = false;
                }
                response.Parameters = ResponseObject.Serialize<List<ClientFavoriteProduct>>(lvProductList);
                return response;
            }
            catch (Exception)
            {

                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Reduced favorite product list with images, guarded by the same header and token check as
        /// FailedPurchaseRollback. An empty list after a passed check gives INF0001.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetClientFavoriteProductsByClientIDWithImages(string IDClient)
        {

            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                List<Lanlanix.BLCart.ReducedProduct.ClientFavoriteProduct> lvProductList
                    = new List<Lanlanix.BLCart.ReducedProduct.ClientFavoriteProduct>();
                var lvHeaders = WebOperationContext.Current.IncomingRequest.Headers;
                string lvToken = lvHeaders["usertoken"];
                string lvSource = lvHeaders["source"];
                int lvNumber;
                List<string> lvSourceList = Settings.SecurityTokenSource.Split(',').ToList();

                if (!int.TryParse(IDClient, out lvNumber))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0004" };
                    return response;
                }
                if ((Settings.UserSorceRequired) && (string.IsNullOrEmpty(lvSource)))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0002" };
                    return response;
                }
                if ((Settings.UserTokenRequired && string.IsNullOrEmpty(lvToken)) ||
                    (lvSourceList.Contains(lvSource) && string.IsNullOrEmpty(lvToken)))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0003" };
                    return response;
                }

                // Same two-way branch as FailedPurchaseRollback. When a token is required, the
                // list is read only after a matching unexpired token; otherwise it is read
                // directly.
                if (Settings.UserTokenRequired || lvSourceList.Contains(lvSource))
                {
                    bool isExpired = false;
                    string tokenResponse = Encryption.DecryptToken(lvToken, out isExpired);

                    if (IDClient == tokenResponse && isExpired == false)
                    {
                        lvProductList = Lanlanix.BLCart.ReducedProduct.ClientFavoriteProduct.GetAllReducedClientFavoriteProducts(int.Parse(IDClient));

                        if (lvProductList.Count() == 0)
                        {
                            response.IsValid = false;
                            response.Messages = new List<string>() { "INF0001" };
                        }
                    }
                    else
                    {
                        response.Messages = new List<string>() { "TOKEN0001" }; //Wrong Token Message
                        response.IsValid = false;
                    }
                }
                else
                {
                    lvProductList = Lanlanix.BLCart.ReducedProduct.ClientFavoriteProduct.GetAllReducedClientFavoriteProducts(int.Parse(IDClient));

                    if (lvProductList.Count() == 0)
                    {
                        response.IsValid = false;
                        response.Messages = new List<string>() { "INF0001" };
                    }
                }


                response.Parameters = ResponseObject.Serialize<List<Lanlanix.BLCart.ReducedProduct.ClientFavoriteProduct>>(lvProductList);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Lists a client's favorite orders behind the same header and token check. An empty list
        /// gives INF0001 and is still serialized.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetFavoriteOrders(string IDClient)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                List<ClientFavoriteOrder> lvOrdersList = new List<ClientFavoriteOrder>();

                var lvHeaders = WebOperationContext.Current.IncomingRequest.Headers;
                string lvToken = lvHeaders["usertoken"];
                string lvSource = lvHeaders["source"];
                int lvNumber;
                List<string> lvSourceList = Settings.SecurityTokenSource.Split(',').ToList();

                if (!int.TryParse(IDClient, out lvNumber))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0004" };
                    return response;
                }
                if ((Settings.UserSorceRequired) && (string.IsNullOrEmpty(lvSource)))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0002" };
                    return response;
                }
                if ((Settings.UserTokenRequired && string.IsNullOrEmpty(lvToken)) ||
                    (lvSourceList.Contains(lvSource) && string.IsNullOrEmpty(lvToken)))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0003" };
                    return response;
                }

                if (Settings.UserTokenRequired || lvSourceList.Contains(lvSource))
                {
                    bool isExpired = false;
                    string lvTokenResponse = Encryption.DecryptToken(lvToken, out isExpired);

                    if (IDClient == lvTokenResponse && isExpired == false)
                    {
                        lvOrdersList = new ClientFavoriteOrder().GetFavoriteOrders(int.Parse(IDClient));

                        if (lvOrdersList.Count() == 0)
                        {
                            response.IsValid = false;
                            response.Messages = new List<string>() { "INF0001" };
                        }
                    }
                    else
                    {
                        response.Messages = new List<string>() { "TOKEN0001" }; //Wrong Token Message
                        response.IsValid = false;
                        //respuesta IDClient incorrecto
                    }
                }
                else
                {
                    lvOrdersList = new ClientFavoriteOrder().GetFavoriteOrders(int.Parse(IDClient));

                    if (lvOrdersList.Count() == 0)
                    {
                        response.IsValid = false;
                        response.Messages = new List<string>() { "INF0001" };

                    }
                }


                response.Parameters = ResponseObject.Serialize<List<ClientFavoriteOrder>>(lvOrdersList);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }

        }

        /// <summary>
        /// Replaces a cart's contents with a stored favorite order. FavoriteOrderXML loads the
        /// favorite's XML, and the target cart is fetched or created for the request's id and
        /// client. The favorite is then deserialized into a new cart object, which is saved under
        /// the target's id and refreshed through UpdateCartInfo. If the favorite cannot be loaded,
        /// the call returns IsValid false with no message.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject LoadFavoriteOrder(CartRequest lvCartInfo)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                ClientFavoriteOrder lvFavoriteOrder = new ClientFavoriteOrder();
                lvFavoriteOrder.IDClient = lvCartInfo.IdClient;
                lvFavoriteOrder.IDClientFavoriteOrder = lvCartInfo.IdFavoriteOrder;
                if (lvFavoriteOrder.FavoriteOrderXML())
                {
                    Lanlanix.BLCart.Cart.Cart lvCart = new Lanlanix.BLCart.Cart.Cart { IdCart = lvCartInfo.IdCart, Client = new ClientInfo { IdClient = lvCartInfo.IdClient } }.GetOrCreateCart();
                    lvCartInfo.IdCart = lvCart.IdCart;
                    //ClearCardInformation
                    lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartByXML<Lanlanix.BLCart.Cart.Cart>(lvFavoriteOrder.OrderObject);
                    // These fields are overwritten after deserialization, so the saved cart keeps
                    // none of the favorite's purchase data, temporal product, id or start date;
                    // StartDate becomes the current time.
                    lvCart.PurchaseInfo = new PurchaseManager();
                    lvCart.TemporalProduct = null;
                    lvCart.IdCart = lvCartInfo.IdCart;
                    lvCart.StartDate = DateTime.Now;
                    if (lvCart.UpdateCartToDB())
                    {
                        response.IsValid = true;
                        lvCart = Lanlanix.BLCart.Cart.Cart.UpdateCartInfo(lvCart.IdCart, true);
                        response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);
                    }
                    else
                    {
                        response.IsValid = false;
                    }

                }
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
            return response;
        }

        /// <summary>
        /// Adds one favorite product to a cart that is fetched or created for the request. After a
        /// successful add, the cart is saved and reloaded. A second save of the reloaded cart then
        /// decides the final result: Parameters ends as the whole cart when it succeeds, or as the
        /// added product when it fails.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject LoadFavoriteProductToCart(CartRequest lvCartInfo)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                ClientFavoriteProduct lvFavoriteProduct = new ClientFavoriteProduct();
                lvFavoriteProduct.IDClientFavoriteProduct = lvCartInfo.IdFavoriteProduct;

                if (lvFavoriteProduct.GetFavoriteProductXML())
                {
                    // The favorite is stored as XML and deserialized into a CartProduct through
                    // XmlHandler.
                    CartProduct lvCartProduct = XmlHandler.Deserialize<CartProduct>(lvFavoriteProduct.XMLObject);
                    //es una entrada de carrito, se debe inyectar el id

                    if (lvCartInfo.Quantity.HasValue)
                    {
                        lvCartProduct.Quantity = lvCartInfo.Quantity.Value;
                    }
                    else
                    {
                        // Quantity is the request's value when given; otherwise the stored
                        // quantity, raised to 1 when it is 0 or negative. Example: a stored 0 with
                        // no request quantity gives 1, and a request quantity of 3 wins over any
                        // stored value.
                        lvCartProduct.Quantity = lvCartProduct.Quantity <= 0 ? 1 : lvCartProduct.Quantity;
                    }
                    lvCartProduct.AddToQueue = true;
                    lvCartProduct.InEdition = false;
                    lvCartProduct.LocalCartProductId = 0;

                    Lanlanix.BLCart.Cart.Cart lvCart = new Lanlanix.BLCart.Cart.Cart { IdCart = lvCartInfo.IdCart, Client = new ClientInfo { IdClient = lvCartInfo.IdClient } }.GetOrCreateCart();
                    //Lo agrego al carrito
                    if (lvCart.AddProduct(lvCartProduct))
                    {
                        response.IsValid = lvCart.UpdateCartToDB();
                        lvCart = Lanlanix.BLCart.Cart.Cart.UpdateCartInfo(lvCart.IdCart, true);
                    }
                    else
                    {
                        response.IsValid = false;
                        return response;
                    }
                    response.Parameters = ResponseObject.Serialize<CartProduct>(lvCart.AddedProduct);
                    if (lvCart.UpdateCartToDB())
                    {
                        response.IsValid = true;
                        response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);
                    }
                    else
                    {
                        response.IsValid = false;
                    }


                }
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
            return response;
        }

        /// <summary>
        /// Saves a cart as a favorite under FavoriteOrderName once ValidateCartForFavorite finds no
        /// problems for that client and name; otherwise its codes are returned. The cart is
        /// serialized only when the save succeeded.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject SaveCartAsFavorite(CartRequest CartIdentification)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                Lanlanix.BLCart.Cart.Cart lvCart = new Lanlanix.BLCart.Cart.Cart { IdCart = CartIdentification.IdCart };
                lvCart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(lvCart.IdCart);

                if (lvCart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                List<string> lvValidationList = lvCart.ValidateCartForFavorite(CartIdentification.IdClient, CartIdentification.FavoriteOrderName);
                if (lvValidationList.Count > 0)
                {
                    response.IsValid = false;
                    response.Messages = lvValidationList;
                }
                else
                {
                    lvCart.FavoriteName = CartIdentification.FavoriteOrderName;
                    response.IsValid = lvCart.SaveCartAsFavorite();
                }
                if (response.IsValid)
                {
                    response.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Cart.Cart>(lvCart);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
            return response;
        }

        /// <summary>
        /// Saves a product as a client favorite. A quantity of 0 or less becomes 1, and the product
        /// data is refreshed from storage before validation; a null product is passed to
        /// ValidateEntityData unchanged. On success, OK0001 is appended to the empty error list. A
        /// failed save with no validation errors returns an empty list with IsValid false.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject SaveProductAsFavorite(CartRequest request)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = false;
                response.WithErrors = false;


                if (request.Product != null)
                {
                    request.Product.Quantity = request.Product.Quantity <= 0 ? 1 : request.Product.Quantity;
                    request.Product.updateProductInfoFromDB();
                }

                List<string> errors = ClientFavoriteProduct.ValidateEntityData(request.Product, request.IdClient);

                ClientFavoriteProduct lvFavoriteProduct = new ClientFavoriteProduct();

                if (errors.Count() == 0 && lvFavoriteProduct.SaveClientFavoriteProduct(
                    request.IdClient, request.Product))
                {
                    errors.Add("OK0001");
                    response.IsValid = true;
                }
                response.Messages = errors;
                return response;

            }
            catch (Exception)
            {

                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        #endregion Favorites

        #region APP

        /// <summary>
        /// Returns the stored 3D Secure HTML answer for a purchase id, serialized as a string.
        /// IsValid stays true whatever the lookup returns.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetHTMLResponseByPurchaseID(string IDPurchase)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                string lvResult = Authorize3DSResponse.GetHTMLResponseByPurchaseID(long.Parse(IDPurchase));

                response.Parameters = ResponseObject.Serialize<string>(lvResult);

                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// App variant that looks up the HTML answer by order id, keeping the id as a string.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetAPPHTMLResponseByOrderID(string IDPurchase)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                string lvResult = Authorize3DSResponse.GetAPPHTMLResponseByOrderID(IDPurchase);

                response.Parameters = ResponseObject.Serialize<string>(lvResult);

                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Inactivates a saved card. IsValid stays true, and the outcome is only in the serialized
        /// boolean in Parameters.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject InactivateSavedCard(CartRequest CartInfo)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };


                bool success = SavedCard.InactivateSavedCard(CartInfo.IDSavedCard);

                response.Parameters = ResponseObject.Serialize<bool>(success);

                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// PowerTranz counterpart of GetHTMLResponseByPurchaseID, reading from
        /// ThreeDSecureAuthenticationResponse.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetPowerTranzHTMLResponseByPurchaseID(string IDPurchase)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                string lvResult = ThreeDSecureAuthenticationResponse.GetPowerTranzHTMLResponseByPurchaseID(long.Parse(IDPurchase));

                response.Parameters = ResponseObject.Serialize<string>(lvResult);

                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// External PowerTranz counterpart, looked up by order id string.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetExternalPowerTranzHTMLResponseByOrderID(string IDPurchase)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                string lvResult = ThreeDSecureAuthenticationResponse.GetExternalPowerTranzHTMLResponseByOrderID(IDPurchase);

                response.Parameters = ResponseObject.Serialize<string>(lvResult);

                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Lists the product set category constraints. IsValid is true whenever the lookup does not
        /// throw, even for an empty list.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetProductsetCategoriesConstraints()
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                List<ProductSetCategoryConstraintObject> lvConstraintList = Lanlanix.BLCart.Product.ProductSet.GetProductSetCategoryConstraint();
                response.Parameters = ResponseObject.Serialize<List<ProductSetCategoryConstraintObject>>(lvConstraintList);
                response.IsValid = true;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
            return response;
        }

        /// <summary>
        /// Price of the product set formed by two products. A Price of -1.00 marks no matching
        /// rule, giving IsValid false and Parameters 0. Otherwise Parameters holds the decimal
        /// price itself rather than a serialized string. Example: a rule priced 12.50 returns
        /// IsValid true and 12.50.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetProductsetPrice(string IdProduct1, string IdProduct2)
        {
            ResponseObject response = new ResponseObject();
            response.IsValid = false;
            response.WithErrors = false;
            try
            {
                Lanlanix.DALCart.Product.ProductSetSKURule price = Lanlanix.BLCart.Product.ProductSet.GetProductSetPriceByConstraint(Int32.Parse(IdProduct1), Int32.Parse(IdProduct2));
                response.IsValid = price.Price == -1.00M ? false : true;
                response.Parameters = response.IsValid ? price.Price : 0;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
            return response;
        }

        /// <summary>
        /// Purchase history for a client behind the same header and token check. An empty list
        /// gives INF0001.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject SearchPurchaseByIDClient(string IDClient)
        {

            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                List<Purchase> lvPurchaseShortList = new List<Purchase>();
                var lvHeaders = WebOperationContext.Current.IncomingRequest.Headers;
                string lvToken = lvHeaders["usertoken"];
                string lvSource = lvHeaders["source"];
                int lvNumber;
                List<string> lvSourceList = Settings.SecurityTokenSource.Split(',').ToList();

                if (!int.TryParse(IDClient, out lvNumber))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0004" };
                    return response;
                }
                if ((Settings.UserSorceRequired) && (string.IsNullOrEmpty(lvSource)))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0002" };
                    return response;
                }
                if ((Settings.UserTokenRequired && string.IsNullOrEmpty(lvToken)) ||
                    (lvSourceList.Contains(lvSource) && string.IsNullOrEmpty(lvToken)))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0003" };
                    return response;
                }

                if (Settings.UserTokenRequired || lvSourceList.Contains(lvSource))
                {
                    bool isExpired = false;
                    string tokenResponse = Encryption.DecryptToken(lvToken, out isExpired);

                    if (IDClient == tokenResponse && isExpired == false)
                    {
                        lvPurchaseShortList = new Purchase().SearchPurchaseByIDClient(int.Parse(IDClient));
                        if (lvPurchaseShortList.Count() == 0)
                        {
                            response.IsValid = false;
                            response.Messages = new List<string>() { "INF0001" };
                        }
                    }
                    else
                    {
                        response.Messages = new List<string>() { "TOKEN0001" }; //Wrong Token Message
                        response.IsValid = false;
                        //respuesta IDClient incorrecto
                    }
                }
                else
                {
                    lvPurchaseShortList = new Purchase().SearchPurchaseByIDClient(int.Parse(IDClient));


                    if (lvPurchaseShortList.Count() == 0)
                    {
                        response.IsValid = false;
                        response.Messages = new List<string>() { "INF0001" };

                    }
                }

                response.Parameters = ResponseObject.Serialize<List<Purchase>>(lvPurchaseShortList);
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
        /// <summary>
        /// Paged purchase history as JSON text. idClient, page and pageSize must each be integers,
        /// checked in that order (TOKEN0004, PROLIST0001, PROLIST0002) before the header and token
        /// checks. The JSON string from GetPurchaseByIDClientJSON goes into Parameters unchanged.
        /// Example: page 2 and pageSize 20 are passed as the integers 2 and 20.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetPurchaseByIDClientJSON(string idClient, string page, string pageSize)
        {

            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                string lvPurchaseShortList = "";
                var lvHeaders = WebOperationContext.Current.IncomingRequest.Headers;
                string lvToken = lvHeaders["usertoken"];
                string lvSource = lvHeaders["source"];
                int lvNumber;
                List<string> lvSourceList = Settings.SecurityTokenSource.Split(',').ToList();

                if (!int.TryParse(idClient, out lvNumber))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0004" };
                    return response;
                }

                // lvNumber serves only as the TryParse target; the values are parsed again where
                // they are used.
                if (!int.TryParse(page, out lvNumber))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "PROLIST0001" };
                    return response;
                }

                if (!int.TryParse(pageSize, out lvNumber))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "PROLIST0002" };
                    return response;
                }
                if ((Settings.UserSorceRequired) && (string.IsNullOrEmpty(lvSource)))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0002" };
                    return response;
                }
                if ((Settings.UserTokenRequired && string.IsNullOrEmpty(lvToken)) ||
                    (lvSourceList.Contains(lvSource) && string.IsNullOrEmpty(lvToken)))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0003" };
                    return response;
                }

                // Both branches return INF0001 early on null or empty text, so Parameters is only
                // set when text came back.
                if (Settings.UserTokenRequired || lvSourceList.Contains(lvSource))
                {
                    bool isExpired = false;
                    string tokenResponse = Encryption.DecryptToken(lvToken, out isExpired);

                    if (idClient == tokenResponse && isExpired == false)
                    {
                        lvPurchaseShortList = Purchase.GetPurchaseByIDClientJSON(int.Parse(idClient), int.Parse(page), int.Parse(pageSize));
                        if (lvPurchaseShortList == null || lvPurchaseShortList == "")
                        {
                            response.IsValid = false;
                            response.Messages = new List<string>() { "INF0001" };
                            return response;
                        }
                    }
                    else
                    {
                        response.Messages = new List<string>() { "TOKEN0001" }; //Wrong Token Message
                        response.IsValid = false;
                        return response;
                    }
                }
                else
                {
                    lvPurchaseShortList = Purchase.GetPurchaseByIDClientJSON(int.Parse(idClient), int.Parse(page), int.Parse(pageSize));


                    if (lvPurchaseShortList == null || lvPurchaseShortList == "")
                    {
                        response.IsValid = false;
                        response.Messages = new List<string>() { "INF0001" };
                        return response;

                    }
                }

                response.Parameters = lvPurchaseShortList;
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Copies a purchase into the client's cart. Parameters is true whenever CopyPurchaseToCart
        /// returns without throwing.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject CopyPurchaseToCart(string pIdPurchase, string pIdClient)
        {
            ResponseObject response = new ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                new Purchase().CopyPurchaseToCart(int.Parse(pIdPurchase), int.Parse(pIdClient));
                response.Parameters = true;
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }

        }

        /// <summary>
        /// Stores electronic invoice data on the cart. ValidateClientInfo runs before the cart is
        /// loaded, and any codes it returns end the call. Identification is always stored. The
        /// activity code and description are kept only when SendElectronicInvoice is true and are
        /// cleared to null otherwise. Exceptions are rethrown without logging.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject AddOrDeleteElectronicInvoiceInformation(ElectronicInvoiceRequest request)
        {
            ResponseObject response = new ResponseObject();

            try
            {
                var validationResult = Lanlanix.BLCart.Cart.Client.ClientInfo.ValidateClientInfo(
                    request.IdCart, request.Identification,
                    request.EconomicActivityCode, request.SendElectronicInvoice);

                if (validationResult.Count > 0)
                {
                    response.IsValid = false;
                    response.Messages = validationResult;
                    return response;
                }

                Lanlanix.BLCart.Cart.Cart cart = Lanlanix.BLCart.Cart.Cart.LoadCartById<Lanlanix.BLCart.Cart.Cart>(request.IdCart);
                response.IsValid = true;
                if (cart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }

                cart.Client.SendElectronicInvoice = request.SendElectronicInvoice;
                cart.Client.Identification = request.Identification;
                cart.Client.EconomicActivityCode = request.SendElectronicInvoice ? request.EconomicActivityCode : null;
                cart.Client.EconomicActivityDescription = request.SendElectronicInvoice ? request.EconomicActivityDescription : null;
                cart.UpdateCartToDB();

                response.Messages = new List<string>() { "OK0001" };

                return response;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Stores the senior discount request with the same GUID and boolean checks as the
        /// BombaCart version. Unlike that version, it does not clear any external discount response
        /// when the request is turned off. Exceptions are rethrown.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject SetSeniorDiscountRequest(string cartId, string isRequested)
        {
            ResponseObject response = new ResponseObject();

            try
            {
                Guid carid;
                if (!Guid.TryParse(cartId, out carid))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "PROLIST0003" };
                    return response;
                }
                bool isrequest;
                if (!Boolean.TryParse(isRequested, out isrequest))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "BOOLTYP0001" };
                    return response;
                }


                Lanlanix.BLCart.Cart.Cart cart = Lanlanix.BLCart.Cart.Cart.
                    LoadCartById<Lanlanix.BLCart.Cart.Cart>(Guid.Parse(cartId));
                response.IsValid = true;
                if (cart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                cart.PurchaseInfo.IsSeniorDiscountApplied = Boolean.Parse(isRequested);
                cart.UpdateCartToDB();

                response.Messages = new List<string>() { "OK0001" };
                return response;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Requests or removes external shipping for a cart. With a true flag, a request built from
        /// the cart is saved and posted to delivery_quotes, and the answer is saved too. A valid
        /// answer sets the shipping cost with tax. An invalid answer, or any exception, gives
        /// CARTDPUBE0001 with WithErrors true. A false flag sets both stored costs to 0 and saves
        /// without contacting the external service.
        /// </summary>
        public Lanlanix.Shared.Request.ResponseObject GetOrDeleteExternalShipping(string cartId, string isRequested)
        {
            ResponseObject response = new ResponseObject();
            string responseRequestID = "";
            try
            {
                Guid carid;
                if (!Guid.TryParse(cartId, out carid))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "PROLIST0003" };
                    return response;
                }
                bool isrequest;
                if (!Boolean.TryParse(isRequested, out isrequest))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "BOOLTYP0001" };
                    return response;
                }

                Lanlanix.BLCart.Cart.Cart cart = Lanlanix.BLCart.Cart.Cart.
                    LoadCartById<Lanlanix.BLCart.Cart.Cart>(Guid.Parse(cartId));
                response.IsValid = true;
                if (cart == null)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "CARVAL0001" };
                    return response;
                }
                if (Boolean.Parse(isRequested))
                {
                    string url = "delivery_quotes";
                    // The request body is built from the stored cart and saved with WEBEC stamps
                    // before it is posted, so it is kept even when the post fails.
                    string resultObject = UBERProvider.GetExternalShippingRequest(cartId);
                    UBERProvider.SaveRequest(resultObject, cartId, "WEBEC", "WEBEC");
                    string UberResponse = UBERProvider.POSTCalledUberServices(resultObject, url);
                    // The ReplaceERROR marker is stripped before parsing, and text that is not
                    // JSON is treated as no answer rather than an exception.
                    if (!String.IsNullOrEmpty(UberResponse) && UberResponse.Contains("ReplaceERROR"))
                    {
                        UberResponse = UberResponse.Replace("ReplaceERROR", "");
                    }


                    JObject resultUberResponse = null;
                    if (!String.IsNullOrEmpty(UberResponse))
                    {
                        try
                        {
                            resultUberResponse = JObject.Parse(UberResponse);
                        }
                        catch { resultUberResponse = null; }
                    }

                    // A usable answer needs an id, an integer fee and no code property. An answer
                    // that has code set is invalid even when it also carries a fee.
                    bool isAValidUberResponse = (resultUberResponse != null && resultUberResponse["id"] != null
                        && resultUberResponse["fee"] != null &&
                        resultUberResponse["fee"].Type == Newtonsoft.Json.Linq.JTokenType.Integer && resultUberResponse["code"] == null);

                    if (isAValidUberResponse)
                    {
                        responseRequestID = resultUberResponse["id"].ToString();
                    }
                    // The answer is saved whether it is valid or not, with its id only when valid
                    // and an empty id otherwise. A null answer is saved as an empty string.
                    UBERProvider.SaveResponse(UberResponse ?? "", cartId, responseRequestID, "WEBEC", "WEBEC");

                    if ( isAValidUberResponse)
                    {
                        decimal TAXERate = Settings.DefaultTaxPercent;

                        // fee is in cents: the pre-tax cost is fee/100, and the tax is that
                        // cost/100 times DefaultTaxPercent. Example: fee 1250 and a rate of 13
                        // give 12.50 without tax and 1.625 tax, so 14.125 is stored as
                        // ExternalShippingCost.
                        decimal costWithoutTax = resultUberResponse["fee"].Value<long>() / 100m;
                        decimal cost = costWithoutTax;
                        decimal MoneyTax = (cost / 100) * TAXERate;
                        cost = cost + MoneyTax;
                        cart.PurchaseInfo.ExternalShippingCost = cost;
                        cart.PurchaseInfo.ExternalShippingCostWithoutTaxes = costWithoutTax;
                        cart.UpdateCartToDB();
                        response.Messages = new List<string>() { "OK0001" };

                    }
                    else
                    {
                        response.WithErrors = true;
                        response.IsValid = false;
                        response.Messages = new List<string>() { "CARTDPUBE0001" };//Error no permitido por la compañia
                    }
                }
                else
                {
                    cart.PurchaseInfo.ExternalShippingCost = 0.00M;
                    cart.PurchaseInfo.ExternalShippingCostWithoutTaxes = 0.00M;
                    cart.UpdateCartToDB();
                    response.Messages = new List<string>() { "OK0001" };
                }

                return response;
            }
            catch (Exception ex)
            {
                Exception ex1 =
                new Exception("GetOrDeleteExternalShipping/" + cartId + "/" + isRequested);
                ErrorHandler instance2 = new ErrorHandler();
                instance2.ErrorLog(ex1, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));

                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response.WithErrors = true;
                response.IsValid = false;
                response.Messages = new List<string>() { "CARTDPUBE0001" };//Error no permitido por la compañia
                return response;
            }
        }

        /// <summary>
        /// Posts an empty XML body to the fixed Tokenize endpoint through
        /// XMLManagement.postXMLData. It returns the empty XmlizedString whatever the post returns.
        /// </summary>
        public string PPostXMLData()
        {
            //this method use a completelly different request from the rest of de solution, if needed refactor it should be done.
            string XmlizedString = "";
            string metodo = "https://ecm.firstatlanticcommerce.com/PGServiceXML/Tokenize";

            string xml = "";
            Lanlanix.BLCart.Setting.XMLManagement.postXMLData(metodo, xml);
            return XmlizedString;
        }

        /// <summary>
        /// Builds a CreditCard from fixed values and returns its Encript() output; nothing comes
        /// from the request or configuration.
        /// </summary>
        public string EncriptTest()
        {
            CreditCard lvCreditCard = new CreditCard();
            lvCreditCard.CardHolder = "AMEX";
            lvCreditCard.CVV = "123";
            lvCreditCard.CardNumber = "341111111111111";
            lvCreditCard.ExpirationDate = "0230";
            lvCreditCard.Key = "<ENCRYPTION_KEY>";
            lvCreditCard.CardName = "AMEX";
            return lvCreditCard.Encript();
        }

        #region MASTER ECOMMERCE

        /// <summary>
        /// Records a purchase made outside the cart, answering with an ExternalPurchaseResponse
        /// instead of a ResponseObject. ValidateData must return no message, or one of
        /// EXTERPURC0069, EXTERPURC0070 and EXTERPURC0071, which still count as acceptable. The
        /// purchase is saved with 7 as the second argument, followed by an approved payment record
        /// and the inventory details. If either of those two fails, the purchase is removed and
        /// ERROR002 is returned.
        /// </summary>
        public Lanlanix.BLCart.ExternalPurchase.ExternalPurchaseResponse SaveExternalPurchase(Lanlanix.BLCart.ExternalPurchase.ExternalPurchaseRequest request)
        {
            Lanlanix.BLCart.ExternalPurchase.ExternalPurchaseResponse response =
                new Lanlanix.BLCart.ExternalPurchase.ExternalPurchaseResponse();
            response.Success = true;
            try
            {
                Lanlanix.BLCart.ExternalPurchase.InternalResponse result =
                    Lanlanix.BLCart.ExternalPurchase.CartDTO.ValidateData(request);

                List<string> validCodes = new List<string> { "EXTERPURC0069", "EXTERPURC0070", "EXTERPURC0071" };
                if (result.Message == null || validCodes.Contains(result.Message.Code))
                {
                    long? IDPurchase = Lanlanix.BLCart.ExternalPurchase
                                        .CartDTO.SavePurchase(result.Cart, 7, request.UserID, request.ProgID);

                    if (IDPurchase != null && IDPurchase > 0)
                    {
                        // The payment record is fixed as approved: response 1, code 00 and an
                        // approval text. The authorization and reference come from the cart's
                        // payment method, with CHEKCOUT as the program.
                        bool postSaveCredomaticResponse
                        = PurchaseManager.saveCredomaticResponse(new Credomatic.CredomaticResponse
                        {
                            Avsresponse = null,
                            Authcode = result.Cart.PurchaseInfo.CartPaymentMethod.Authorization,
                            Cvvresponse = null,
                            Orderid = IDPurchase.ToString(),
                            Response = 1,
                            Responsetext = "Transaction is approved",
                            Response_code = "00",
                            Transactionid = result.Cart.PurchaseInfo.CartPaymentMethod.Reference

                        }, IDPurchase.Value, "CHEKCOUT",
                        result.Cart.Client.IdClient.ToString());

                        // The request's inventory details are saved against the new purchase id
                        // with the request's user and program ids.
                        bool postInsertInventoryInfo = Lanlanix.BLCart.ExternalPurchase.CartDTO.SaveInventoryInfo(request.ArrayOfInventoryDetail, request.UserID, request.ProgID, IDPurchase.Value);

                        if (!postSaveCredomaticResponse || !postInsertInventoryInfo)
                        {
                            Lanlanix.BLCart.ExternalPurchase.CartDTO.RemoveExternalPurchase(IDPurchase.Value);
                            response.Response = new Lanlanix.BLCart.ExternalPurchase.Message() { Code = "ERROR002", Description = "No se puedo guardar la compra" };
                            response.Success = false;
                            return response;
                        }
                        // Status and flags move in a fixed order: New, Stocked, Processed,
                        // AuthorizedPreorder, Authorized. An exception midway goes to the catch,
                        // which reports ERROR001 and does not remove the purchase.
                        new Lanlanix.BLCart.Cart.Cart().UpdatePurchaseStatus(IDPurchase.Value, Purchase.New);
                        PurchaseManager.UpdateFlags(PurchaseManager.PurchaseFlags.Stocked, IDPurchase.Value, true);
                        new Lanlanix.BLCart.Cart.Cart().UpdatePurchaseStatus(IDPurchase.Value, Purchase.Processed);
                        PurchaseManager.UpdateFlags(PurchaseManager.PurchaseFlags.AuthorizedPreorder, IDPurchase.Value, true);
                        PurchaseManager.UpdateFlags(PurchaseManager.PurchaseFlags.Authorized, IDPurchase.Value, true);

                    }
                    else
                    {
                        response.Response = new Lanlanix.BLCart.ExternalPurchase.Message() { Code = "ERROR002", Description = "No se puedo guardar la compra" };
                        response.Success = false;
                        return response;
                    }

                    // An accepted validation code is returned as the response message; with no
                    // code, the message is OK0001. ExternalID is the new purchase id as text.
                    if (result.Message != null)
                    {
                        response.Response = result.Message;
                    }
                    else
                    {
                        response.Response = new Lanlanix.BLCart.ExternalPurchase.Message { Code = "OK0001", Description = "Completado con éxito" };

                    }

                    response.ExternalID = IDPurchase.ToString();
                }
                else
                {
                    // Any other validation code refuses the purchase before anything is saved,
                    // returning that message with Success false.
                    response.Success = false;
                    response.Response = result.Message;
                }

                return response;
            }
            catch (Exception ex)
            {
                // Logs the exception and then a second entry with the serialized request, and
                // answers ERROR001 with Success false rather than throwing.
                ErrorHandler instance = new ErrorHandler();
                instance.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));

                Exception ex1 =
                    new Exception("Error al insertar orden externa:  " + ResponseObject.Serialize<Lanlanix.BLCart.ExternalPurchase.ExternalPurchaseRequest>(request));

                ErrorHandler instance2 = new ErrorHandler();
                instance2.ErrorLog(ex1, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));

                response.Success = false;
                response.Response = new Lanlanix.BLCart.ExternalPurchase.Message() { Code = "ERROR001", Description = "Error interno del proceso" };
                return response;
            }
        }
        #endregion MASTER ECOMMERCE
        #endregion APP



    }
}
