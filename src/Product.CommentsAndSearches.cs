/*
 * Exposes the cart service's product, comment, recent-search, SKU and flash-sale operations. Each
 * one wraps a call into a Lanlanix.BLCart business object in a Shared.Request.ResponseObject
 * envelope. Most methods first mark the envelope valid with OK0001, parse their string arguments
 * into numbers, and call one business method. They then clear IsValid and set a code such as
 * INF0001, NOTS0001 or TOKEN0001 when the result is empty, false or unauthorised. Results go back
 * as serialized text in Parameters, except where the business layer already returns a JSON string,
 * which is passed through as is. Exceptions thrown in a try block are logged through ErrorHandler
 * and replaced by ErrorResponseResult, so they reach the caller as an envelope and not as a
 * service fault.
 */
namespace WcfLanlanixCart
{
    using BLEcommerce.Config.Error;
    using Lanlanix.BLCart.Product;
    using Lanlanix.BLCart.Setting;
    using Lanlanix.Shared.Request;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Net;
    using Shared = Lanlanix.Shared;

    public partial class Product : IProduct
    {
        /// <summary>
        /// Returns the landing categories under a parent category, each filled with its active
        /// landing products. The parent id is parsed with Int16.Parse, so "12" becomes 12, while
        /// "40000" or "abc" throws and ends in the catch.
        /// </summary>
        public Shared.Request.ResponseObject GetCategoriesLandingByIDProductCategoryParent(string IDProductCategoryParent)
        {
            var response = new Shared.Request.ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                List<ProductCategory> thisResult = new ProductCategory().GetCategoriesLandingByIDProductCategoryParent(Int16.Parse(IDProductCategoryParent));

                // An empty list skips the product lookup. It is still serialized as an empty list
                // in Parameters, with IsValid false and INF0001.
                if (thisResult.Count() == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "INF0001" };
                }
                else
                {
                    // The second call receives the category list, and its return value replaces
                    // thisResult. What is serialized below is therefore the enriched list, not the
                    // first query result.
                    thisResult = new ProductCategory().GetAllActiveProductLandingByCategory(thisResult);
                }

                response.Parameters = Shared.Request.ResponseObject.Serialize(thisResult);

                return response;
            }
            catch (Exception ex)
            {
                // This is the shared error path used by every method. The exception is logged with
                // the source-application id read from the IDSourceApp app setting.
                // ErrorResponseResult then receives the current envelope, including any flags set
                // before the failure, and its result becomes the reply.
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Looks up landing products for a list of SKUs in one business call. An empty match still
        /// returns the empty serialized list, marked invalid with INF0001.
        /// </summary>
        public Shared.Request.ResponseObject GetAllActiveProductsAndAttributesbyListSku(List<string> SKUList)
        {
            var response = new Shared.Request.ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                var result = new Lanlanix.BLCart.Product.Product().GetProductsLandingBySKU(SKUList);

                if (result.Count() == 0)
                {
                    response.Messages = new List<string>() { "INF0001" };
                    response.IsValid = false;
                }

                response.Parameters = Shared.Request.ResponseObject.Serialize(result);
                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Passes the caller's sync items to SyncProduct.SynchronizeProducts, and no message is set
        /// up front. A non-empty result gives OK0001 with the serialized results, while an empty
        /// one gives NOTS0001 and leaves Parameters unset.
        /// </summary>
        public Shared.Request.ResponseObject SynchronizeProducts(List<Lanlanix.BLCart.Product.Sync.SyncProduct> request)
        {
            var response = new Shared.Request.ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;

                var results = Lanlanix.BLCart.Product.Sync.SyncProduct.SynchronizeProducts(request);

                if (results.Count() > 0)
                {
                    response.Messages = new List<string>() { "OK0001" };
                    response.IsValid = true;
                    response.Parameters = Shared.Request.ResponseObject.Serialize(results);
                }
                else
                {
                    response.Messages = new List<string>() { "NOTS0001" };
                    response.IsValid = false;
                }

                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Builds a sync request from the database instead of from the caller, then runs the same
        /// synchronization and result handling as SynchronizeProducts.
        /// </summary>
        public Shared.Request.ResponseObject SynchronizeProductsTest()
        {
            var response = new Shared.Request.ResponseObject();
            var request = new List<Lanlanix.BLCart.Product.Sync.SyncProduct>();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;

                // The context stays open until synchronization finishes, because the query below
                // only executes when the foreach enumerates it.
                using (var ctx = new Lanlanix.DALCart.Product.LanlanixBaseCartEntitiesProduct())
                {
                    // Takes up to 500 rows with Status "AC". There is no OrderBy, so which rows
                    // are picked is left to the database.
                    var test = ctx.Products.Where(s => s.Status == "AC").Take(500);
                    foreach (var item in test)
                    {
                        // BasePrice and Taxes are nullable here. Calling .Value on a null throws
                        // InvalidOperationException, which the catch turns into an error envelope.
                        request.Add(new Lanlanix.BLCart.Product.Sync.SyncProduct
                        {
                            BasePrice = item.BasePrice.Value,
                            SKU = item.SKU,
                            Status = item.Status,
                            Taxes = item.Taxes.Value
                        });
                    }
                    var results = Lanlanix.BLCart.Product.Sync.SyncProduct.SynchronizeProducts(request);

                    if (results.Count() > 0)
                    {
                        response.Messages = new List<string>() { "OK0001" };
                        response.IsValid = true;
                        response.Parameters = Shared.Request.ResponseObject.Serialize(results);
                    }
                    else
                    {
                        response.Messages = new List<string>() { "NOTS0001" };
                        response.IsValid = false;
                    }
                }
                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

    #region COMMENT BY PRODUCT

        /// <summary>
        /// Saves a product comment sent as serialized text in request.Parameters. IsValid starts
        /// false and turns true only after validation passes and the save returns.
        /// </summary>
        public Shared.Request.ResponseObject SaveCommentByProduct(Shared.Request.ResponseObject request)
        {
            var response = new Shared.Request.ResponseObject();
            try
            {
                // A null Parameters makes ToString throw, which ends in the catch.
                CommentByProduct newComment = ResponseObject.Deserialize<CommentByProduct>(request.Parameters.ToString());
                // errors is a mutable list of validation messages and becomes the reply's
                // Messages. When it is empty, the same list receives OK0001, so the caller sees
                // either the validation messages or the single success code.
                var errors = Lanlanix.BLCart.Product.CommentByProduct.validateEntityData(newComment);

                response.IsValid = false;
                response.WithErrors = false;

                if (errors.Count() == 0)
                {
                    errors.Add("OK0001");
                    // The save uses the caller's ProgId and UserId. The comment is serialized only
                    // afterwards, so the reply carries the object state after saving.
                    newComment.SaveCommentByProduct(request.ProgId, request.UserId);
                    response.Parameters = Shared.Request.ResponseObject.Serialize(newComment);
                    response.IsValid = true;
                }

                response.Messages = errors;
                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Returns one page of comments for a product. All three arguments go through Int32.Parse,
        /// so any non-numeric value ends in the catch.
        /// </summary>
        public Shared.Request.ResponseObject SearchCommentByProduct(string pIDProduct, string pPage, string pPageSize)
        {
            var response = new Shared.Request.ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                List<Lanlanix.BLCart.Product.CommentByProduct> CommentList = new CommentByProduct().SearchCommentByProduct(Int32.Parse(pIDProduct), Int32.Parse(pPage), Int32.Parse(pPageSize));

                // Parameters is filled before the emptiness check, so an empty page still returns
                // an empty serialized list alongside INF0001.
                response.Parameters = Shared.Request.ResponseObject.Serialize(CommentList);

                if (CommentList.Count == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "INF0001" };
                }

                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Returns the punctuation values for a product, with the same empty-list handling as
        /// SearchCommentByProduct: the list is serialized first, then an empty one gets INF0001.
        /// </summary>
        public Shared.Request.ResponseObject GetPunctuationValues(string pIDProduct)
        {
            var response = new Shared.Request.ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                List<Lanlanix.BLCart.Product.PunctuationValueResult> PunctuationList = new CommentByProduct().GetPunctuationValues(Int32.Parse(pIDProduct));
                
                response.Parameters = Shared.Request.ResponseObject.Serialize(PunctuationList);

                if (PunctuationList.Count == 0)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "INF0001" };
                }

                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Asks CommentByProduct whether the client may rate the product and serializes the boolean
        /// into Parameters. A false result clears IsValid but keeps the OK0001 message.
        /// </summary>
        public Shared.Request.ResponseObject validateAccessibilityToRate(string pIDProduct, string pIDClient)
        {
            var response = new Shared.Request.ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                bool result = CommentByProduct.validateAccessibilityToRate(Int32.Parse(pIDProduct), Int32.Parse(pIDClient));

                response.Parameters = Shared.Request.ResponseObject.Serialize(result);

                if(!result)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "OK0001" };
                }

                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

    #endregion

    #region RECENT SEARCH

        /// <summary>
        /// Stores one recent-search entry. Before serializing, null ids become 0 and a null
        /// Argument becomes an empty string, so the business layer receives explicit values. For
        /// example, an entry with only IDClient 7 and Argument "shoes" goes out with IDProduct 0
        /// and IDProductCtegory 0.
        /// </summary>
        public Shared.Request.ResponseObject SaveRecentSearch(RecentSearchRequest pRequest)
        {
            var response = new Shared.Request.ResponseObject();
            try
            {
                response.WithErrors = false;
                response.IsValid = true;
                response.Messages = new List<string>() { "OK0001" };

                pRequest.IDClient = ((pRequest.IDClient.HasValue) ? pRequest.IDClient : 0);
                pRequest.IDProduct = ((pRequest.IDProduct.HasValue) ? pRequest.IDProduct : 0);
                pRequest.IDProductCtegory = ((pRequest.IDProductCtegory.HasValue) ? pRequest.IDProductCtegory : 0);
                pRequest.Argument = ((pRequest.Argument != null) ? pRequest.Argument : "");

                bool? SaveRecentSearchResult = Lanlanix.BLCart.Product.RecentSearch.SaveRecentSearch(Shared.Request.ResponseObject.Serialize(pRequest));

                // A false result gives INF0001. A null result makes .Value throw
                // InvalidOperationException, which ends in the catch. The nullable result itself
                // is what gets serialized into Parameters.
                if(!SaveRecentSearchResult.Value)
                {
                    response.Messages = new List<string>() { "INF0001" };
                    response.IsValid = false;
                }

                response.Parameters = Shared.Request.ResponseObject.Serialize(SaveRecentSearchResult);
                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Returns the client's recent search arguments as a serialized list. IDClient and pTop go
        /// through Int32.Parse, and the trailing null, 1 and 10000 are passed as fixed values.
        /// </summary>
        public Shared.Request.ResponseObject GetClientRecentSearchArguments(string IDClient, string pTop)
        {
            var response = new Shared.Request.ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                List<Lanlanix.BLCart.Product.RecentSearch> RecentSearchList = Lanlanix.BLCart.Product.RecentSearch.GetClientRecentSearchArguments(Int32.Parse(IDClient), Int32.Parse(pTop), null, 1, 10000);

                if (RecentSearchList.Count() == 0)
                {
                    response.Messages = new List<string>() { "INF0001" };
                    response.IsValid = false;
                }

                response.Parameters = Shared.Request.ResponseObject.Serialize(RecentSearchList);
                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Returns a client's recent searches only when the request's UserToken decrypts to the
        /// same client id and has not expired.
        /// </summary>
        public Shared.Request.ResponseObject GetClientRecentSearch(Lanlanix.BLCart.Setting.ClientRecentSearchRequest request)
        {
            var response = new Shared.Request.ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;

                bool expired;
                var tokenValue = Encryption.DecryptToken(request.UserToken, out expired);

                // The comparison is textual, so IdClient 42 matches a token value "42" but not
                // "042". A mismatch or an expired token yields TOKEN0001 with no data.
                if (request.IdClient.ToString() == tokenValue && !expired)
                {
                    response.Messages = new List<string>() { "OK0001" };
                    var RecentSearchList = Lanlanix.BLCart.Product.RecentSearch.GetClientRecentSearchJSON(request.IdClient, request.Top, null, 1, 10000);

                    // The business call already returns JSON text, so it goes into Parameters
                    // unchanged. Null or empty text returns early with INF0001.
                    if (RecentSearchList == null || RecentSearchList == "")
                    {
                        response.Messages = new List<string>() { "INF0001" };
                        response.IsValid = false;
                        return response;
                    }
                    
                    response.Parameters = RecentSearchList;
                }
                else
                {
                    response.Messages = new List<string>() { "TOKEN0001" };
                    response.IsValid = false;
                }

                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Inactivates all recent searches of a client, guarded by the UserToken and Source headers
        /// of the current web request. The checks run in a fixed order and each returns early:
        /// non-numeric id (TOKEN0004), missing Source when Settings.UserSorceRequired is on
        /// (TOKEN0002), missing token when one is required (TOKEN0003), then token validation
        /// (TOKEN0001).
        /// </summary>
        public Shared.Request.ResponseObject InactivateAllClientRecentSearches(string IDClient)
        {
            var response = new Shared.Request.ResponseObject();
            try
            {
                // WebOperationContext.Current is only set inside a WCF web operation. Outside one,
                // this line throws and the catch answers.
                WebHeaderCollection myWebHeaderCollection = System.ServiceModel.Web.WebOperationContext.Current.IncomingRequest.Headers;
                var UserToken = myWebHeaderCollection["UserToken"];
                var Source = myWebHeaderCollection["Source"];
                // SecurityTokenSource is a comma-separated list of Source values that need a token
                // even when UserTokenRequired is off. With "app,web", a request whose Source is
                // "web" must carry a token. Entries are compared exactly, so a space after a comma
                // becomes part of the next entry.
                var SourceListByTokenRequired = Settings.SecurityTokenSource.Split(',').ToList();

                if (!int.TryParse(IDClient, out int idClient))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0004" };
                    return response;
                }

                if (Settings.UserSorceRequired && string.IsNullOrEmpty(Source))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0002" };
                    return response;
                }

                // A token is required when the global flag is on or when the Source header is in
                // the list. In either case an empty token stops the request here.
                if ((Settings.UserTokenRequired && string.IsNullOrEmpty(UserToken)) || (SourceListByTokenRequired.Contains(Source) && string.IsNullOrEmpty(UserToken)))
                {
                    response.IsValid = false;
                    response.WithErrors = true;
                    response.Messages = new List<string>() { "TOKEN0003" };
                    return response;
                }

                if (Settings.UserTokenRequired || SourceListByTokenRequired.Contains(Source))
                {
                    var expired = false;
                    var tokenValue = Encryption.DecryptToken(UserToken, out expired);

                    // The decrypted token must equal the IDClient string exactly and must not be
                    // expired. On success IsValid takes the business result, so a false from the
                    // inactivation shows as invalid while still carrying OK0001.
                    if (IDClient == tokenValue && !expired)
                    {
                        var InactivateAllClientRecentSearchesResult = Lanlanix.BLCart.Product.RecentSearch.InactivateAllClientRecentSearches(Int32.Parse(IDClient));
                        response.IsValid = InactivateAllClientRecentSearchesResult;
                        response.WithErrors = false;
                        response.Messages = new List<string>() { "OK0001" };
                    }
                    else
                    {
                        response.Messages = new List<string>() { "TOKEN0001" };
                        response.IsValid = false;
                    }
                }
                else
                {
                    // Without a token requirement, the client's searches are inactivated from the
                    // id alone, with IsValid again taken from the business result.
                    var InactivateAllClientRecentSearchesResult = Lanlanix.BLCart.Product.RecentSearch.InactivateAllClientRecentSearches(Int32.Parse(IDClient));
                    response.IsValid = InactivateAllClientRecentSearchesResult;
                    response.WithErrors = false;
                    response.Messages = new List<string>() { "OK0001" };
                }

                return response;
            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Inactivates a single recent search by id. When a token is required, the decrypted client
        /// id is passed as idClient; otherwise idClient stays null.
        /// </summary>
        public Shared.Request.ResponseObject InactivateClientRecentSearchByID(string IDRecentSearch)
        {
            var response = new Shared.Request.ResponseObject();
            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                // Con token, solo se inactiva una búsqueda del cliente del token
                WebHeaderCollection myWebHeaderCollection = System.ServiceModel.Web.WebOperationContext.Current.IncomingRequest.Headers;
                int? idClient = null;
                // Uses the same rule as InactivateAllClientRecentSearches: the global flag, or a
                // Source header found in the SecurityTokenSource list, makes the token mandatory.
                if (Settings.UserTokenRequired || Settings.SecurityTokenSource.Split(',').Contains(myWebHeaderCollection["Source"]))
                {
                    var expired = false;
                    // The decrypted token must parse as an int and must not be expired. A failed
                    // parse or expiry returns TOKEN0001 before any search is touched.
                    if (!int.TryParse(Encryption.DecryptToken(myWebHeaderCollection["UserToken"], out expired), out int tokenClient) || expired)
                    {
                        response.Messages = new List<string>() { "TOKEN0001" };
                        response.IsValid = false;
                        return response;
                    }
                    idClient = tokenClient;
                }

                // IDRecentSearch goes through Int32.Parse. The boolean result is returned in
                // Parameters, and IsValid stays true whatever it is.
                bool InactivateClientRecentSearchResult = Lanlanix.BLCart.Product.RecentSearch.InactivateClientRecentSearchByID(Int32.Parse(IDRecentSearch), idClient);

                response.Parameters = Shared.Request.ResponseObject.Serialize(InactivateClientRecentSearchResult);

                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
    #endregion

        /// <summary>
        /// Checks that a SKU exists, then loads its product and attribute data. responseProduct
        /// starts as an empty ProductAPISResponse, so an unknown SKU returns that empty object
        /// serialized with SKUNOTF0001. A known SKU whose lookup yields null returns serialized
        /// null with ERRORSKU0001 and WithErrors set.
        /// </summary>
        public Shared.Request.ResponseObject ValidateProductAndAttributeBySKU(string pSku)
        {
            Shared.Request.ResponseObject response = new Shared.Request.ResponseObject();
            Lanlanix.BLCart.Product.ProductAPISResponse responseProduct = new Lanlanix.BLCart.Product.ProductAPISResponse();

            try
            {
                response.WithErrors = false;
                response.IsValid = true;
                response.Messages = new List<string>() { "OK0001" };
                
                bool skuExist = Lanlanix.BLCart.Product.Product.VerifySkuExists(pSku);

                if (skuExist)
                {
                    responseProduct = Lanlanix.BLCart.Product.Product.ValidateProductAndAttributeBySKU(pSku);

                    if (responseProduct == null)
                    {
                        response.Messages = new List<string>() { "ERRORSKU0001" };
                        response.IsValid = false;
                        response.WithErrors = true;
                    }
                }
                else
                {
                    response.Messages = new List<string>() { "SKUNOTF0001" };
                    response.IsValid = false;
                }

                response.Parameters = ResponseObject.Serialize(responseProduct);
                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Inserts one datalake cart record through the business layer. A false result is reported
        /// as INF0001, and the boolean is serialized into Parameters either way.
        /// </summary>
        public Shared.Request.ResponseObject InsertDatalakeCartProductEcommerce(Lanlanix.BLCart.Product.DatalakeCartProductEcommerce request)
        {
            Shared.Request.ResponseObject response = new Shared.Request.ResponseObject();
            try
            {
                response.WithErrors = false;
                response.IsValid = true;
                response.Messages = new List<string>() { "OK0001" };

                bool result = Lanlanix.BLCart.Product.Product.InsertDatalakeCartProductEcommerce(request);

                if (!result)
                {
                    response.IsValid = false;
                    response.Messages = new List<string>() { "INF0001" };
                }

                response.Parameters = ResponseObject.Serialize(result);
                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Validates a product link argument and puts the business layer's string straight into
        /// Parameters. Null or empty text changes the message to INF0001 but leaves IsValid true.
        /// </summary>
        public Shared.Request.ResponseObject ValidateProductByLink(string argument)
        {
            Shared.Request.ResponseObject response = new Shared.Request.ResponseObject();

            try
            {
                response.IsValid = true;
                response.WithErrors = false;
                response.Messages = new List<string>() { "OK0001" };

                string productValidateLinkResult = Lanlanix.BLCart.Product.Product.ValidateProductByLink(argument);
                
                if (productValidateLinkResult == null || productValidateLinkResult == "")
                {
                    response.Messages = new List<string>() { "INF0001" };
                }

                response.Parameters = productValidateLinkResult;
                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }

        /// <summary>
        /// Returns flash-sale products. The business layer answers with JSON carrying Message and
        /// ServiceResponse properties; Message becomes the only reply message and ServiceResponse
        /// becomes the Parameters text.
        /// </summary>
        public Shared.Request.ResponseObject GetFlashSaleProducts()
        {
            Shared.Request.ResponseObject response = new Shared.Request.ResponseObject();
            string currentMessage = "";
            string currentResponse = "";

            try
            {
                response.IsValid = true;
                response.WithErrors = false;

                string result = new Lanlanix.BLCart.Product.Product().GetFlashSaleProducts();

                if (result != null && result != "")
                {
                    // The JSON is read through dynamic. A missing Message or ServiceResponse
                    // property makes the ToString call throw, which ends in the catch.
                    dynamic resultValid = JsonConvert.DeserializeObject(result);

                    currentMessage = resultValid.Message.ToString();
                    currentResponse = resultValid.ServiceResponse.ToString();
                }
                else
                {
                    // Null or empty text is reported as INF0001 with empty Parameters.
                    currentMessage = "INF0001";
                }

                response.Messages = new List<string>() { currentMessage };
                // Any message other than OK0001, including one taken from the JSON, marks the
                // reply invalid while WithErrors stays false. For example,
                // {"Message":"OK0001","ServiceResponse":[1]} stays valid and returns the array's
                // JSON text as Parameters.
                if (response.Messages.Any(a => { return a != "OK0001"; }))
                {
                    response.WithErrors = false;
                    response.IsValid = false;
                }
                response.Parameters = currentResponse;
                return response;

            }
            catch (Exception ex)
            {
                var thisError = new ErrorHandler();
                thisError.ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);
                return response;
            }
        }
    }
}
