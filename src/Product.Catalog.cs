/*
 * Exposes catalogue lookups (products, product sets, images, attributes, colors, brands and
 * product types) as service methods that wrap business-layer calls in a ResponseObject. Each
 * method starts from a success response (IsValid true, WithErrors false, message "OK0001"), calls
 * one business-layer query, downgrades the response to IsValid false with a not-found code when
 * the query comes back empty or null, and otherwise puts the serialized result in Parameters.
 * Identifiers arrive as strings and are parsed with Parse, so bad text throws into the catch
 * block, except where TryParse is used up front. Most catch blocks log through ErrorHandler before
 * swapping in ErrorResponseResult, while GetAttributesByIDProduct and getLocalProduct skip
 * logging. GetProductSetProductsLocal and getLocalProduct are shared helpers that the public set
 * and single-product endpoints delegate to.
 */
namespace WcfLanlanixCart
{
    using BLEcommerce.Config;
    using BLEcommerce.Config.Error;
    using Lanlanix.BLCart.Image;
    using Lanlanix.BLCart.Product;
    using Lanlanix.Shared.Request;
    using System;
    using System.Configuration;
    using System.Linq;
    using System.ServiceModel.Web;

    public partial class Product : IProduct
    {
        /// <summary>
        /// Lists the active products of one category in one shop; both ids come in as text and are
        /// parsed inside the try, so any parse failure ends in the logged error response.
        /// </summary>
        public ResponseObject GetAllActiveProductByCategoryShop(string IDProductCategory, string IdShop)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                // The success state is set before the query so the later branches only ever need
                // to downgrade it.
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // The four filter arguments follow the same positional order as the other
                // GetAllProductsByFilter calls in this class (category, shop, delivery method,
                // product), with zero in the two positions this method does not use. short.Parse
                // bounds the category to -32768..32767, so "40000" throws OverflowException and
                // goes to the catch.
                var lvProductObjectList = new Lanlanix.BLCart.Product.Product().GetAllProductsByFilter(short.Parse(IDProductCategory), Int32.Parse(IdShop), 0, 0);

                // An empty result becomes "INF0001" with IsValid false, but execution carries on
                // and the empty list is still serialized into Parameters. A null list makes
                // Enumerable.Count throw ArgumentNullException, which also lands in the catch.
                if (lvProductObjectList.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.Product>>(lvProductObjectList);
            }
            catch (Exception ex)
            {
                // Logging needs the IDSourceApp app setting to parse as a short; if it does not,
                // the exception from that parse leaves the method instead of producing an error
                // response.
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                // The object returned by ErrorResponseResult replaces the response built so far,
                // so the caller sees only what that method sets.
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Returns one page of a category's products as text already produced by the business
        /// layer, so this method does no serialization of its own.
        /// </summary>
        public ResponseObject GetProductsByCategory(string IDProductCategory, string Page, string PageSize)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                short parse;
                // All three checks write into the same discarded variable, and only the three
                // success flags are used; the real values are parsed again further down.
                bool canP = short.TryParse(IDProductCategory, out parse);
                bool canP2 = short.TryParse(Page, out parse);
                bool canP3 = short.TryParse(PageSize, out parse);
                // For example, Page "abc" or PageSize "70000" (above the short range) makes a flag
                // false, so the method returns "INF0001" without calling the business layer or
                // logging anything.
                if(!canP || !canP2 || !canP3)
                {
                    lvResult.IsValid = false;                    
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    return lvResult;
                }

                // These short.Parse calls cannot fail here, because the same strings already
                // passed short.TryParse above.
                string cMessage = new Lanlanix.BLCart.Product.Product().GetProductsByCategory(short.Parse(IDProductCategory), short.Parse(Page), short.Parse(PageSize));
                
                // Parameters is assigned before the emptiness check, so a null or empty string
                // from the business layer is passed through alongside the "INF0001" downgrade.
                lvResult.Parameters = cMessage;

                if (cMessage == null || cMessage == "")
                {
                    lvResult.IsValid = false;
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                }
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Looks up one active product by id alone; category, shop and delivery method are passed
        /// as zero.
        /// </summary>
        public ResponseObject GetActiveProductInfo(string IdProduct)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // Int32.Parse accepts the full int range here, unlike the short category parse
                // used by the category endpoints.
                var lvProductObjectList = new Lanlanix.BLCart.Product.Product().GetAllProductsByFilter(0, 0, 0, Int32.Parse(IdProduct));

                if (lvProductObjectList.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.Product>>(lvProductObjectList);
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Resolves a list of SKUs to short product records, which are serialized as
        /// ProductShortResponse rather than full Product objects.
        /// </summary>
        public ResponseObject GetProductsNameBySKU(System.Collections.Generic.List<string> SKUList)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // The SKU list is handed through unchanged; this method adds no checks on null or
                // duplicate entries.
                var lvProductObjectList = new Lanlanix.BLCart.Product.Product().GetProductsNameBySKU(SKUList);

                if (lvProductObjectList.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.ProductShortResponse>>(lvProductObjectList);
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
            
        }

        /// <summary>
        /// Same lookup as GetActiveProductInfo with the shop filter filled in; a product that
        /// exists but is not returned for that shop gives "INF0001".
        /// </summary>
        public ResponseObject GetActiveProductInfoShop(string IdProduct, string IdShop)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // The shop id goes in the second position and the product id in the fourth;
                // swapping them would silently query different filters rather than fail.
                var lvProductObjectList = new Lanlanix.BLCart.Product.Product().GetAllProductsByFilter(0, Int32.Parse(IdShop), 0, Int32.Parse(IdProduct));

                if (lvProductObjectList.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.Product>>(lvProductObjectList);
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Adds a delivery-method filter on top of the product-and-shop lookup; all three ids must
        /// parse as Int32 or the call ends in the logged error response.
        /// </summary>
        public ResponseObject GetActiveProductInfoShopAndDelivery(string IdProduct, string IdShop, string IdDeliveryMethod)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // This is the only GetAllProductsByFilter call in the class that fills the third
                // (delivery method) position.
                var lvProductObjectList = new Lanlanix.BLCart.Product.Product().GetAllProductsByFilter(0, Int32.Parse(IdShop), Int32.Parse(IdDeliveryMethod), Int32.Parse(IdProduct));

                if (lvProductObjectList.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.Product>>(lvProductObjectList);
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Takes no input and returns every active product with its attributes, with no filter,
        /// paging or parsing step.
        /// </summary>
        public ResponseObject GetAllActiveProductsAndAttributes()
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // An empty catalogue is reported as "INF0001", not as an error, and Parameters
                // still holds the serialized empty list.
                var lvProductObjectList = new Lanlanix.BLCart.Product.Product().GetAllActiveProductsAndAttributes();

                if (lvProductObjectList.Count() == 0)
                {
                    lvResult.IsValid = false;
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.Product>>(lvProductObjectList);
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Filters a category's products by a configured attribute id, with no shop or product
        /// restriction.
        /// </summary>
        public ResponseObject GetAllProductCatAttributeFiltered(string IDProductCategory)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // The attribute id comes from the c_SizeAttrId setting read through
                // Settings.getConfigValue; a missing or non-numeric value makes Int32.Parse throw,
                // so every call then returns the logged error response whatever the category.
                var lvProductObjectList = Lanlanix.BLCart.Product.Product.GetProductsFilteredCategoryAttributes(Int32.Parse(IDProductCategory),Int32.Parse(BLEcommerce.Config.Settings.getConfigValue("c_SizeAttrId")),0,0);

                if (lvProductObjectList.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.Product>>(lvProductObjectList);
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Same as GetAllProductCatAttributeFiltered but with the shop id filled into the third
        /// argument.
        /// </summary>
        public ResponseObject GetAllProductCatAttributeFilteredShop(string IDProductCategory, string IDShop)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // Argument order is category, configured attribute id, shop, product;
                // getLocalProduct uses the same static method with only shop and product set.
                var lvProductObjectList = Lanlanix.BLCart.Product.Product.GetProductsFilteredCategoryAttributes(Int32.Parse(IDProductCategory), Int32.Parse(BLEcommerce.Config.Settings.getConfigValue("c_SizeAttrId")), Int32.Parse(IDShop), 0);

                if (lvProductObjectList.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.Product>>(lvProductObjectList);
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Returns the image records of one product.
        /// </summary>
        public ResponseObject GetImagesByProduct(string IDProduct)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.WithErrors = false;
                lvResult.IsValid = true;

                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // The result is typed as List, so the check below uses the Count property; a null
                // list would raise NullReferenceException, which the catch turns into the error
                // response.
                System.Collections.Generic.List<ImageFile> imagens = Lanlanix.BLCart.Product.Product.GetImagesByProduct(Int32.Parse(IDProduct));

                if (imagens.Count == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                // An empty image list is still serialized, so callers get both "INF0001" and an
                // empty list in Parameters.
                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<ImageFile>>(imagens);
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Returns the attribute steps configured for one product as serialized ProductStep
        /// records.
        /// </summary>
        public ResponseObject GetProductAttributesSteps(string IdProduct)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.WithErrors = false;
                lvResult.IsValid = true;

                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // A product with no steps is reported as "INF0001", the same code used for an
                // unknown product id, so callers cannot tell the two cases apart here.
                System.Collections.Generic.List<ProductStep> productSteps = Lanlanix.BLCart.Product.Product.GetProductSteps(System.Int32.Parse(IdProduct));

                if (productSteps.Count == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<ProductStep>>(productSteps);               
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Searches products by free-text argument; the business layer returns text that is passed
        /// straight into Parameters.
        /// </summary>
        public ResponseObject GetProductsByArgument(string pArgument)
        {
            ResponseObject lvResult = new ResponseObject();
            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // The argument is passed through as given; no trimming or empty check happens
                // before the query.
                string cMessage = new Lanlanix.BLCart.Product.Product().GetProductsByArgument(pArgument);
                // A null or empty result returns early with "PRODNOTFOUND0001", not the "INF0001"
                // used by most other methods, and Parameters is left unset.
                if (cMessage == null || cMessage == "")
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "PRODNOTFOUND0001" };
                    lvResult.IsValid = false;
                    return lvResult;
                }
                lvResult.Parameters = cMessage;
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Looks up product attributes by SKU through a static business-layer call that returns
        /// preformatted text.
        /// </summary>
        public ResponseObject GetProductAttributesSku(string sku)
        {
            ResponseObject lvResult = new ResponseObject();
            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                string cMessage = Lanlanix.BLCart.Product.Product.GetProductAttributesSku(sku);
                // Same not-found handling as GetProductsByArgument: "PRODNOTFOUND0001", early
                // return and no Parameters.
                if (cMessage == null || cMessage == "")
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "PRODNOTFOUND0001" };
                    lvResult.IsValid = false;
                    return lvResult;
                }
                lvResult.Parameters = cMessage;
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Lists all active product sets as serialized ProductSet objects.
        /// </summary>
        public ResponseObject GetAllActiveProductSet()
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };
                // An instance is created only to call the query; no state on it is used
                // afterwards.
                var lvReturn = new Lanlanix.BLCart.Product.ProductSet().GetAllActiveProductSet();

                if (lvReturn.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.ProductSet>>(lvReturn);
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Returns the products of the given product set.
        /// </summary>
        public ResponseObject GetProductFromProductSet(int idProductSet)
        {
            // The id is already an int here, so unlike the string-based set endpoints there is no
            // parse step that can fail.
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };
                // The second argument is the shop id; zero is passed, which matches the default
                // that GetProductSetProductsLocal uses when no shop is given.
                var lvReturn = Lanlanix.BLCart.Product.ProductSet.GetProductSetProducts(idProductSet, 0);

                // Null and empty are folded into one "INF0001" case here, whereas
                // GetProductSetProductsLocal reports null with its own code.
                if (lvReturn == null || lvReturn.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                // This runs even when the result was null or empty, so Parameters holds whatever
                // Serialize makes of that value.
                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.Product>>(lvReturn);

            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Validates the set id with TryParse before any query, so unparsable text never reaches
        /// the business layer or the error log.
        /// </summary>
        public ResponseObject GetProductSetProducts(string IdProductSet)
        {
            // A non-numeric or out-of-range id gives the error response.
            int lvIdProductSet;
            if (!Int32.TryParse(IdProductSet, out lvIdProductSet))
            {
                ResponseObject lvResult = new ResponseObject();
                return lvResult.ErrorResponseResult(lvResult);
            }
            // Calls the shared helper with its default shop id of zero.
            return GetProductSetProductsLocal(lvIdProductSet);
        }
         
        /// <summary>
        /// Shop-aware variant of GetProductSetProducts that shares the same helper.
        /// </summary>
        public ResponseObject GetProductSetProductsWithShop(string IdProductSet, string IdShop)
        {
            // Invalid text for either id gives the error response.
            int lvIdProductSet, lvIdShop;
            // The || short-circuits, so when the set id fails to parse the shop id is never
            // parsed.
            if (!Int32.TryParse(IdProductSet, out lvIdProductSet) || !Int32.TryParse(IdShop, out lvIdShop))
            {
                ResponseObject lvResult = new ResponseObject();
                return lvResult.ErrorResponseResult(lvResult);
            }
            return GetProductSetProductsLocal(lvIdProductSet, lvIdShop);
        }

        /// <summary>
        /// Shared body for both string-based set endpoints, taking already-parsed ids; IdShop
        /// defaults to zero when the caller omits it.
        /// </summary>
        private static ResponseObject GetProductSetProductsLocal(int IdProductSet, int IdShop = 0)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };
                var lvReturn = Lanlanix.BLCart.Product.ProductSet.GetProductSetProducts(IdProductSet, IdShop);

                // Three outcomes are kept apart: null gives "PRSVAL0001", an empty list gives
                // "INF0001", and only a non-empty list is serialized.
                if (lvReturn == null)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "PRSVAL0001" };
                    lvResult.IsValid = false;
                }
                else if (lvReturn.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }
                else
                {
                    // Parameters is filled only in this branch, so both failure codes come back
                    // with Parameters unset.
                    lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.Product>>(lvReturn);
                }
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Returns the attributes of one product for a given shop and delivery method.
        /// </summary>
        public ResponseObject GetAttributesByIDProduct(string IDProduct, string IDShop, string IdDeliveryMethod)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // All three ids are parsed inline; text that fails any parse goes to the catch
                // below.
                var lvAttributes = new Lanlanix.BLCart.Product.Product().GetAttributesByIDProductAndIDShop(Int32.Parse(IDProduct), Int32.Parse(IDShop), Int32.Parse(IdDeliveryMethod));

                if (lvAttributes.Count() == 0)
                {
                    lvResult.IsValid = false;
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.ProductAttribute>>(lvAttributes);
            }
            catch (Exception)
            {
                // This catch does not log the exception; it only swaps in the error response.
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Single-product lookup without a shop; the fresh ResponseObject is filled in by
        /// getLocalProduct.
        /// </summary>
        public ResponseObject GetProduct(string IdProduct)
        {
            // IdShop is omitted, so getLocalProduct uses its default of "0".
            return getLocalProduct(new ResponseObject(), IdProduct);
        }

        /// <summary>
        /// Same as GetProduct with the shop id passed on as given.
        /// </summary>
        public ResponseObject GetProductWithShop(string IdProduct, string IdShop)
        {
            return getLocalProduct(new ResponseObject(), IdProduct, IdShop);
        }

        /// <summary>
        /// Builds a single-product response: it loads the product through the category/attribute
        /// filter, attaches its attributes, and serializes one Product rather than a list. The
        /// caller supplies the response object, which is modified and returned.
        /// </summary>
        private static ResponseObject getLocalProduct(ResponseObject lvResult, string IdProduct, string IdShop = "0")
        {
            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                // Category and attribute filters are zero and only shop and product are set. With
                // the default IdShop "0", Int32.Parse gives 0 for the shop.
                var lvProducts = Lanlanix.BLCart.Product.Product.GetProductsFilteredCategoryAttributes(0, 0, Int32.Parse(IdShop), Int32.Parse(IdProduct));

                if (lvProducts.Count() == 0)
                {
                    lvResult.IsValid = false;
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                }
                else
                {
                    // Only the first match is returned; any further rows for the same product id
                    // are dropped.
                    var lvProductToBeReturned = lvProducts[0];
                    // The attributes are loaded with delivery method zero and stored on
                    // TempAttributes before serialization so they go out with the product.
                    // IdProduct and IdShop are parsed a second time here.
                    lvProductToBeReturned.TempAttributes = new Lanlanix.BLCart.Product.Product().GetAttributesByIDProductAndIDShop(Int32.Parse(IdProduct), Int32.Parse(IdShop), 0);

                    // Serializes a single Product, unlike the list responses elsewhere in this
                    // class.
                    lvResult.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Product.Product>(lvProductToBeReturned);
                }
            }
            catch (Exception)
            {
                // No logging happens here; parse failures and query errors all give the plain
                // error response.
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Returns the products linked to one product as serialized LinkedProduct records.
        /// </summary>
        public ResponseObject GetLinkedProducts(string pIDProduct)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };
                // A non-numeric id makes Int32.Parse throw before the query runs, giving the
                // logged error response.
                var lvReturn = new Lanlanix.BLCart.Product.Product().GetLinkedProducts(Int32.Parse(pIDProduct));

                if (lvReturn.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }
                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.LinkedProduct>>(lvReturn);

            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        #region COLOR

        /// <summary>
        /// Lists all active colors; an empty list is reported as "INF0001" and still serialized.
        /// </summary>
        public ResponseObject GetAllActiveColors()
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };
                var lvReturn = new Lanlanix.BLCart.Product.Color().GetAllActiveColors();

                if (lvReturn.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.Color>>(lvReturn);

            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Looks up one color by id; a missing color is detected by a null result, not by an empty
        /// list.
        /// </summary>
        public ResponseObject GetColorByID(string IDColor)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.WithErrors = false;
                lvResult.IsValid = true;

                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                Lanlanix.BLCart.Product.Color Color = Lanlanix.BLCart.Product.Color.GetColorByID(Int32.Parse(IDColor));

                // A null color downgrades to "INF0001", but execution continues to the serialize
                // step.
                if (Color == null)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                // Runs for both a found and a missing color, so on "INF0001" Parameters holds
                // whatever Serialize produces for null.
                lvResult.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Product.Color>(Color);
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        #endregion COLOR

        #region PRODUCT BRAND

        /// <summary>
        /// Lists all product brands through a static query; no active filter is applied in this
        /// method.
        /// </summary>
        public ResponseObject GetAllProductBrands()
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                var lvProductBrands = Lanlanix.BLCart.Product.ProductBrand.GetAllProductBrands();

                if (lvProductBrands.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.ProductBrand>>(lvProductBrands);
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        /// <summary>
        /// Looks up one brand by primary key parsed as Int32.
        /// </summary>
        public ResponseObject GetProductBrandByID(string pPrimaryKey)
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                var lvProductBrand = Lanlanix.BLCart.Product.ProductBrand.GetProductBrandByID(Int32.Parse(pPrimaryKey));

                // As with GetColorByID, a missing brand is detected by null, and the serialize
                // step below still runs.
                if (lvProductBrand == null)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                lvResult.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Product.ProductBrand>(lvProductBrand);
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        #endregion PRODUCT BRAND

        #region PRODUCT TYPE

        /// <summary>
        /// Lists all product types through a static query and serializes them as a list.
        /// </summary>
        public ResponseObject GetAllProductTypes()
        {
            ResponseObject lvResult = new ResponseObject();

            try
            {
                lvResult.IsValid = true;
                lvResult.WithErrors = false;
                lvResult.Messages = new System.Collections.Generic.List<string>() { "OK0001" };

                var allProductTypes = Lanlanix.BLCart.Product.ProductType.GetAllProductTypes();

                // No product types gives "INF0001" with IsValid false and an empty serialized
                // list.
                if (allProductTypes.Count() == 0)
                {
                    lvResult.Messages = new System.Collections.Generic.List<string>() { "INF0001" };
                    lvResult.IsValid = false;
                }

                lvResult.Parameters = ResponseObject.Serialize<System.Collections.Generic.List<Lanlanix.BLCart.Product.ProductType>>(allProductTypes);
            }
            catch (Exception ex)
            {
                var lvErrorHandler = new ErrorHandler();
                lvErrorHandler.ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                lvResult = lvResult.ErrorResponseResult(lvResult);
            }

            return lvResult;
        }

        #endregion PRODUCT TYPE
    }
}
