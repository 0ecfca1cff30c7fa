/*
 * Drives the Prilevo.svc operations over HTTP through the Host helpers and the Call, NewCart and
 * Card members of the other test classes, then checks each reply's IsValid flag, its first message
 * code or its payload. Most tests build fresh carts, for clients 1 and 2, and pass them from
 * operation to operation, so the order of calls inside a test is part of what it checks. Shop
 * codes, stock counts, discounts and rule counts are asserted as fixed values, so the tests depend
 * on the data the services hold.
 */
using Lanlanix.BLCart.Setting;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using static Lanlanix.Tests.BombaCartTests;
using static Lanlanix.Tests.CartTests;
using static Lanlanix.Tests.Host;

namespace Lanlanix.Tests
{
    // Prilevo.svc, the twin of BombaCart.svc over Lanlanix.BLPrilevo, with the miles provider stand-in.
    public class PrilevoTests
    {
        const string P = "Prilevo.svc/";

        /// <summary>
        /// The operation string goes to Call as written, which is why some callers end it with a
        /// slash and others do not.
        /// </summary>
        static JObject Prilevo(string operation, object body)
        {
            return Call(P, operation, body);
        }

        /// <summary>
        /// Builds a cart holding one unit of the SKU, adds an address with delivery method 2 and
        /// shop 1, and adds payment method 1 through Cart.svc. Only the address step is asserted.
        /// The checkout tests start from the returned cart id.
        /// </summary>
        static Guid ReadyCart(int client, string sku)
        {
            var cart = NewCart(client, sku, 1);
            Assert.True((bool)Prilevo("AddAddressToCart/", new { IdCart = cart, Address = new { IdDeliveryMethod = 2, IdShop = 1 } })["IsValid"]);
            Call("Cart.svc/", "AddPaymentMethodToCart", new { IdCart = cart, PaymentMethod = new { IDPaymentMethod = 1 } });
            return cart;
        }

        // The miles payload as the client sends it: AES under the SHA-256 of CredictKey, initialisation vector first
        static string Miles(string payload)
        {
            // Aes.Create gives CBC with PKCS7 padding and a fresh random IV for each instance. For
            // the 11-byte payload "50688880001", padding makes one 16-byte block, the IV adds 16
            // more, and the 32 bytes become 44 Base64 characters.
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                // Hashing the configured text gives a 32-byte key of any length of CredictKey, so
                // AES-256 is selected.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["CredictKey"]));
                byte[] plain = Encoding.UTF8.GetBytes(payload);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                // With the IV in front, the receiver can split off the first 16 bytes before it
                // decrypts.
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }

        /// <summary>
        /// Only the first message is compared, so any further messages in the reply are ignored.
        /// </summary>
        static void AssertCode(string code, JObject r)
        {
            Assert.False((bool)r["IsValid"]);
            Assert.Equal(code, Code(r));
        }

        [Fact]
        public void CheckoutAndConfirmations()
        {
            var paid = Prilevo("CartCheckout/", new { IdCart = ReadyCart(1, "1003"), IdClient = 1, PaymentExtraInfo = Card(Approved) });
            Assert.True((bool)paid["IsValid"]);
            // The Preorder payload carries the OrderId, which OrderConfirm receives inside the
            // card data. Each confirmation path gets its own cart and SKU.
            var preorder = Payload(Call("Cart.svc/", "Preorder", new { IdCart = ReadyCart(1, "1005"), IdClient = 1, PaymentExtraInfo = Card(Approved) }));
            Assert.True((bool)Prilevo("OrderConfirm/", new { IdClient = 1, PaymentExtraInfo = Card(Approved, (string)preorder["OrderId"]) })["IsValid"]);
            // The declined card makes the FAC confirmation, keyed by the order id inside the 3-D
            // Secure response, answer CHKERR0001.
            var fac = Payload(Call("Cart.svc/", "PreorderFAC", new { IdCart = ReadyCart(1, "1006"), IdClient = 1, PaymentExtraInfo = Card(Declined) }));
            Assert.Equal("CHKERR0001", Code(Prilevo("OrderConfirmFAC/", new { IdClient = 1, UseFAC = true, FACRedirect3DSecureResponse = new { OrderID = (string)fac["OrderId"] } })));
            var tranz = Payload(Call("Cart.svc/", "PreorderPowerTranz", new { IdCart = ReadyCart(1, "1008"), IdClient = 1, PaymentExtraInfo = Card(Approved) }));
            Assert.True((bool)Prilevo("OrderConfirmPowerTranz/", new { IdClient = 1, PaymentExtraInfo = Card(Approved, (string)tranz["OrderId"]) })["IsValid"]);
        }

        [Fact]
        public void MilesCheckout()
        {
            // The same cart is reused for every attempt, so the rejected calls must come first and
            // leave it unpaid. The paid call is last.
            var cart = ReadyCart(1, "1001");
            AssertCode("LFMCART001", Prilevo("MilesPaymentCheckout/", new { IdCart = cart, IdClient = 1 }));
            // The payloads are comma-separated fields: one field here, three in the calls below,
            // so each rejection code comes from a different shape or value.
            AssertCode("LFMCART002", Prilevo("MilesPaymentCheckout/", new { IdCart = cart, IdClient = 1, PaymentExtraInfo = Miles("50688880001") }));
            AssertCode("LFMCART003", Prilevo("MilesPaymentCheckout/", new { IdCart = cart, IdClient = 1, PaymentExtraInfo = Miles("50688880002,654321,100") }));
            // Unlike AssertCode, this checks only the code and not the IsValid flag.
            Assert.Equal("LFMCART004", Code(Prilevo("MilesPaymentCheckout/", new { IdCart = cart, IdClient = 1, PaymentExtraInfo = Miles("50688880001,000000,50000") })));
            var paid = Prilevo("MilesPaymentCheckout/", new { IdCart = cart, IdClient = 1, PaymentExtraInfo = Miles("50688880001,123456,50000") });
            Assert.True((bool)paid["IsValid"]);
            // After payment the cart reports CartStatus 2.
            Assert.Equal(2, (int)Payload(paid)["CartStatus"]);
        }

        [Fact]
        public void ClientRegistration()
        {
            // Eight hex characters from an "N"-formatted GUID make a new address on each run, so
            // registration does not clash with earlier runs.
            string email = "prilevo" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            // This body has no Identification and no Coupon, unlike the encrypted one below.
            Assert.Equal("CLIVAL0003", Code(Prilevo("SaveClient/", new { Parameters = "{\"Name\":\"Ana\",\"LastName\":\"Paz\",\"Email\":\"" + email + "\",\"Password\":\"x\"}" })));
            string client = "{\"Name\":\"Ana\",\"LastName\":\"Paz\",\"Email\":\"" + email + "\",\"Identification\":\"109870654\",\"Password\":\"x\",\"Coupon\":\"REGALO5000\"}";
            Assert.Equal("OK0001", Code(Prilevo("SaveEncryptedClientCoupon/", new { Parameters = Encryption.EncryptData(client) })));
            // The same encrypted client sent a second time, after the coupon registration
            // succeeded, gets CLIVAL0005, so these two calls must stay in this order.
            Assert.Equal("CLIVAL0005", Code(Prilevo("SaveEncryptedClient/", new { Parameters = Encryption.EncryptData(client) })));
        }

        [Fact]
        public void InventoryStoresEachDistanceWithItsShop()
        {
            var cart = NewCart(2, "1004", 1).ToString();
            var lines = Payload(Prilevo("GetProductsInventory/", new { Skus = "1004", Quantities = "1", IDCart = cart, IDShop = 0, IDAddress = 2, IDDeliveryMethod = 2 }));
            var details = lines[0]["InventoryDetailList"];
            // Shops come back in this order, and the distance check below ties it to ascending
            // distance.
            Assert.Equal(new[] { "SJ01", "HE01", "AL01" }, details.Select(d => (string)d["ShopCode"]));
            Assert.True((int)details[0]["Distance"] < (int)details[1]["Distance"]);
            // Delivery method 1 with quantity 5, taken from ProductsJson, narrows the list to two
            // shops.
            var json = Payload(Prilevo("GetProductInventoryJSON/", new { Skus = "1004", IDCart = cart, IDAddress = 2, IDDeliveryMethod = 1,
                ProductsJson = "[{\"LocalCartProductId\":3,\"Sku\":\"1004\",\"Quantity\":5}]" }));
            Assert.Equal(new[] { "HE01", "SJ01" }, json[0]["InventoryDetailList"].Select(d => (string)d["ShopCode"]));
            var all = Payload(Prilevo("GetProductsInventoryWithoutInventory/", new { Skus = "1004", Quantities = "100", IDCart = cart }));
            Assert.Equal(3, all[0]["InventoryDetailList"].Count());
            // IDShop 3 limits the list to the one shop AL01.
            var alajuela = Payload(Prilevo("GetProductsInventoryWithoutInventory/", new { Skus = "1004", Quantities = "100", IDCart = cart, IDShop = 3 }));
            Assert.Equal(new[] { "AL01" }, alajuela[0]["InventoryDetailList"].Select(d => (string)d["ShopCode"]));
            Assert.True((bool)Payload(Prilevo("AddDeletedProductCartWithoutInventory/", new { IDCart = cart, Sku = "1004", Quantity = 100 })));
            // The stock per shop is 8, 2 and 50, a total of 60, below the 100 units asked for in
            // the calls above.
            Assert.Equal(new[] { 8, 2, 50 }, Payload(Get(P + "GetProductInventory/1004")).Select(s => (int)s["UnitsQuantity"]));
            // An unknown shop code and an unknown SKU give different codes, INF0003 and INF0004.
            AssertCode("INF0003", Get(P + "GetProductInventoryBySkuAndShop/1001/XX99"));
            AssertCode("INF0004", Get(P + "GetProductInventoryBySkuAndShop/9999/SJ01"));
        }

        [Fact]
        public void ExchangesAndRules()
        {
            string rows = "[{\"Laboratorio\":\"Farmalab\",\"Codigo\":\"CJ-400\",\"Descripcion\":\"Ibuprofeno 2x1\",\"Mensaje cliente\":\"Lleve 2\",\"FechaInicio\":\"2026-01-01\",\"FechaFinal\":\"2027-01-31\",\"Escenario\":\"1\"}]";
            // The body is a JSON string literal holding the Base64 of the rows, so the text is
            // wrapped in quotes by hand.
            string loaded = Post(P + "GetExchanges", "\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes(rows)) + "\"").Content.ReadAsStringAsync().Result;
            // The reply is matched as raw text on the closing Parameters element rather than
            // parsed with JObject.
            Assert.Contains(">true</Parameters>", loaded);
            Assert.Equal("OK0001", Code(Get(P + "TestExchange")));
            Assert.Equal(2, Payload(Get(P + "GetRedemptionRules/1001")).Count());
            AssertCode("INF0001", Get(P + "GetRedemptionRules/1008"));
        }

        [Fact]
        public void AfterSaleAndSurveys()
        {
            var cart = ReadyCart(2, "1007");
            // The purchase id from this checkout feeds the send, cancel and rating calls that
            // follow.
            long purchase = (long)Payload(Prilevo("CartCheckout/", new { IdCart = cart, IdClient = 2, PaymentExtraInfo = Card(Approved) }))["IDPurchase"];
            // GetText returns the bare body, which is parsed as a boolean; an unknown purchase
            // gives false.
            Assert.True(bool.Parse(GetText(P + "SendToPrilevoWCF/" + purchase)));
            Assert.False(bool.Parse(GetText(P + "SendToPrilevoWCF/999999")));
            Assert.Equal("true", GetText(P + "SendToPrilevo"));
            Assert.Equal("OK0001", Code(Get(P + "CancelPurchase/" + purchase + "/2")));
            // Cancelling the same purchase a second time is refused, so this has to follow the
            // successful cancel.
            AssertCode("NOTCPS001", Get(P + "CancelPurchase/" + purchase + "/2"));
            Assert.True((bool)Payload(Prilevo("SaveSatisfactionSurvey/", new { IDClient = 2, Score = 4 })));
            Assert.True((bool)Payload(Prilevo("SavePurchaseRating/", new { IDPurchase = purchase, IDClient = 2, Rating = 5 })));
            // Sequence equality means the score of -1 must produce exactly one message.
            Assert.Equal(new[] { "NPSVAL0002" }, Prilevo("SaveNPS/", new { IDClient = 2, Score = -1 })["Messages"].Select(m => (string)m));
            Assert.True((bool)Payload(Prilevo("SaveNPS/", new { IDClient = 2, Score = 10 })));
            Assert.True((bool)Payload(Prilevo("SaveSatisfactionPurchaseSurvey/", new { IDPurchase = purchase, IDClient = 2, Answers = new[] { new { IDSurveyQuestion = 2, Score = 3 } } })));
        }

        [Fact]
        public void ProductsAndRecommendations()
        {
            Assert.Equal(new[] { "1007", "1008" }, Names(Get(P + "GetAllReducedProductsByFilter/31/0/0/0"), "SKU"));
            // The non-ASCII argument goes through as UTF-8 JSON and matches the same two SKUs as
            // the filter route above.
            Assert.Equal(new[] { "1007", "1008" }, Names(Prilevo("GetAllActiveReducedProductByCategoryAndBrand", new { Argument = "pequeñín", IDProductCategory = 3, IdShop = 0, IdDeliveryMethod = 0 }), "SKU"));
            Assert.Equal(new[] { "1003" }, Names(Prilevo("GetProductsByPhoneticSearchAPIS", new { Argument = "ibuprofeno", IDProductCategory = 0 }), "SKU"));
            Assert.Equal(new[] { "1008", "1006" }, Names(Prilevo("GetRecommendedProductsBySku", new { Argument = "1007" }), "SKU"));
            Assert.Equal(new[] { "1007" }, Names(Prilevo("GetRecommendedProductsByIDCart", new { Argument = NewCart(0, "1008", 1).ToString() }), "SKU"));
            // A random cart id has no recommendations and gives INF0001.
            Assert.Equal("INF0001", Code(Prilevo("GetRecommendedProductsByIDCart", new { Argument = Guid.NewGuid().ToString() })));
            Assert.Equal("OK0001", Code(Prilevo("InsertRecommendedProductLog", new { Argument = "1007" })));
        }

        [Fact]
        public void CartSummariesCouponsAndDiscounts()
        {
            var cart = NewCart(2, "1004", 2);
            // Contains is used because the summary may carry other messages besides CARTVAL0002.
            Assert.Contains("CARTVAL0002", Prilevo("GetCartSummary", new { IdCart = cart })["Messages"].Select(m => (string)m));
            Assert.Equal(2, (int)Payload(Prilevo("GetProductsSummary", new { IdCart = cart })).Single()["Quantity"]);
            foreach (var operation in new[] { "GetCartSummary", "GetProductsSummary", "GetLightCartSummary" })
                AssertCode("CARVAL0001", Prilevo(operation, new { IdCart = Guid.NewGuid() }));
            // The GET and POST validations read Code from the payload, not from Messages. The POST
            // call follows the GET one on the same cart and coupon and expects a different code.
            Assert.Equal("CPNOK0001", (string)Payload(Get(P + "ValidateAddGiftCertificateCuponToCart/" + cart + "/REGALO5000/1004/4/0/2"))["Code"]);
            Assert.Equal("CPNVAL0004", (string)Payload(Prilevo("ValidateAddGiftCertificateCuponToCartPOST", new { IDCart = cart, Coupon = "REGALO5000", SKU = "1004", IDProduct = 4, Quantity = 2 }))["Code"]);
            Assert.Equal("DKDISCOK0001", Code(Get(P + "ApplyCouponsFromDokka/" + cart)));
            // The external discount is 840 once the coupons are applied. Turning the senior
            // discount request off brings it back to 0, so these steps must run in this order.
            Assert.Equal(840m, (decimal)Payload(Prilevo("GetLightCartSummary", new { IdCart = cart }))["PurchaseInfo"]["ExternalDiscount"]);
            Assert.Equal("OK0001", Code(Get(P + "SetSeniorDiscountRequest/" + cart + "/False")));
            Assert.Equal(0m, (decimal)Payload(Prilevo("GetLightCartSummary", new { IdCart = cart }))["PurchaseInfo"]["ExternalDiscount"]);
            // A cart segment that is not a GUID gives GUIDTYP001.
            AssertCode("GUIDTYP001", Get(P + "ApplyCouponsFromDokka/x"));
        }

        [Fact]
        public void SaveExternalPurchaseKeepsItsError()
        {
            var request = new { IDClient = 1, IdShop = 1, IdDeliveryMethod = 2, IdPaymentMethod = 1, Authorization = "Z9", Products = new[] { new { Sku = "1005", Quantity = 1 } },
                ArrayOfInventoryDetail = new[] { new { Sku = "1005", ShopCode = "SJ01", Quantity = 1 } } };
            // This operation reports through Response.Code and Success rather than the usual
            // Messages and IsValid.
            Assert.Equal("OK0001", (string)Prilevo("SaveExternalPurchase", request)["Response"]["Code"]);
            // Every member is copied from the first request except the inventory detail, which now
            // names SKU 1001 while Products still holds 1005.
            var bad = Prilevo("SaveExternalPurchase", new { request.IDClient, request.IdShop, request.IdDeliveryMethod, request.IdPaymentMethod, request.Authorization,
                request.Products, ArrayOfInventoryDetail = new[] { new { Sku = "1001", ShopCode = "SJ01", Quantity = 1 } } });
            Assert.Equal("ERROR002", (string)bad["Response"]["Code"]);
            Assert.False((bool)bad["Success"]);
        }

        [Fact]
        public void EncryptRouteAndTypeCarriers()
        {
            // Only checks that the Encrypt route returns non-empty JSON text.
            Assert.NotEmpty(JToken.Parse(GetText(P + "Encrypt")).ToString());
            // Each operation is posted an empty object and only the HTTP status is checked; the
            // operation name labels a failure.
            foreach (var operation in new[] { "getSearchInventory", "getInventoryResponse", "getSatisfactionSurvey", "getPrilevoProduct", "getPrilevoExchange" })
                Assert.True(Post(P + operation, "{}").IsSuccessStatusCode, operation);
        }
    }
}
