/*
 * Exposes product searches as a service, each method returning a ResponseObject whose Parameters
 * carries the JSON string built by ProductListings. Every method follows the same path: it presets
 * a success response, optionally checks string inputs, calls one listing method, and then turns a
 * null or empty result into the "INF0001" no-data response. Failures are kept apart by flags:
 * parse failures set both IsValid false and WithErrors true, while an empty result sets only
 * IsValid false. Any exception is logged with the "IDSourceApp" setting and then replaced by
 * ErrorResponseResult.
 */
using BLEcommerce.Config.Error;
using Lanlanix.BLCart;
using Lanlanix.BLCart.Brand;
using Lanlanix.BLCart.Combination;
using Lanlanix.BLCart.Document;
using Lanlanix.BLCart.Product;
using Lanlanix.BLCart.Product.Combos;
using Lanlanix.BLCart.Product.Manufacturer;
using Lanlanix.BLCart.Product.Reports;
using Lanlanix.BLCart.Recent;
using Lanlanix.BLCart.Tag;
using Lanlanix.BLCart.Translation;
using Lanlanix.Shared.Concrete.DataTable;
using Lanlanix.Shared.Request;
using Lanlanix.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlTypes;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;


#pragma warning disable 1591

namespace WcfLanlanixCart
{
    public partial class Product : IProduct
    {
        /// <summary>
        /// Mostrar los productos por una categoria por Paginacion
        /// </summary>
        /// <param name="idCategory"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ResponseObject GetProductsByCategoryJSON(string idCategory, string page, string pageSize)
        {
            // The result object is created before the try block so that the catch handler can pass
            // it to ErrorResponseResult.
            ResponseObject result = new ResponseObject();
            try
            {
                // These success defaults are set first and stay in place unless a later check
                // overwrites them, so a non-empty listing result returns IsValid true, WithErrors
                // false and "OK0001".
                result.IsValid = true;
                result.WithErrors = false;
                // Each exit path replaces the whole Messages list, so a response always carries a
                // single code and never an accumulated set.
                result.Messages = new List<string>() { "OK0001" };

                string serviceResponseResult = "";

                int number;

                // The checks run in a fixed order (category, page, page size) and the method
                // returns on the first failure. For example, idCategory "abc" with page "x"
                // reports only "PROLIST0004". Negative numbers pass int.TryParse, and so does
                // whitespace around digits. Values beyond the Int32 range fail it.
                if (!int.TryParse(idCategory, out number))
                {
                    result.IsValid = false;
                    result.WithErrors = true;
                    result.Messages = new List<string>() { "PROLIST0004" };
                    return result;
                }

                // A page that fails to parse reports "PROLIST0001", the same code
                // GetAllExchangeJSON uses.
                if (!int.TryParse(page, out number))
                {
                    result.IsValid = false;
                    result.WithErrors = true;
                    result.Messages = new List<string>() { "PROLIST0001" };
                    return result;
                }

                // A page size that fails to parse reports "PROLIST0002".
                if (!int.TryParse(pageSize, out number))
                {
                    result.IsValid = false;
                    result.WithErrors = true;
                    result.Messages = new List<string>() { "PROLIST0002" };
                    return result;
                }

                // The parsed value in number is discarded and each string is parsed again here.
                // int.Parse accepts exactly what int.TryParse accepted above, so this call cannot
                // throw for these inputs.
                serviceResponseResult = ProductListings.GetProductsByCategoryJSON(int.Parse(idCategory), int.Parse(page), int.Parse(pageSize));

                // A null or empty string from the listing layer means no data, not a failure.
                // WithErrors is left false, so callers can tell "INF0001" apart from validation
                // errors.
                if (serviceResponseResult == null || serviceResponseResult == "")
                {
                    result.IsValid = false;
                    result.Messages = new List<string>() { "INF0001" };
                    return result;
                }

                // On success the JSON string is passed through as-is, without being parsed or
                // checked here.
                result.Parameters = serviceResponseResult;
            }
            catch (Exception ex)
            {
                // The "IDSourceApp" app setting must hold a value that parses as a short.
                // Otherwise short.Parse throws inside this handler, and that exception leaves the
                // method.
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                // The partly filled result is handed to ErrorResponseResult, and its return value
                // replaces the response entirely.
                result = result.ErrorResponseResult(result);
                return result;
            }

            return result;
        }


        #region DocuWorks

        /// <summary>
        /// Busqueda de productos por link
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ResponseObject GetProductsByLinkJSON(SearchByLinkRequest request)
        {
            ResponseObject result = new ResponseObject();
            try
            {
                result.IsValid = true;
                result.WithErrors = false;
                result.Messages = new List<string>() { "OK0001" };

                string serviceResponseResult = "";

                // The request fields are passed through without any checks. If request is null,
                // reading request.Argument throws; the exception is caught below and becomes the
                // error response rather than a validation code.
                serviceResponseResult = ProductListings.GetProductsByLinkJSON(request.Argument, request.IDType, request.Page, request.PageSize);

                if (serviceResponseResult == null || serviceResponseResult == "")
                {
                    result.IsValid = false;
                    result.Messages = new List<string>() { "INF0001" };
                    return result;
                }

                result.Parameters = serviceResponseResult;
            }
            catch (Exception ex)
            {
                // The logging here behaves the same as in GetProductsByCategoryJSON, with the same
                // requirement on "IDSourceApp".
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                result = result.ErrorResponseResult(result);
                return result;
            }

            return result;
        }


        /// <summary>
        /// Busqueda fonetica
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ResponseObject PhoneticSearchJSON(PhoneticSearchRequest request)
        {
            ResponseObject result = new ResponseObject();
            try
            {
                result.IsValid = true;
                result.WithErrors = false;
                result.Messages = new List<string>() { "OK0001" };

                string serviceResponseResult = "";

                // Unlike GetProductsByCategoryJSON, the category, page and page size arrive
                // already typed as ints. They reach the listing layer without any range check, so
                // a zero or negative value is forwarded unchanged.
                serviceResponseResult = ProductListings.PhoneticSearchJSON(request.Argument, request.IdProductCategory , request.Page, request.PageSize);

                if (serviceResponseResult == null || serviceResponseResult == "")
                {
                    result.IsValid = false;
                    result.Messages = new List<string>() { "INF0001" };
                    return result;
                }

                result.Parameters = serviceResponseResult;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                result = result.ErrorResponseResult(result);
                return result;
            }

            return result;
        }

        /// <summary>
        /// Obtener articulos en promocion xCantidad x$
        /// </summary>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ResponseObject GetAllExchangeJSON(string page, string pageSize)
        {
            ResponseObject result = new ResponseObject();
            try
            {
                result.IsValid = true;
                result.WithErrors = false;
                result.Messages = new List<string>() { "OK0001" };

                string serviceResponseResult = "";

                int number;

                // This method validates page and then page size, with the same codes and
                // first-failure order as GetProductsByCategoryJSON, but it takes no category.
                if (!int.TryParse(page, out number))
                {
                    result.IsValid = false;
                    result.WithErrors = true;
                    result.Messages = new List<string>() { "PROLIST0001" };
                    return result;
                }

                if (!int.TryParse(pageSize, out number))
                {
                    result.IsValid = false;
                    result.WithErrors = true;
                    result.Messages = new List<string>() { "PROLIST0002" };
                    return result;
                }

                // Both values are parsed a second time after passing the TryParse checks, as in
                // GetProductsByCategoryJSON.
                serviceResponseResult = ProductListings.GetAllExchangeJSON(int.Parse(page), int.Parse(pageSize));

                if (serviceResponseResult == null || serviceResponseResult == "")
                {
                    result.IsValid = false;
                    result.Messages = new List<string>() { "INF0001" };
                    return result;
                }

                result.Parameters = serviceResponseResult;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                result = result.ErrorResponseResult(result);
                return result;
            }

            return result;
        }



        /// <summary>
        /// Busqueda de landing por SKUs
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ResponseObject LandingSearchBySKUsJSON(BasicSearchRequest request)
        {
            ResponseObject result = new ResponseObject();
            try
            {
                result.IsValid = true;
                result.WithErrors = false;
                result.Messages = new List<string>() { "OK0001" };

                string serviceResponseResult = "";

                // The whole Argument string goes to the listing layer unchanged; any splitting
                // into individual SKUs is done there, not in this method.
                serviceResponseResult = ProductListings.LandingSearchBySKUsJSON(request.Argument, request.Page, request.PageSize);

                if (serviceResponseResult == null || serviceResponseResult == "")
                {
                    result.IsValid = false;
                    result.Messages = new List<string>() { "INF0001" };
                    return result;
                }

                result.Parameters = serviceResponseResult;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                result = result.ErrorResponseResult(result);
                return result;
            }

            return result;
        }


        /// <summary>
        /// Obtener top productos por vistas o por ventas
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ResponseObject GetTopProductsJSON(TopProductsRequest request)
        {
            ResponseObject result = new ResponseObject();
            try
            {
                result.IsValid = true;
                result.WithErrors = false;
                result.Messages = new List<string>() { "OK0001" };

                string serviceResponseResult = "";

                // Here the request is serialized with ResponseObject.Serialize and the resulting
                // string is passed on, instead of passing separate fields. ReportType, Tags and
                // IDClient therefore reach GetTopProductsJSONV2 only inside that serialized form.
                serviceResponseResult = Lanlanix.BLCart.Product.ProductListings.GetTopProductsJSONV2(ResponseObject.Serialize<TopProductsRequest>(request));

                // An empty top-products result produces the same "INF0001" no-data response as the
                // other searches.
                if (serviceResponseResult == null || serviceResponseResult == "")
                {
                    result.IsValid = false;
                    result.Messages = new List<string>() { "INF0001" };
                    return result;
                }

                // The JSON string from GetTopProductsJSONV2 is returned in Parameters without any
                // further shaping.
                result.Parameters = serviceResponseResult;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, short.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                result = result.ErrorResponseResult(result);
                return result;
            }

            return result;
        }

        #endregion

    }    
}

#pragma warning restore 1591
