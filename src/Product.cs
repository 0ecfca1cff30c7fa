/*
 * Exposes product and category lookups as service operations. Each operation takes its arguments
 * as strings, parses them, calls a business-layer object from Lanlanix.BLCart.Product, and wraps
 * the outcome in a ResponseObject. An operation starts optimistic, with IsValid true, WithErrors
 * false and message "OK0001". Most operations switch to IsValid false with "INF0001" when the
 * lookup returns nothing, yet still put the (empty) result in Parameters. Any exception is logged
 * through ErrorHandler with the IDSourceApp setting and answered with ErrorResponseResult. This
 * includes a malformed argument string, a null request or a business-layer failure. The getDummy
 * methods hold no logic and only hand back new instances.
 */
using Lanlanix.BLCart.Product;
using Lanlanix.Shared.Request;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;


namespace WcfLanlanixCart
{


    public partial class Product : IProduct
    {

        /// <summary>
        /// Like every getDummy method below, this takes no input, touches no shared state and
        /// returns a fresh default-constructed object with nothing filled in.
        /// </summary>
        public Lanlanix.BLCart.Product.Product getDummyProduct()
        {
            return new Lanlanix.BLCart.Product.Product();
        }

        public ProductCategory getDummyProductCategory()
        {
            return new ProductCategory();
        }

        public ProductSet getDummyProductSet()
        {
            return new ProductSet();
        }

        public ProductStep getDummyProductStep()
        {
            return new ProductStep();
        }

        public LinkedProduct getDummyLinkedProduct()
        {
            return new LinkedProduct();
        }

        public ProductBrand getDummyProductBrand()
        {
            return new ProductBrand();
        }

        public ProductType getDummyProductType()
        {
            return new ProductType();
        }

        public ProductShortResponse getDummyProductShortResponse()
        {
            return new ProductShortResponse();
        }

        public CommentByProduct getDummyCommentByProduct()
        {
            return new CommentByProduct();
        }

        public PunctuationValueResult getDummyPunctuationValueResult()
        {
            return new PunctuationValueResult();
        }

        /// <summary>
        /// Returns the JSON text produced by the business layer as-is, without passing it through
        /// ResponseObject.Serialize as the other operations do.
        /// </summary>
        public ResponseObject GetActiveCategoriesByIDProductCategoryParent(string IDProductCategoryParent)
        {
            ResponseObject objRes = new ResponseObject();
            try
            {

                objRes.IsValid = true;
                objRes.WithErrors = false;
                objRes.Messages = new List<string> { "OK0001" };
                short shIDProductCategoryParent;
                // Checks the id up front, so a non-numeric or out-of-range value (for example
                // "abc" or "40000", beyond short's 32767 limit) yields IsValid false with
                // "INF0001". In that case nothing is logged and the business layer is not called,
                // rather than going down the exception path.
                if (!short.TryParse(IDProductCategoryParent, out shIDProductCategoryParent))
                {
                    objRes.IsValid = false;
                    objRes.Messages = new List<string> { "INF0001" };
                    return objRes;
                }

                ProductCategory dataClient = new ProductCategory();
                // Parsing again with short.Parse cannot fail here, because TryParse has already
                // accepted the same string.
                string response = dataClient.GetActiveCategoriesByIDProductCategoryParentJSON(short.Parse(IDProductCategoryParent));
                objRes.Parameters = response;

                // Parameters has already been assigned, so a null or empty reply is still copied
                // into the response alongside the "INF0001" message.
                if (response == null || response == "")
                {
                    objRes.IsValid = false;
                    objRes.Messages = new List<string> { "INF0001" };
                }
                return objRes;

            }
            catch (Exception e)
            {
                // The IDSourceApp application setting is parsed as a short inside the handler, so
                // the setting must exist and hold a number in short range for the error to be
                // logged.
                new BLEcommerce.Config.Error.ErrorHandler().ErrorLog(e, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                objRes = objRes.ErrorResponseResult(objRes);
                return objRes;
            }

        }

        /// <summary>
        /// Unlike the previous operation, the three arguments are not pre-validated. A value such
        /// as "x" for level makes short.Parse throw, which returns the generic error response
        /// instead of "INF0001".
        /// </summary>
        public ResponseObject GetCategoriesAndChildsByParentId(string IDProductCategoryParent, string level, string top)
        {
            ResponseObject objRes = new ResponseObject();
            try
            {

                objRes.IsValid = true;
                objRes.WithErrors = false;
                objRes.Messages = new List<string> { "OK0001" };
                ProductCategory dataClient = new ProductCategory();
                // All three strings are converted to short before the call; for example ("10",
                // "2", "5") becomes GetCategoriesAndChildsByParentId(10, 2, 5).
                List<ProductCategory> categoryList = dataClient.GetCategoriesAndChildsByParentId(short.Parse(IDProductCategoryParent), short.Parse(level), short.Parse(top));

                // An empty list still reaches the serialization step below, so callers receive an
                // empty serialized list together with the "INF0001" message.
                if (categoryList.Count() == 0)
                {
                    objRes.IsValid = false;
                    objRes.Messages = new List<string> { "INF0001" };

                }

                objRes.Parameters = ResponseObject.Serialize<List<ProductCategory>>(categoryList);
                return objRes;

            }
            catch (Exception e)
            {
                new BLEcommerce.Config.Error.ErrorHandler().ErrorLog(e, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                objRes = objRes.ErrorResponseResult(objRes);
                return objRes;
            }

        }

        /// <summary>
        /// The id is parsed as int here, not short as in the other category operations.
        /// </summary>
        public ResponseObject GetCategoryInfo(string IdProductCategory)
        {
            ResponseObject objRes = new ResponseObject();
            try
            {

                objRes.IsValid = true;
                objRes.WithErrors = false;
                objRes.Messages = new List<string> { "OK0001" };
                ProductCategory dataClient = new ProductCategory();
                ProductCategory category = dataClient.GetProductCategoryInfo(int.Parse(IdProductCategory));

                // There is no emptiness check, so IsValid stays true and "OK0001" stays in place
                // whatever GetProductCategoryInfo returns.
                objRes.Parameters = ResponseObject.Serialize<ProductCategory>(category);

                return objRes;

            }
            catch (Exception e)
            {
                new BLEcommerce.Config.Error.ErrorHandler().ErrorLog(e, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                objRes = objRes.ErrorResponseResult(objRes);
                return objRes;
            }
        }

        /// <summary>
        /// Category is the only filter supplied.
        /// </summary>
        public ResponseObject GetAllActiveProductByCategory(string IDProductCategory)
        {
            ResponseObject objRes = new ResponseObject();
            try
            {

                objRes.IsValid = true;
                objRes.WithErrors = false;
                objRes.Messages = new List<string> { "OK0001" };
                Lanlanix.BLCart.Product.Product dataClient = new Lanlanix.BLCart.Product.Product();
                // The shop, delivery-method and product arguments are passed as 0. Only the
                // category string is parsed, and it must fit in a short.
                List<Lanlanix.BLCart.Product.Product> productsList = dataClient.GetAllProductsByFilter(short.Parse(IDProductCategory), 0, 0, 0);
                if (productsList.Count() == 0)
                {
                    objRes.Messages = new List<string> { "INF0001" };
                    objRes.IsValid = false;
                }
                objRes.Parameters = ResponseObject.Serialize<List<Lanlanix.BLCart.Product.Product>>(productsList);

                return objRes;

            }
            catch (Exception e)
            {
                new BLEcommerce.Config.Error.ErrorHandler().ErrorLog(e, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                objRes = objRes.ErrorResponseResult(objRes);
                return objRes;
            }
        }

        /// <summary>
        /// Differs from GetAllActiveProductByCategory only by passing shop and delivery method
        /// through.
        /// </summary>
        public ResponseObject GetAllActiveProductByCategoryDeliveryMethod(string IDProductCategory, string IdShop, string IdDeliveryMethod)
        {
            ResponseObject objRes = new ResponseObject();
            try
            {

                objRes.IsValid = true;
                objRes.WithErrors = false;
                objRes.Messages = new List<string> { "OK0001" };
                Lanlanix.BLCart.Product.Product dataClient = new Lanlanix.BLCart.Product.Product();
                // For example ("5", "12", "3") calls GetAllProductsByFilter(5, 12, 3, 0). The
                // category is parsed as short and the other two as int, and the product filter is
                // fixed at 0.
                List<Lanlanix.BLCart.Product.Product> productsList = dataClient.GetAllProductsByFilter(short.Parse(IDProductCategory), int.Parse(IdShop), int.Parse(IdDeliveryMethod), 0);
                if (productsList.Count() == 0)
                {
                    objRes.Messages = new List<string> { "INF0001" };
                    objRes.IsValid = false;
                }
                objRes.Parameters = ResponseObject.Serialize<List<Lanlanix.BLCart.Product.Product>>(productsList);

                return objRes;

            }
            catch (Exception e)
            {
                new BLEcommerce.Config.Error.ErrorHandler().ErrorLog(e, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                objRes = objRes.ErrorResponseResult(objRes);
                return objRes;
            }

        }

        /// <summary>
        /// Retorna Productos Similares por filtro dado
        /// </summary> 
        /// <returns>Respuesta Producto</returns>
        public ResponseObject GetProductsByPhoneticSearch(SearchProductRequest request)
        {
            ResponseObject objRes = new ResponseObject();
            try
            {

                objRes.IsValid = true;
                objRes.WithErrors = false;
                objRes.Messages = new List<string> { "OK0001" };
                Lanlanix.BLCart.Product.Product productclient = new Lanlanix.BLCart.Product.Product();
                // Argument and IDProductCategory from the request are passed through unchanged. A
                // null request throws when its fields are read and ends in the catch block.
                List<Lanlanix.BLCart.Product.Product> productList = productclient.GetProductsByPhoneticSearch(request.Argument, request.IDProductCategory);

                if (productList.Count() == 0)
                {
                    objRes.Messages = new List<string> { "INF0001" };
                    objRes.IsValid = false;
                }

                objRes.Parameters = ResponseObject.Serialize<List<Lanlanix.BLCart.Product.Product>>(productList);
                return objRes;

            }
            catch (Exception e)
            {
                new BLEcommerce.Config.Error.ErrorHandler().ErrorLog(e, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                objRes = objRes.ErrorResponseResult(objRes);
                return objRes;
            }
        }

        /// <summary>
        /// Retorna Productos Destacados
        /// </summary>
        /// <returns>Respuesta Producto</returns>
        public ResponseObject GetFeaturedProducts()
        {
            ResponseObject objRes = new ResponseObject();
            try
            {

                objRes.IsValid = true;
                objRes.WithErrors = false;
                objRes.Messages = new List<string> { "OK0001" };
                Lanlanix.BLCart.Product.Product productclient = new Lanlanix.BLCart.Product.Product();
                // Takes no input, so the only way to get "INF0001" is an empty list from
                // GetFeaturedProducts.
                List<Lanlanix.BLCart.Product.Product> productList = productclient.GetFeaturedProducts();

                if (productList.Count() == 0)
                {
                    objRes.Messages = new List<string> { "INF0001" };
                    objRes.IsValid = false;
                }

                objRes.Parameters = ResponseObject.Serialize<List<Lanlanix.BLCart.Product.Product>>(productList);
                return objRes;

            }
            catch (Exception e)
            {
                new BLEcommerce.Config.Error.ErrorHandler().ErrorLog(e, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                objRes = objRes.ErrorResponseResult(objRes);
                return objRes;
            }
        }

        /// <summary>
        /// Retorna Productos de impulso asociados al carro
        /// </summary>
        /// <returns>Respuesta Producto</returns>
        public ResponseObject GetImpulseProducts(string pIdCart)
        {
            ResponseObject objRes = new ResponseObject();
            try
            {

                objRes.IsValid = true;
                objRes.WithErrors = false;
                objRes.Messages = new List<string> { "OK0001" };
                Lanlanix.BLCart.Product.Product productclient = new Lanlanix.BLCart.Product.Product();
                // The cart id must be a GUID string. A malformed value makes Guid.Parse throw a
                // FormatException, which produces the error response.
                List<Lanlanix.BLCart.Product.Product> productList = productclient.GetImpulseProducts(Guid.Parse(pIdCart));

                if (productList.Count() == 0)
                {
                    objRes.Messages = new List<string> { "INF0001" };
                    objRes.IsValid = false;
                }

                objRes.Parameters = ResponseObject.Serialize<List<Lanlanix.BLCart.Product.Product>>(productList);
                return objRes;

            }
            catch (Exception e)
            {
                new BLEcommerce.Config.Error.ErrorHandler().ErrorLog(e, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                objRes = objRes.ErrorResponseResult(objRes);
                return objRes;
            }
        }

        /// <summary>
        /// Retorna Producto por categoría, tienda, método de entrega e ID
        /// </summary>
        /// <param name="IDProductCategory">string</param>
        /// <param name="IdShop">string</param>
        /// <param name="IdDeliveryMethod">string</param>
        /// <param name="IDProduct">string</param>
        /// <returns>Respuesta Producto</returns>
        public ResponseObject GetFullProduct(string IDProductCategory, string IdShop, string IdDeliveryMethod, string IDProduct)
        {
            ResponseObject objRes = new ResponseObject();
            try
            {

                objRes.IsValid = true;
                objRes.WithErrors = false;
                objRes.Messages = new List<string> { "OK0001" };
                Lanlanix.BLCart.Product.Product productclient = new Lanlanix.BLCart.Product.Product();
                // This is the only caller here that fills all four filters, so the list is
                // expected to narrow to the single product asked for.
                List<Lanlanix.BLCart.Product.Product> productList = productclient.GetAllProductsByFilter(short.Parse(IDProductCategory), int.Parse(IdShop), int.Parse(IdDeliveryMethod), int.Parse(IDProduct));
                // Takes the first match, or null when the list is null or empty; any further
                // matches are ignored.
                Lanlanix.BLCart.Product.Product productObject = productList == null || (productList != null && productList.Count() == 0) ? null : productList[0];

                // The emptiness test runs after productObject has been chosen. In the empty case
                // the response carries the serialized null product along with "INF0001".
                if (productList.Count() == 0)
                {
                    objRes.Messages = new List<string> { "INF0001" };
                    objRes.IsValid = false;
                }
                // Serializes a single product rather than a list, unlike the other product
                // operations.
                objRes.Parameters = ResponseObject.Serialize<Lanlanix.BLCart.Product.Product>(productObject);
                return objRes;

            }
            catch (Exception e)
            {
                new BLEcommerce.Config.Error.ErrorHandler().ErrorLog(e, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                // A second log entry records the four raw arguments joined by "/". For example,
                // category 3, shop 12, delivery method 1 and product 450 give "…ID:  3/12/1/450".
                // That entry is written after the original exception, so both appear in the log.
                Exception detailException = new Exception("Error al Obtener Producto por ID:  " + IDProductCategory + "/" + IdShop + "/" + IdDeliveryMethod + "/" + IDProduct);
                new BLEcommerce.Config.Error.ErrorHandler().ErrorLog(detailException, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                // The error response is built only after both log calls, so the caller never sees
                // the argument details.
                objRes = objRes.ErrorResponseResult(objRes);
                return objRes;
            }

        }


    }
}
