/*
 * Drives the product web service over HTTP through the shared Host helpers and checks exact SKU
 * lists, prices and result codes against the seeded database. Each fact builds operation paths
 * from the P prefix, sends GET or JSON POST requests, and reads either the whole response object
 * (IsValid, Messages, Parameters) or its payload. Facts that write data use random client ids or a
 * new SKU, which makes collisions with rows left by earlier runs unlikely. The static Cart id is
 * shared by the combo-related facts of one run, and SaleModeListings also drives Cart.svc through
 * checkout to move a product up the sales ranking.
 */
using Lanlanix.BLCart.Setting;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Xunit;
using static Lanlanix.Tests.BombaCartTests;
using static Lanlanix.Tests.CartTests;
using static Lanlanix.Tests.Host;

namespace Lanlanix.Tests
{
    // Product.svc against the seed data (db/seed.sql) and the Dokka stand-in (stubs/dokka-packs.json).
    public class ProductTests
    {
        /// <summary>
        /// Every operation name is appended to this prefix, so an operation that ends in its own
        /// slash yields paths such as "Product.svc/GetAllActiveProductSet/".
        /// </summary>
        const string P = "Product.svc/";
        /// <summary>
        /// Static, so every fact in the class sends the same GUID in a run, while each run gets a
        /// new one.
        /// </summary>
        static readonly string Cart = Guid.NewGuid().ToString();

        /// <summary>
        /// Reads the SKU field of each payload item through Names; Assert.Equal then compares the
        /// sequence in order, so the server's ordering is part of every expectation.
        /// </summary>
        static string[] Skus(JObject r)
        {
            return Names(r, "SKU");
        }

        /// <summary>
        /// Paged operations return an object rather than an array, and the page rows sit under
        /// Products; this projects their SKUs in row order.
        /// </summary>
        static string[] PageSkus(JObject r)
        {
            return Payload(r)["Products"].Select(p => (string)p["SKU"]).ToArray();
        }

        /// <summary>
        /// Checks both conditions, so a valid response that happens to carry the same code still
        /// fails.
        /// </summary>
        static void AssertCode(string code, JObject r)
        {
            Assert.False((bool)r["IsValid"]);
            Assert.Equal(code, Code(r));
        }

        [Fact]
        public void ProductListsFilterByCategoryShopAndDeliveryMethod()
        {
            // The order is the server's, not SKU order: 1006 and 1005 come before 1002.
            Assert.Equal(new[] { "1001", "1006", "1005", "1002", "1003", "1007", "1008", "1004" }, Skus(Get(P + "GetAllActiveProductsAndAttributes/")));
            // Path segments add filters one after another: category, then shop, then delivery
            // method.
            Assert.Equal(new[] { "1001", "1002", "1003", "1004" }, Skus(Get(P + "GetAllActiveProductByCategory/1")));
            var shop2 = Payload(Get(P + "GetAllActiveProductByCategory/11/2"));
            Assert.Equal(new[] { "1001", "1003" }, shop2.Select(p => (string)p["SKU"]));
            // With shop 2 the price of 1001 is 1250, while GetProductInfo without a shop gives
            // 1200, so the shop segment selects a shop-specific price.
            Assert.Equal(1250m, (decimal)shop2[0]["Price"]);
            Assert.Equal(new[] { "1001", "1002", "1003" }, Skus(Get(P + "GetAllActiveProductByCategory/11/1/2")));
            // Category 21 with shop 1 and delivery method 2 has no rows, which is expected as
            // INF0001.
            AssertCode("INF0001", Get(P + "GetAllActiveProductByCategory/21/1/2"));
        }

        [Fact]
        public void CategoryProductsFilteredBySize()
        {
            // Category 31 yields one product whose ProductAttributes hold the three size variants.
            var diapers = Payload(Get(P + "GetAllProductCatAttributeFiltered/31"));
            Assert.Equal(new[] { "100701", "100702", "100703" }, diapers.Single()["ProductAttributes"].Select(a => (string)a["SKU"]));
            // With shop 2 the middle variant costs 9600, where GetAttributesByIDProduct for
            // product 7, shop 1 gives 9400.
            Assert.Equal(9600m, (decimal)Payload(Get(P + "GetAllProductCatAttributeFiltered/31/2"))[0]["ProductAttributes"][1]["Price"]);
            // Category 11 does list products through GetAllActiveProductByCategory, yet this
            // operation answers INF0001 for it.
            AssertCode("INF0001", Get(P + "GetAllProductCatAttributeFiltered/11"));
        }

        [Fact]
        public void FullProductAndProductInfo()
        {
            Assert.Equal(1150m, (decimal)Payload(Get(P + "GetFullProduct/11/1/1/1"))["Price"]);
            var none = Get(P + "GetFullProduct/0/0/0/99");
            AssertCode("INF0001", none);
            // Here Parameters holds the literal text "null" rather than a JSON null token.
            Assert.Equal("null", (string)none["Parameters"]);
            Assert.Equal(1200m, (decimal)Payload(Get(P + "GetProductInfo/1"))[0]["Price"]);
            Assert.Equal(1250m, (decimal)Payload(Get(P + "GetProductInfo/1/2"))[0]["Price"]);
            AssertCode("INF0001", Get(P + "GetProductInfo/5/1/2"));
            // Product 7 has three TempAttributes; adding the segment 3 leaves nothing.
            Assert.Equal(3, Payload(Get(P + "GetProduct/7"))["TempAttributes"].Count());
            AssertCode("INF0001", Get(P + "GetProduct/7/3"));
        }

        [Fact]
        public void FullProductBySkuAddsTheDetailCombosWhenACartIsSent()
        {
            // Sending the CartId value is what fills Combos; the request below without it gets a
            // JSON null, not an empty array.
            var withCart = Payload(Get(P + "GetFullProductBySKU/0/0/0/1001", "CartId", Cart));
            Assert.Equal(new[] { "1", "2", "3" }, withCart["Combos"].Select(c => (string)c["IdPack"]));
            Assert.Equal(JTokenType.Null, Payload(Get(P + "GetFullProductBySKU/0/0/0/1001"))["Combos"].Type);
            // A variant SKU such as 100101 resolves to its parent product 1001.
            Assert.Equal("1001", (string)Payload(Get(P + "GetFullProductBySKU/0/0/0/100101"))["SKU"]);
            AssertCode("INF0001", Get(P + "GetFullProductBySKU/0/0/0/nope"));
        }

        [Fact]
        public void FullProductDetailBySku()
        {
            // A variant SKU returns the parent product's detail, with all three of its attributes.
            var detail = Payload(Get(P + "GetFullProductDetailBySKU/0/0/0/100701", "CartId", Cart));
            Assert.Equal("Pañales etapa 3", (string)detail["Name"]);
            Assert.Equal("Pequeñín", (string)detail["Brand"]);
            Assert.Equal(3m, (decimal)detail["Rating"]);
            Assert.Single(detail["Images"]);
            Assert.Single(detail["Steps"]);
            Assert.Equal(3, detail["ProductAttributes"].Count());
            AssertCode("INF0001", Get(P + "GetFullProductDetailBySKU/0/0/0/1009"));
        }

        [Fact]
        public void ImagesAttributesStepsAndLinks()
        {
            Assert.Equal(2, Payload(Get(P + "GetImagesByProduct/1")).Count());
            AssertCode("INF0001", Get(P + "GetImagesByProduct/5"));
            // Product 7 with segments 1/1 returns its variant prices in ascending order; changing
            // the last segment to 2 leaves nothing.
            Assert.Equal(new[] { 9000m, 9400m, 9900m }, Payload(Get(P + "GetAttributesByIDProduct/7/1/1")).Select(a => (decimal)a["Price"]));
            AssertCode("INF0001", Get(P + "GetAttributesByIDProduct/7/1/2"));
            Assert.Equal("Escoja la talla", (string)Payload(Get(P + "GetProductAttributesSteps/7"))[0]["Name"]);
            AssertCode("INF0001", Get(P + "GetProductAttributesSteps/2"));
            // The result sits in Parameters as comma-joined text: a variant gives all sibling
            // SKUs, a SKU without variants gives only itself.
            Assert.Equal("100701,100702,100703", (string)Get(P + "GetProductAttributesSku/100702")["Parameters"]);
            Assert.Equal("1004", (string)Get(P + "GetProductAttributesSku/1004")["Parameters"]);
            AssertCode("PRODNOTFOUND0001", Get(P + "GetProductAttributesSku/nope"));
            Assert.Equal("1002", (string)Payload(Get(P + "GetLinkedProducts/1")).Single()["Product"]["SKU"]);
            AssertCode("INF0001", Get(P + "GetLinkedProducts/2"));
        }

        [Fact]
        public void NamesAndValidationBySku()
        {
            // Three SKUs go in and two names come back: the unknown one is left out rather than
            // failing the call, and the variant's name carries its attribute value.
            var names = Payload(PostJson(P + "GetProductsNameBySKU/", "[\"100702\",\"1004\",\"nope\"]"));
            Assert.Equal(new[] { "Pañales etapa 3 M", "Vitamina C 1000 mg" }, names.Select(n => (string)n["Name"]));
            var variant = Payload(Get(P + "ValidateProductAndAttributeBySKU/100702"));
            Assert.Equal("M", (string)variant["AttributeValue"]);
            Assert.Equal(9500m, (decimal)variant["Price"]);
            AssertCode("SKUNOTF0001", Get(P + "ValidateProductAndAttributeBySKU/nope"));
            // 1009 is answered with a different code than the unknown SKU above.
            AssertCode("ERRORSKU0001", Get(P + "ValidateProductAndAttributeBySKU/1009"));
            // A link text resolves to the product id; the unknown-link case checks only the code,
            // not IsValid.
            Assert.Equal(7, (int)Payload(Get(P + "ValidateProductByLink/panales-etapa-3"))["IDProduct"]);
            Assert.Equal("INF0001", Code(Get(P + "ValidateProductByLink/no-such-link")));
        }

        [Fact]
        public void Searches()
        {
            // A misspelled argument still matches, which shows the search compares by sound rather
            // than exact text.
            Assert.Equal(new[] { "1001", "1002" }, Skus(PostJson(P + "GetProductsByPhoneticSearch", "{\"Argument\":\"asetaminofen\",\"IDProductCategory\":0}")));
            Assert.Equal(new[] { "1007" }, Skus(PostJson(P + "GetProductsByPhoneticSearch", "{\"Argument\":\"panales\",\"IDProductCategory\":3}")));
            Assert.Equal(new[] { "1004" }, Skus(Get(P + "GetProductsByArgument/vitamina")));
            AssertCode("PRODNOTFOUND0001", Get(P + "GetProductsByArgument/zzz"));
            Assert.Equal(new[] { "1003" }, PageSkus(PostJson(P + "PhoneticSearchJSON", "{\"Argument\":\"ibuprofeno\",\"IdProductCategory\":11,\"Page\":1,\"PageSize\":10}")));
            // IDType selects which relation is followed from 1001: type 2 gives 1003 then 1002,
            // type 3 gives 1004.
            Assert.Equal(new[] { "1003", "1002" }, PageSkus(PostJson(P + "GetProductsByLinkJSON", "{\"Argument\":\"1001\",\"IDType\":2,\"Page\":1,\"PageSize\":10}")));
            Assert.Equal(new[] { "1004" }, PageSkus(PostJson(P + "GetProductsByLinkJSON", "{\"Argument\":\"1001\",\"IDType\":3,\"Page\":1,\"PageSize\":10}")));
            // Two SKUs with a page size of 1: page 2 holds the second row, 1001, while TotalRows
            // counts both rows, not just the page.
            var landing = PostJson(P + "LandingSearchBySKUsJSON", "{\"Argument\":\"1008,1001\",\"Page\":2,\"PageSize\":1}");
            Assert.Equal(new[] { "1001" }, PageSkus(landing));
            Assert.Equal(2, (int)Payload(landing)["TotalRows"]);
        }

        [Fact]
        public void RecentSearchesOfAClientBehindItsToken()
        {
            // A random client is expected to have no saved searches, so the Single check below
            // sees only this fact's row.
            int client = new Random().Next(1000, 100000);
            Assert.True((bool)Payload(PostJson(P + "SaveRecentSearch", "{\"Argument\":\"ibuprofeno\",\"IDClient\":" + client + "}")));
            // A body without Argument saves nothing and is answered with INF0001.
            AssertCode("INF0001", PostJson(P + "SaveRecentSearch", "{\"IDClient\":" + client + "}"));
            // The token is generated from the client id as text; this same body is sent again at
            // the end after inactivation.
            string body = "{\"IdClient\":" + client + ",\"Top\":5,\"UserToken\":\"" + Encryption.GenerateToken(client.ToString()) + "\"}";
            var searches = Payload(PostJson(P + "GetClientRecentSearch", body));
            Assert.Equal("ibuprofeno", (string)searches.Single()["Argument"]);
            string otherToken = Encryption.GenerateToken((client + 1).ToString());
            // A well-formed token for client+1 is rejected, so a token only opens its own client's
            // searches.
            AssertCode("TOKEN0001", PostJson(P + "GetClientRecentSearch", "{\"IdClient\":" + client + ",\"Top\":5,\"UserToken\":\"" + otherToken + "\"}"));
            AssertCode("TOKEN0001", Get(P + "InactivateAllClientRecentSearches/" + client, "Source", "APP", "UserToken", otherToken));
            // Source APP without a token gives TOKEN0003, and a non-numeric client id gives
            // TOKEN0004 even without headers.
            AssertCode("TOKEN0003", Get(P + "InactivateAllClientRecentSearches/" + client, "Source", "APP"));
            AssertCode("TOKEN0004", Get(P + "InactivateAllClientRecentSearches/x"));
            Assert.True((bool)Get(P + "InactivateAllClientRecentSearches/" + client, TokenOf(client))["IsValid"]);
            // After inactivation the same request that found the search now finds nothing.
            AssertCode("INF0001", PostJson(P + "GetClientRecentSearch", body));
        }

        [Fact]
        public void InactivateOneRecentSearch()
        {
            // This range is disjoint from the one in RecentSearchesOfAClientBehindItsToken, so the
            // two facts never pick the same client.
            int client = new Random().Next(100000, 200000);
            PostJson(P + "SaveRecentSearch", "{\"Argument\":\"champu\",\"IDClient\":" + client + "}");
            // Top 0 still returns the saved search, which the next line reads by index.
            string body = "{\"IdClient\":" + client + ",\"Top\":0,\"UserToken\":\"" + Encryption.GenerateToken(client.ToString()) + "\"}";
            int id = (int)Payload(PostJson(P + "GetClientRecentSearch", body))[0]["IDRecentSearch"];
            // Another client's token yields a false payload rather than a token error code.
            Assert.False((bool)Payload(Get(P + "InactivateClientRecentSearchByID/" + id, TokenOf(client + 1))));
            Assert.True((bool)Payload(Get(P + "InactivateClientRecentSearchByID/" + id, TokenOf(client))));
            // The second call for the same id returns false because the search is already
            // inactive.
            Assert.False((bool)Payload(Get(P + "InactivateClientRecentSearchByID/" + id, TokenOf(client))));
        }

        [Fact]
        public void Categories()
        {
            Assert.Equal(new[] { "Medicamentos", "Cuidado personal", "Bebé" }, Names(Get(P + "GetActiveCategoriesByIDProductCategoryParent/0")));
            // Category 12 has no children and is answered with INF0001.
            AssertCode("INF0001", Get(P + "GetActiveCategoriesByIDProductCategoryParent/12"));
            // Parent 0 with the extra segments returns two roots, the first carrying its child
            // categories.
            var tree = Payload(Get(P + "GetCategoriesAndChildsByParentId/0/1/2"));
            Assert.Equal(new[] { "Analgésicos", "Vitaminas" }, tree[0]["Childs"].Select(c => (string)c["Name"]));
            Assert.Equal(2, tree.Count());
            Assert.Equal("Pañales y toallitas", (string)Payload(Get(P + "GetCategoryInfo/31"))["Name"]);
            // The landing list has only two of the three root categories listed above.
            var landing = Payload(Get(P + "GetCategoriesLandingByIDProductCategoryParent/0"));
            Assert.Equal(new[] { "Medicamentos", "Cuidado personal" }, landing.Select(c => (string)c["Name"]));
            var sales = landing[0]["Products"].Select(p => (int)p["Sales"]).ToList();
            // Compares the Sales values with a descending copy of themselves, so the check holds
            // for any seed numbers as long as they come back sorted high to low.
            Assert.Equal(sales.OrderByDescending(s => s), sales);
            AssertCode("INF0001", Get(P + "GetCategoriesLandingByIDProductCategoryParent/3"));
        }

        [Fact]
        public void ProductSetsAndLookups()
        {
            Assert.Equal(new[] { "Botiquín" }, Names(Get(P + "GetAllActiveProductSet/")));
            Assert.Equal(new[] { "1001", "1002", "1003", "1004" }, Skus(Get(P + "GetProductSetProducts/1")));
            // The extra segment narrows set 1 from four products to 1002 and 1004.
            Assert.Equal(new[] { "1002", "1004" }, Skus(Get(P + "GetProductSetProducts/1/3")));
            AssertCode("PRSVAL0001", Get(P + "GetProductSetProducts/2"));
            Assert.Equal(new[] { "Azul", "Rosado" }, Names(Get(P + "GetAllActiveColors/")));
            // Gris is not among the active colors, yet it is still returned by its id.
            Assert.Equal("Gris", (string)Payload(Get(P + "GetColorByID/3"))["Name"]);
            AssertCode("INF0001", Get(P + "GetColorByID/99"));
            // Brands come back in alphabetical order.
            Assert.Equal(new[] { "Bienestar", "Farmalab", "Pequeñín", "Sonrisa" }, Names(Get(P + "GetAllProductBrands/")));
            Assert.Equal("Pequeñín", (string)Payload(Get(P + "GetProductBrandByID/3"))["Name"]);
            Assert.Equal(3, Payload(Get(P + "GetAllProductTypes/")).Count());
        }

        [Fact]
        public void SynchronizeProductsInsertsThenUpdates()
        {
            // An 8-character GUID slice after "S" makes a new SKU each run, so the first sync
            // always inserts.
            string sku = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The batch is handled per item: the first row is inserted while the row with an empty
            // SKU gets SYNC0001, and neither result stops the other.
            var results = Payload(PostJson(P + "SynchronizeProducts/", "[{\"SKU\":\"" + sku + "\",\"Name\":\"Gel\",\"BasePrice\":1000,\"Taxes\":13,\"Status\":\"IN\"},{\"SKU\":\"\",\"BasePrice\":1,\"Taxes\":1,\"Status\":\"AC\"}]"));
            Assert.True((bool)results[0]["IsInsert"]);
            Assert.Equal("SYNC0001", (string)results[1]["Message"]);
            // Status "XX" is refused with SYNC0003, while "IN" and "AC" are accepted.
            var update = Payload(PostJson(P + "SynchronizeProducts/", "[{\"SKU\":\"" + sku + "\",\"Name\":\"Gel antibacterial\",\"BasePrice\":1100,\"Taxes\":13,\"Status\":\"XX\"}]"));
            Assert.Equal("SYNC0003", (string)update[0]["Message"]);
            update = Payload(PostJson(P + "SynchronizeProducts/", "[{\"SKU\":\"" + sku + "\",\"Name\":\"Gel antibacterial\",\"BasePrice\":1100,\"Taxes\":13,\"Status\":\"IN\"}]"));
            // The same SKU a second time is an update, and the new name shows up through
            // GetProductsNameBySKU.
            Assert.False((bool)update[0]["IsInsert"]);
            Assert.Equal("Gel antibacterial", (string)Payload(PostJson(P + "GetProductsNameBySKU/", "[\"" + sku + "\"]"))[0]["Name"]);
            // An empty array gives NOTS0001.
            AssertCode("NOTS0001", PostJson(P + "SynchronizeProducts/", "[]"));
        }

        [Fact]
        public void InsertDatalakeRow()
        {
            Assert.True((bool)Payload(PostJson(P + "InsertDatalakeCartProductEcommerce", "{\"SKU\":\"1001\",\"Quantity\":2,\"Price\":2300,\"EventType\":\"add\"}")));
            // A row without SKU, price or event type is answered with INF0001.
            AssertCode("INF0001", PostJson(P + "InsertDatalakeCartProductEcommerce", "{\"Quantity\":1}"));
        }

        [Fact]
        public void CommentsAndRatings()
        {
            int client = new Random().Next(1000, 100000);
            // Parameters is itself a JSON string holding escaped JSON, so the product, client,
            // score and comment are nested one level inside the request body.
            string comment = "{\"Parameters\":\"{\\\"IDProduct\\\":3,\\\"IDClient\\\":" + client + ",\\\"Punctuation\\\":4,\\\"Comment\\\":\\\"Bueno\\\"}\",\"ProgId\":\"test\",\"UserId\":\"test\"}";
            // A client that has not commented on product 3 may rate it; after the first save the
            // same check turns false.
            Assert.True((bool)Get(P + "validateAccessibilityToRate/3/" + client)["IsValid"]);
            var saved = PostJson(P + "SaveCommentByProduct/", comment);
            Assert.Equal("OK0001", Code(saved));
            Assert.True((int)Payload(saved)["IDCommentByProduct"] > 0);
            // A second comment by the same client on the same product is refused with COMVAL0005.
            Assert.Equal("COMVAL0005", Code(PostJson(P + "SaveCommentByProduct/", comment)));
            Assert.False((bool)Get(P + "validateAccessibilityToRate/3/" + client)["IsValid"]);
            var invalid = PostJson(P + "SaveCommentByProduct/", "{\"Parameters\":\"{\\\"IDProduct\\\":9,\\\"IDClient\\\":0,\\\"Punctuation\\\":9,\\\"Comment\\\":\\\"\\\"}\"}");
            // One invalid request reports all four validation codes together in Messages, in this
            // order.
            Assert.Equal(new[] { "COMVAL0001", "COMVAL0002", "COMVAL0003", "COMVAL0004" }, invalid["Messages"].Select(m => (string)m));
            // Comments of product 1: page 1 of size 10 holds both, and page 2 of size 1 holds only
            // the second.
            Assert.Equal(new[] { "Luis", "Ana" }, Names(Get(P + "SearchCommentByProduct/1/1/10"), "ClientName"));
            Assert.Equal(new[] { "Ana" }, Names(Get(P + "SearchCommentByProduct/1/2/1"), "ClientName"));
            // Two ratings split evenly give 50 percent each.
            Assert.Equal(new[] { 50m, 50m }, Payload(Get(P + "GetPunctuationValues/1")).Select(v => (decimal)v["Percentage"]));
            AssertCode("INF0001", Get(P + "GetPunctuationValues/5"));
        }

        [Fact]
        public void CombosFromDokkaAreValidated()
        {
            // With 0 as the last segment, 1001 gets packs 1 and 2 here, while GetFullProductBySKU
            // with a cart listed packs 1 to 3.
            Assert.Equal(new[] { "1", "2" }, Names(Get(P + "GetCombosFromDokka/1001/" + Cart + "/0"), "IdPack"));
            // With 2 as the last segment, pack 2 is among the results and carries its product.
            var pack = Payload(Get(P + "GetCombosFromDokka/1001/" + Cart + "/2")).Single(c => (string)c["IdPack"] == "2");
            Assert.Equal("Vitamina C 1000 mg", (string)pack["Product"]["Name"]);
            Assert.Equal(new[] { "4" }, Names(Get(P + "GetCombosFromDokka/1007/" + Cart + "/0"), "IdPack"));
            AssertCode("INF0001", Get(P + "GetCombosFromDokka/9999/" + Cart + "/0"));
            // A non-numeric last segment gives ERRCOM0001; only the code is checked.
            Assert.Equal("ERRCOM0001", Code(Get(P + "GetCombosFromDokka/1001/" + Cart + "/uno")));
        }

        [Fact]
        public void FlashSaleLog()
        {
            // 1004 is among the flash sale products listed in SaleModeListings and is logged; 1001
            // is not and gets INF0001.
            Assert.Equal("OK0001", Code(PostJson(P + "InsertFlashSaleLog", "{\"Argument\":\"1004\"}")));
            AssertCode("INF0001", PostJson(P + "InsertFlashSaleLog", "{\"Argument\":\"1001\"}"));
            AssertCode("SKUNOTF0001", PostJson(P + "InsertFlashSaleLog", "{\"Argument\":\"nope\"}"));
        }

        [Fact]
        public void ClientFavoriteProductsPage()
        {
            // TokenOf(1) supplies the header pair for client 1; the last request sends the same
            // pair by hand and must give the same page.
            Assert.Equal(new[] { "1001", "1007" }, PageSkus(Get(P + "GetClientFavoriteProductsJSON/1/1/10", TokenOf(1))));
            AssertCode("TOKEN0003", Get(P + "GetClientFavoriteProductsJSON/1/1/10", "source", "WEB"));
            // Each path segment is checked on its own with its own code: client id TOKEN0004, page
            // PROLIST0001, page size PROLIST0002.
            AssertCode("TOKEN0004", Get(P + "GetClientFavoriteProductsJSON/x/1/10"));
            AssertCode("PROLIST0001", Get(P + "GetClientFavoriteProductsJSON/1/x/10"));
            AssertCode("PROLIST0002", Get(P + "GetClientFavoriteProductsJSON/1/1/x"));
            AssertCode("TOKEN0001", Get(P + "GetClientFavoriteProductsJSON/1/1/10", "source", "APP", "usertoken", "not-a-token"));
            Assert.Equal(new[] { "1001", "1007" }, PageSkus(Get(P + "GetClientFavoriteProductsJSON/1/1/10", "source", "APP", "usertoken", Encryption.GenerateToken("1"))));
        }

        [Fact]
        public void SaleModeListings()
        {
            // Page 1 of size 2 from three featured rows; page 3 would start past row 4, so it is
            // empty and gives INF0001.
            var featured = Get(P + "GetFeaturedProductsJSON/1/2");
            Assert.Equal(new[] { "1001", "1005" }, PageSkus(featured));
            Assert.Equal(3, (int)Payload(featured)["TotalRows"]);
            AssertCode("INF0001", Get(P + "GetFeaturedProductsJSON/3/2"));
            Assert.Equal(new[] { "1002", "1004" }, Skus(Get(P + "GetFlashSaleProductsJSON")));
            // A new cart built by NewCart(0, "1008", 1) is passed by its id in the path.
            Assert.Equal(new[] { "1001", "1003" }, Skus(Get(P + "GetImpulseProductsJSON/" + NewCart(0, "1008", 1))));
            AssertCode("PROLIST0003", Get(P + "GetImpulseProductsJSON/x"));
            Assert.Equal(new[] { "1002" }, Skus(Get(P + "GetMoleculeJSON/1001")));
            AssertCode("INF0001", Get(P + "GetMoleculeJSON/1005"));
            Assert.Equal(new[] { "1007", "1008" }, PageSkus(Get(P + "GetProductsByCategoryJSON/31/1/10")));
            AssertCode("PROLIST0004", Get(P + "GetProductsByCategoryJSON/x/1/10"));
            Assert.Equal(new[] { "1006", "1003" }, PageSkus(Get(P + "GetAllExchangeJSON/1/10")));
            Assert.Equal("1004", Skus(PostJson(P + "GetTopProductsJSON", "{\"ReportType\":1}"))[0]);
            // Sales are the units of processed purchases: buying 1002 through Cart.svc moves it up
            string bySales = "{\"ReportType\":2,\"Tags\":[\"dolor\"]}";
            // Rank of 1002 before the purchase; it must be at least 1 for the strictly lower rank
            // checked at the end to be possible.
            int before = Array.IndexOf(Skus(PostJson(P + "GetTopProductsJSON", bySales)), "1002");
            // Address and payment are attached before checkout; only the checkout result is
            // asserted.
            var bought = NewCart(1, "1002", 12);
            Call("Cart.svc/", "AddAddressToCart", new { IdCart = bought, Address = new { IdDeliveryMethod = 2, IdShop = 1 } });
            Call("Cart.svc/", "AddPaymentMethodToCart", new { IdCart = bought, PaymentMethod = new { IDPaymentMethod = 1 } });
            Assert.True((bool)Call("Cart.svc/", "CartCheckout", new { IdCart = bought, PaymentExtraInfo = Card(Approved) })["IsValid"]);
            // The purchase of 12 units must move 1002 strictly up in the sales ranking.
            Assert.True(Array.IndexOf(Skus(PostJson(P + "GetTopProductsJSON", bySales)), "1002") < before);
        }

        [Fact]
        public void DummiesReturnTheirTypes()
        {
            // Only the HTTP status is checked, not the body.
            Assert.True(Post(P + "getDummyProduct", "{}").IsSuccessStatusCode);
            Assert.True(Post(P + "getDummyPunctuationValueResult", "{}").IsSuccessStatusCode);
        }
    }
}
