using BLEcommerce.Objects.Response;
using Lanlanix.BLBomba.Setting.Objects.Response;
using Lanlanix.BLCart.Product;
using Lanlanix.BLCart.Setting;
using Lanlanix.DALCart.ViewsObject;
using Lanlanix.BLCart.Setting.SynchSkus;
using Lanlanix.BLCart.Setting.GetbyIDtype;
using Lanlanix.Shared.Categories;
using Lanlanix.Shared.DEP.Objects.Response;
using Lanlanix.Shared.Product;
using Lanlanix.Shared.Product.Attributes;
using Lanlanix.Shared.Request;

using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using Lanlanix.DALCart.DAO.VW_View;
using Lanlanix.BLCart.Product.GetByIDtype;
using Lanlanix.BLCart.Product.Sync;
using Lanlanix.BLCart.Product.Response;
using Lanlanix.BLCart.Responses;
using Lanlanix.BLCart.Publication;
using Lanlanix.BLCart.Setting.Objects.Response;
using Lanlanix.Shared.Categories.Method;
using Lanlanix.Shared.DEP.Request;
using Lanlanix.Shared.Product.Attributes.Tras;
using Lanlanix.Shared.Product.ProductsSets;
using Lanlanix.BLCart.Product.Methods;
using Lanlanix.BLCart.Product.Products_Set;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Operations are exposed only when they carry [OperationContract]. Members below that have
    /// only WebGet or WebInvoke are left out of the WCF contract, so their UriTemplate never gets
    /// routed. Check the attribute pair whenever you add or move an operation.
    /// </summary>
    [ServiceContract]
    public interface IProduct
    {


        #region Product

        /// <summary>
        /// Gets the dummy product.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        Lanlanix.BLCart.Product.Product getDummyProduct();

        /// <summary>
        /// Gets the dummy product category.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        ProductCategory getDummyProductCategory();

        /// <summary>
        /// Gets the dummy product set.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        ProductSet getDummyProductSet();

        /// <summary>
        /// Gets the dummy product step.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        ProductStep getDummyProductStep();

        /// <summary>
        /// Gets the dummy linked product.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        LinkedProduct getDummyLinkedProduct();

        /// <summary>
        /// Gets the dummy product brand.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        ProductBrand getDummyProductBrand();

        /// <summary>
        /// Gets the dummy product type.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        ProductType getDummyProductType();

        /// <summary>
        /// Gets the dummy product short response.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        ProductShortResponse getDummyProductShortResponse();

        /// <summary>
        /// These dummy getters list entity types as return values, which pulls those types into the
        /// contract's metadata. Removing one can drop its type from what clients generate.
        /// </summary>
        [OperationContract]
        CommentByProduct getDummyCommentByProduct();
        /// <summary>
        /// Same reason as above, for the punctuation result type. Keep it while any client depends
        /// on that type being in the metadata.
        /// </summary>
        [OperationContract]
        PunctuationValueResult getDummyPunctuationValueResult();


        /// <summary>
        /// Retrieves All products
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetAllActiveProductsAndAttributes/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllActiveProductsAndAttributes();

        /// <summary>
        /// Retrieves All proucts by the specified product category
        /// </summary>
        /// <param name="IDProductCategory">Category ID</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetAllActiveProductByCategory/{IDProductCategory}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllActiveProductByCategory(string IDProductCategory);

        /// <summary>
        /// Retrieves All proucts by the specified product category
        /// </summary>
        /// <param name="IDProductCategory">Category ID</param>
        /// <param name="IdShop">Shop ID</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetAllActiveProductByCategory/{IDProductCategory}/{IdShop}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllActiveProductByCategoryShop(string IDProductCategory, string IdShop);

        /// <summary>
        /// Retrieves All proucts by the specified product category
        /// </summary>
        /// <param name="IDProductCategory">Category ID</param>
        /// <param name="IdShop">Shop ID</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetAllActiveProductByCategory/{IDProductCategory}/{IdShop}/{IdDeliveryMethod}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllActiveProductByCategoryDeliveryMethod(string IDProductCategory, string IdShop, string IdDeliveryMethod);

        ///<summary>
        ///Returns a full list of products given a phonetic search
        ///</summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetProductsByPhoneticSearch", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductsByPhoneticSearch(SearchProductRequest request);
        /// <summary>
        /// Gets all product attributes by the specified product, shop and delivery method
        /// </summary>
        /// <param name="IDProductCategory">The product category.</param>
        /// <param name="IdShop">The shop.</param>
        /// <param name="IdDeliveryMethod">The delivery method.</param>
        /// <param name="IDProduct">Product ID</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetFullProduct/{IDProductCategory}/{IdShop}/{IdDeliveryMethod}/{IDProduct}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetFullProduct(string IDProductCategory, string IdShop, string IdDeliveryMethod, string IDProduct);

        /// <summary>
        /// Gets all product attributes by the specified product, shop and delivery method
        /// </summary>
        /// <param name="IDProductCategory">The product category.</param>
        /// <param name="IdShop">The shop.</param>
        /// <param name="IdDeliveryMethod">The delivery method.</param>
        /// <param name="SKU">Product SKU</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetFullProductBySKU/{IDProductCategory}/{IdShop}/{IdDeliveryMethod}/{SKU}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetFullProductBySKU(string IDProductCategory, string IdShop, string IdDeliveryMethod, string SKU);

        /// <summary>
        /// Gets full product detail by sending only the product SKU
        /// </summary>
        /// <param name="IDProductCategory"> Product category ID</param>
        /// <param name="IdShop"> Shop ID</param>
        /// <param name="IdDeliveryMethod"> Delivery Method ID</param>
        /// <param name="SKU">Product SKU</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetFullProductDetailBySKU/{IDProductCategory}/{IdShop}/{IdDeliveryMethod}/{SKU}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetFullProductDetailBySKU(string IDProductCategory, string IdShop, string IdDeliveryMethod, string SKU);


        /// <summary>
        /// Gets all product attributes by the specified product category
        /// </summary>
        /// <param name="IDProductCategory">Category ID</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetAllProductCatAttributeFiltered/{IDProductCategory}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllProductCatAttributeFiltered(string IDProductCategory);

        /// <summary>
        /// Gets all product attributes by the specified product category and shop category that belongs into the shops category family.
        /// </summary>
        /// <param name="IDProductCategory">Category ID</param>
        /// <param name="IDShop">Shop ID</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetAllProductCatAttributeFiltered/{IDProductCategory}/{IDShop}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllProductCatAttributeFilteredShop(string IDProductCategory, string IDShop);

        /// <summary>
        /// Retrieves all images by the specified product id
        /// </summary>
        /// <param name="IDProduct">Product ID</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetImagesByProduct/{IDProduct}", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetImagesByProduct(string IDProduct);

        /// <summary>
        /// Gets product information, it doesn't DO several small querys. 
        /// </summary>
        /// <param name="IdProduct"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetProduct/{IdProduct}", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProduct(string IdProduct);

        /// <summary>
        /// Gets product information and validates its delivery methods assigned, the one specified validation stock and merges it
        /// with real pricing. It doesn't DO several small querys. 
        /// </summary>
        /// <param name="IdProduct"></param>
        /// <param name="IdShop"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetProduct/{IdProduct}/{IdShop}", RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductWithShop(string IdProduct, string IdShop);

        /// <summary>
        /// Obtains product info by the given IdProduct, IDShop and IDDeliveryMethod
        /// </summary>
        /// <param name="IdProduct"></param>
        /// <param name="IdShop"></param>
        /// <param name="IdDeliveryMethod"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetProductInfo/{IdProduct}/{IdShop}/{IdDeliveryMethod}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetActiveProductInfoShopAndDelivery(string IdProduct, string IdShop, string IdDeliveryMethod);

        /// <summary>
        /// Obtains product info by the given IdProduct and IDShop
        /// </summary>
        /// <param name="IdProduct"></param>
        /// <param name="IdShop"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetProductInfo/{IdProduct}/{IdShop}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetActiveProductInfoShop(string IdProduct, string IdShop);

        /// <summary>
        /// Obtains product info by the given IdProduct
        /// </summary>
        /// <param name="IdProduct"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetProductInfo/{IdProduct}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetActiveProductInfo(string IdProduct);

        /// <summary>
        /// Obtains product names by the given SKU list
        /// </summary>
        /// <param name="SKUList"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetProductsNameBySKU/", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetProductsNameBySKU(List<string> SKUList);

        /// <summary>
        /// WebInvoke with no Method set means POST, and the JSON body binds bare to pRequest.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveRecentSearch", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject SaveRecentSearch(RecentSearchRequest pRequest);

        /// <summary>
        /// WebInvoke defaults to POST with a Bare body style. The whole JSON body is therefore the
        /// request object itself, not wrapped in a property named after the parameter.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetClientRecentSearch", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetClientRecentSearch(ClientRecentSearchRequest request);

        /// <summary>
        /// This changes stored state, yet it is bound to GET. Callers need only the URL, and
        /// nothing in the request body is read. IDClient arrives as a string path segment, and the
        /// implementation must parse and validate it.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "InactivateAllClientRecentSearches/{IDClient}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject InactivateAllClientRecentSearches(string IDClient);

        /// <summary>
        /// Like the call above, this inactivation is a GET with the id taken from the path. A
        /// non-numeric or unknown IDRecentSearch reaches the implementation as plain text.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "InactivateClientRecentSearchByID/{IDRecentSearch}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject InactivateClientRecentSearchByID(string IDRecentSearch);


        /// <summary>
        /// pArgument fills a single path segment, so it cannot contain an unescaped '/'. Free text
        /// with slashes must be percent-encoded by the caller, or the template will not match.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetProductsByArgument/{pArgument}", RequestFormat=WebMessageFormat.Json, ResponseFormat=WebMessageFormat.Json)]
        ResponseObject GetProductsByArgument(string pArgument);

        /// <summary>
        /// The SKU is a path segment, so the same single-segment rule applies. A SKU containing '/'
        /// must be encoded.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetProductAttributesSku/{sku}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductAttributesSku(string sku);

        /// <summary>
        /// This is a POST whose JSON body maps directly onto DatalakeCartProductEcommerce, because
        /// the body style defaults to Bare.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate ="InsertDatalakeCartProductEcommerce", RequestFormat =WebMessageFormat.Json, ResponseFormat =WebMessageFormat.Json)]
        ResponseObject InsertDatalakeCartProductEcommerce(DatalakeCartProductEcommerce request);

        /// <summary>
        /// argument is one path segment. Passing a link here means the caller must percent-encode
        /// it, since a raw URL contains '/' and would split into several segments.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "ValidateProductByLink/{argument}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject ValidateProductByLink(string argument);

        /// <summary>
        /// Gets a list of categories by the specified parent category.
        /// </summary>
        /// <param name="IDProductCategoryParent">Parent Category ID</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetActiveCategoriesByIDProductCategoryParent/{IDProductCategoryParent}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetActiveCategoriesByIDProductCategoryParent(string IDProductCategoryParent);

        /// <summary>
        /// Gets categories and their childs by the specified categoryParent with only the specified level of childs.
        /// </summary>
        /// <param name="IDProductCategoryParent">Parent Category ID</param>
        /// <param name="level">Level</param>
        /// <param name="top">Top categories Limit</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetCategoriesAndChildsByParentId/{IDProductCategoryParent}/{level}/{top}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetCategoriesAndChildsByParentId(string IDProductCategoryParent, string level, string top);

        /// <summary>
        /// Gets the category info by the eCommerceCategoryId Lanlanix sends.
        /// </summary>
        /// <param name="IdProductCategory"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetCategoryInfo/{IdProductCategory}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetCategoryInfo(string IdProductCategory);

        #endregion

        #region Product Set

        /// <summary>
        /// Retrieves all active product sets
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetAllActiveProductSet/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetAllActiveProductSet();

        /// <summary>
        /// Retrieves product set products by the specified product set ID
        /// </summary>
        /// <param name="IdProductSet">Product Set ID</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetProductSetProducts/{IdProductSet}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductSetProducts(string IdProductSet);

        /// <summary>
        /// Retrieves product set products by the specified product set ID and shop id
        /// </summary>
        /// <param name="IdProductSet">Product Set ID</param>
        /// <param name="IdShop">Shop ID</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetProductSetProducts/{IdProductSet}/{IdShop}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetProductSetProductsWithShop(string IdProductSet, string IdShop);

        #endregion

        #region Product Attributes

        /// <summary>
        /// All three segments are required by this template. There is no shorter overload, so a
        /// request missing IdDeliveryMethod gets no match rather than a default.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetAttributesByIDProduct/{IDProduct}/{IDShop}/{IdDeliveryMethod}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetAttributesByIDProduct(string IDProduct, string IDShop, string IdDeliveryMethod);

        /// <summary>
        /// Only the product id is taken from the path, with no shop or delivery method, unlike
        /// GetAttributesByIDProduct above.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetProductAttributesSteps/{IdProduct}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetProductAttributesSteps(string IdProduct);
        #endregion

        #region LinkedProducts
        /// <summary>
        /// Gets the linked products with its stepGroups, steps, attributeType
        /// </summary>
        /// <param name="pIDProduct"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "GetLinkedProducts/{pIDProduct}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetLinkedProducts(string pIDProduct);
        #endregion

        #region color

        /// <summary>
        /// Gets all active colors.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetAllActiveColors/", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetAllActiveColors();
        /// <summary>
        /// IDColor is a string because UriTemplate path variables bind only to strings. Any numeric
        /// conversion happens in the implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetColorByID/{IDColor}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetColorByID(string IDColor); 
        #endregion

        #region ProductBrand

        /// <summary>
        /// The trailing slash in the template is part of the route that callers must use.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetAllProductBrands/", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetAllProductBrands();

        /// <summary>
        /// pPrimaryKey is raw path text.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetProductBrandByID/{pPrimaryKey}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetProductBrandByID(string pPrimaryKey);
        #endregion

        #region ProductType

        /// <summary>
        /// Gets all product types.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetAllProductTypes/", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetAllProductTypes();

        #endregion
        /// <summary>
        /// This sits outside the regions but is a normal exposed GET. The parent id is taken from
        /// the path as a string.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetCategoriesLandingByIDProductCategoryParent/{IDProductCategoryParent}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetCategoriesLandingByIDProductCategoryParent(string IDProductCategoryParent);

        /// <summary>
        /// The body is a bare JSON array that binds straight to the list, so clients send "[...]"
        /// rather than an object that wraps it. An empty array still binds to an empty list.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "SynchronizeProducts/", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject SynchronizeProducts(List<SyncProduct> request);

        /// <summary>
        /// The body binds to a ResponseObject, the same envelope type the operations return.
        /// Callers post that envelope, not a comment object.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "SaveCommentByProduct/", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject SaveCommentByProduct(ResponseObject response);
        /// <summary>
        /// Page and page size arrive as path strings. Parsing, range checks and handling of zero or
        /// negative values are left to the implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "SearchCommentByProduct/{pIDProduct}/{pPage}/{pPageSize}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject SearchCommentByProduct(string pIDProduct, string pPage, string pPageSize);
        /// <summary>
        /// GET with only the product id in the path. Scoring results are returned inside
        /// ResponseObject.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetPunctuationValues/{pIDProduct}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetPunctuationValues(string pIDProduct);
        /// <summary>
        /// Both ids are required path segments. A request with only the product id does not match
        /// this template.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "validateAccessibilityToRate/{pIDProduct}/{pIDClient}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject validateAccessibilityToRate(string pIDProduct, string pIDClient);

        /// <summary>
        /// The SKU travels as a single path segment, so slashes in it must be encoded.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "ValidateProductAndAttributeBySKU/{pSku}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject ValidateProductAndAttributeBySKU(string pSku);
        // Impulse Sale Services 06-July-2022
        [OperationContract]
        [WebInvoke(UriTemplate = "InsertFlashSaleLog", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject InsertFlashSaleLog(RecommendedProductRequest request);

        /// <summary>
        /// Three required segments. Leaving out idCombo makes the template fail to match instead of
        /// widening the lookup.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetCombosFromDokka/{sku}/{carId}/{idCombo}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ResponseObject GetCombosFromDokka(string sku, string carId, string idCombo);

        #region Sale Mode 07-July-2022

        /// <summary>
        /// Paging values are strings taken from the path, like every other paged route in this
        /// contract.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetClientFavoriteProductsJSON/{idClient}/{page}/{pageSize}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetClientFavoriteProductsJSON(string idClient, string page, string pageSize);
        /// <summary>
        /// There is no client segment here. Featured items are paged by page and pageSize only.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetFeaturedProductsJSON/{page}/{pageSize}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetFeaturedProductsJSON(string page, string pageSize);
        /// <summary>
        /// This template has no trailing slash and no parameters, so the route must be requested
        /// exactly as "GetFlashSaleProductsJSON".
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetFlashSaleProductsJSON", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetFlashSaleProductsJSON();
        /// <summary>
        /// idCart is the only input and is bound from the path as text.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetImpulseProductsJSON/{idCart}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetImpulseProductsJSON(string idCart);
        /// <summary>
        /// The SKU path segment follows the same encoding rule as the other SKU routes.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetMoleculeJSON/{sku}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetMoleculeJSON(string sku);
        /// <summary>
        /// idCategory, page and pageSize are all required segments. There is no overload without
        /// paging.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetProductsByCategoryJSON/{idCategory}/{page}/{pageSize}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetProductsByCategoryJSON(string idCategory, string page, string pageSize);
        /// <summary>
        /// The POST body binds bare to SearchByLinkRequest, which lets a link travel in the body
        /// without the path-segment encoding limits.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetProductsByLinkJSON", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetProductsByLinkJSON(SearchByLinkRequest request);
        /// <summary>
        /// The body binds bare to PhoneticSearchRequest. GetProductsByPhoneticSearch above takes a
        /// different request type and returns the list unpaged; this route returns one page.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "PhoneticSearchJSON", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject PhoneticSearchJSON(PhoneticSearchRequest request);

        #endregion

        #region Exchange 25-July-2022
        /// <summary>
        /// Paged like the other JSON list routes. Both values are strings parsed by the
        /// implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetAllExchangeJSON/{page}/{pageSize}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetAllExchangeJSON(string page, string pageSize);
        /// <summary>
        /// The SKU list comes in the JSON body, not the path, so SKUs need no URL encoding here.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "LandingSearchBySKUsJSON", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject LandingSearchBySKUsJSON(BasicSearchRequest request);
        /// <summary>
        /// This uses POST with a bare TopProductsRequest body, even though it only reads data.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "GetTopProductsJSON", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        ResponseObject GetTopProductsJSON(TopProductsRequest request);
        #endregion

    }
}
