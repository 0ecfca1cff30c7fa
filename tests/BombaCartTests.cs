/*
 * Exercises BombaCart.svc end to end over HTTP, building every cart it needs through Cart.svc
 * first, since BombaCart works on carts that already exist. The helpers chain in a fixed order:
 * NewCart creates the cart and queues its lines, ReadyCart adds a shop address through BombaCart
 * and a payment method through Cart.svc, and Paid checks that cart out with the Approved card from
 * CartTests to get a purchase id. Tests share only the server's seed data. Most of them make fresh
 * carts from new GUIDs, so they don't depend on each other's order. Each test then asserts
 * response codes and payload values against that seed data.
 */
using Lanlanix.BLCart.Setting;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text;
using Xunit;
using static Lanlanix.Tests.CartTests;
using static Lanlanix.Tests.Host;

namespace Lanlanix.Tests
{
    // BombaCart.svc on carts made through Cart.svc, with the inventory bus, Dokka, Google, recommendation and Prilevo stand-ins.
    public class BombaCartTests
    {
        /// <summary>
        /// Every operation name is appended to this prefix as written, with or without a trailing
        /// slash, so "GetCartSummary" and "CartCheckout/" both end up as paths under BombaCart.svc.
        /// </summary>
        const string B = "BombaCart.svc/";

        /// <summary>
        /// Turns any anonymous object into JSON with JObject.FromObject and posts it to service
        /// plus operation. The header strings go to PostJson unchanged. Newtonsoft throws if the
        /// body serializes to an array or a primitive instead of an object, so body must be an
        /// object with properties.
        /// </summary>
        internal static JObject Call(string service, string operation, object body, params string[] headers)
        {
            return PostJson(service + operation, JObject.FromObject(body).ToString(), headers);
        }

        static JObject Bomba(string operation, object body)
        {
            return Call(B, operation, body);
        }

        // A cart of the client with these lines (SKU, quantity), through Cart.svc
        internal static Guid NewCart(int client, params object[] lines)
        {
            // The cart is requested with a new random GUID, but the id used afterwards is the
            // IdCart the service returns.
            var cart = (Guid)Payload(Call("Cart.svc/", "GetOrCreateCart", new { IdCart = Guid.NewGuid(), IdClient = client }))["IdCart"];
            // Each pair is added with AddToQueue true. In CartTests.TemporalProduct an add without
            // it stays out of GetTotalOfProducts, so these lines are the ones that count.
            for (int i = 0; i < lines.Length; i += 2)
                Call("Cart.svc/", "AddProductToCart", new { IdCart = cart, Product = new { Sku = (string)lines[i], Quantity = (int)lines[i + 1], AddToQueue = true } });
            return cart;
        }

        /// <summary>
        /// Adds one unit of sku and sets delivery method 2 with shop 1 through BombaCart's own
        /// AddAddressToCart, asserting that step is valid. It then sets payment method 1 through
        /// Cart.svc without checking that reply.
        /// </summary>
        static Guid ReadyCart(int client, string sku)
        {
            var cart = NewCart(client, sku, 1);
            Assert.True((bool)Bomba("AddAddressToCart/", new { IdCart = cart, Address = new { IdDeliveryMethod = 2, IdShop = 1 } })["IsValid"]);
            Call("Cart.svc/", "AddPaymentMethodToCart", new { IdCart = cart, PaymentMethod = new { IDPaymentMethod = 1 } });
            return cart;
        }

        // A paid purchase of the client
        static long Paid(int client, string sku)
        {
            // The checkout uses the Approved card, so the purchase exists and belongs to client
            // for the cancel, rating and survey tests. IDPurchase is read as a long.
            var cart = ReadyCart(client, sku);
            return (long)Payload(Bomba("CartCheckout/", new { IdCart = cart, IdClient = client, PaymentExtraInfo = Card(Approved) }))["IDPurchase"];
        }

        /// <summary>
        /// Requires IsValid to be false as well as the expected code. Bare Code(...) calls
        /// elsewhere check the code only.
        /// </summary>
        static void AssertCode(string code, JObject r)
        {
            Assert.False((bool)r["IsValid"]);
            Assert.Equal(code, Code(r));
        }

        [Fact]
        public void InventoryOfTheCartByNearestShop()
        {
            // The cart id is passed as a string because these inventory operations take IDCart as
            // text. The value "x" at the end of the test gives ERR0001.
            var cart = NewCart(1, "1001", 2, "1004", 1).ToString();
            // Skus and Quantities are comma-separated lists matched by position: 1001 × 2 and 1004
            // × 1, with IDShop 0, address 1 and delivery method 2.
            var request = new { Skus = "1001,1004", Quantities = "2,1", IDCart = cart, IDShop = 0, IDAddress = 1, IDDeliveryMethod = 2 };
            var lines = Payload(Bomba("GetProductsInventory/", request));
            // For 1001 the shops come back with ES01 first, and its Distance of 0 is asserted
            // next. This is the nearest-shop order the test is named for. 1004 lists three shops.
            Assert.Equal(new[] { "ES01", "SJ01" }, lines[0]["InventoryDetailList"].Select(d => (string)d["ShopCode"]));
            Assert.Equal(0, (int)lines[0]["InventoryDetailList"][0]["Distance"]);
            Assert.Equal(new[] { "SJ01", "HE01", "AL01" }, lines[1]["InventoryDetailList"].Select(d => (string)d["ShopCode"]));
            // Here the lines arrive as a JSON string in ProductsJson. Its LocalCartProductId of 7
            // must come back on the result, and a quantity of 10 of 1001 leaves only SJ01.
            var json = Payload(Bomba("GetProductInventoryJSON/", new { Skus = "1001", IDCart = cart, IDAddress = 1, IDDeliveryMethod = 1,
                ProductsJson = "[{\"LocalCartProductId\":7,\"Sku\":\"1001\",\"Quantity\":10}]" }));
            Assert.Equal(7, (int)json[0]["LocalCartProductId"]);
            Assert.Equal(new[] { "SJ01" }, json[0]["InventoryDetailList"].Select(d => (string)d["ShopCode"]));
            var old = Payload(Bomba("GetProductsInventoryOLD/", new { Skus = "1004", Quantities = "5", IDCart = cart, IDShop = 0, IDAddress = 1, IDDeliveryMethod = 1 }));
            Assert.Equal(new[] { "HE01", "SJ01" }, old[0]["InventoryDetailList"].Select(d => (string)d["ShopCode"]));
            // GetProductInventoryII is given no cart or address, only SKU, quantity and IDShop 0.
            var local = Payload(Bomba("GetProductInventoryII/", new { Skus = "1003", Quantities = "1", IDShop = 0 }));
            Assert.Equal(new[] { "SJ01" }, local[0]["InventoryDetailList"].Select(d => (string)d["ShopCode"]));
            // This operation is expected to return product data such as Name for 100702 even
            // though it has no inventory step.
            var priced = Payload(Bomba("GetProductsInventoryWithoutInventory/", new { Skus = "100702", Quantities = "1", IDCart = cart }));
            Assert.Equal("Pañales etapa 3 M", (string)priced[0]["Name"]);
            Assert.Equal("ERR0001", Code(Bomba("GetProductsInventory/", new { Skus = "1001", Quantities = "1", IDCart = "x" })));
        }

        [Fact]
        public void InventoryOfOneSkuFromTheBus()
        {
            // Both shops report units equal to 10 × boxes: 120 against 12 and 30 against 3.
            var shops = Payload(Get(B + "GetProductInventory/100102"));
            Assert.Equal(new[] { 120, 30 }, shops.Select(s => (int)s["UnitsQuantity"]));
            Assert.Equal(new[] { 12, 3 }, shops.Select(s => (int)s["BoxesQuantity"]));
            Assert.Equal("Express Escazú", (string)Payload(Get(B + "GetProductInventoryBySkuAndShop/1001/ES01")).Single()["ShopName"]);
            // An unknown shop code gives INF0003, while an unknown SKU at a known shop gives
            // INF0004.
            AssertCode("INF0003", Get(B + "GetProductInventoryBySkuAndShop/1001/XX99"));
            AssertCode("INF0004", Get(B + "GetProductInventoryBySkuAndShop/9999/SJ01"));
            // The cart GUID here was never created and the call still succeeds. Leaving out
            // IDCart, Sku and ShopCode gives INF0001.
            Assert.True((bool)Payload(Bomba("AddDeletedProductCartWithoutInventory/", new { IDCart = Guid.NewGuid().ToString(), Sku = "1004", Quantity = 2, ShopCode = "ES01" })));
            Assert.Equal("INF0001", Code(Bomba("AddDeletedProductCartWithoutInventory/", new { Quantity = 2 })));
        }

        [Fact]
        public void CheckoutAndConfirmations()
        {
            var cart = ReadyCart(1, "1003");
            Call("Cart.svc/", "AddPaymentMethodToCart", new { IdCart = cart, PaymentMethod = new { IDPaymentMethod = 1 } });
            var paid = Bomba("CartCheckout/", new { IdCart = cart, IdClient = 1, PaymentExtraInfo = Card(Approved) });
            Assert.True((bool)paid["IsValid"]);
            // A second checkout of the same cart gives CARVAL0001, because a paid cart is no
            // longer found. CartTests expects the same from GetCartSummary after a checkout.
            AssertCode("CARVAL0001", Bomba("CartCheckout/", new { IdCart = cart, IdClient = 1, PaymentExtraInfo = Card(Approved) }));
            // The preorder runs through Cart.svc and the confirmation through BombaCart. The card
            // re-encrypted with the preorder's OrderId as its invoice number is what ties the
            // confirmation to that order.
            var preorder = Payload(Call("Cart.svc/", "Preorder", new { IdCart = ReadyCart(1, "1005"), IdClient = 1, PaymentExtraInfo = Card(Approved) }));
            Assert.True((bool)Bomba("OrderConfirm/", new { IdClient = 1, PaymentExtraInfo = Card(Approved, (string)preorder["OrderId"]) })["IsValid"]);
            // Confirming the same order twice gives ERR0001 here. Cart.svc's own OrderConfirm
            // answers CARVAL0001 in that case.
            Assert.Equal("ERR0001", Code(Bomba("OrderConfirm/", new { IdClient = 1, PaymentExtraInfo = Card(Approved, (string)preorder["OrderId"]) })));
            var fac = Payload(Call("Cart.svc/", "PreorderFAC", new { IdCart = ReadyCart(1, "1006"), IdClient = 1, PaymentExtraInfo = Card(Approved) }));
            // Only OrderID is sent as the 3-D Secure response. The same FAC preorder is refused by
            // OrderConfirmPowerTranz with CHKERR0003 and accepted by OrderConfirmFAC.
            var facResponse = new { OrderID = (string)fac["OrderId"] };
            AssertCode("CHKERR0003", Bomba("OrderConfirmPowerTranz/", new { IdClient = 1, UseFAC = true, FACRedirect3DSecureResponse = facResponse }));
            Assert.True((bool)Bomba("OrderConfirmFAC/", new { IdClient = 1, UseFAC = true, FACRedirect3DSecureResponse = facResponse })["IsValid"]);
            // The Declined card still gets a PowerTranz preorder. The refusal, CHKERR0001, comes
            // only at confirmation.
            var tranz = Payload(Call("Cart.svc/", "PreorderPowerTranz", new { IdCart = ReadyCart(1, "1008"), IdClient = 1, PaymentExtraInfo = Card(Declined) }));
            Assert.Equal("CHKERR0001", Code(Bomba("OrderConfirmPowerTranz/", new { IdClient = 1, PaymentExtraInfo = Card(Declined, (string)tranz["OrderId"]) })));
        }

        [Fact]
        public void GiftCertificatesAndTheirCardBin()
        {
            var cart = ReadyCart(2, "1001");
            // Each call appends the coupon, the SKU and three numeric segments to this
            // cart-specific path.
            string url = B + "ValidateAddGiftCertificateCuponToCart/" + cart + "/";
            // The same coupon applied twice gives CPNOK0001 and then CPNVAL0004. These coupon
            // answers carry their code inside the payload rather than as a failed call.
            Assert.Equal("CPNOK0001", (string)Payload(Get(url + "VISA1000/1001/1/0/1"))["Code"]);
            Assert.Equal("CPNVAL0004", (string)Payload(Get(url + "VISA1000/1001/1/0/1"))["Code"]);
            Assert.Equal("CPNVAL0003", (string)Payload(Get(url + "PANAL500/1001/1/0/1"))["Code"]);
            Assert.Equal("CPNVAL0002", (string)Payload(Get(url + "VENCIDO/1001/1/0/1"))["Code"]);
            Assert.Equal("CPNVAL0001", (string)Payload(Bomba("ValidateAddGiftCertificateCuponToCartPOST", new { IDCart = cart, Coupon = "INACTIVO", SKU = "1001", IDProduct = 1, Quantity = 1 }))["Code"]);
            // An unknown cart is reported differently from a rejected coupon: IsValid false with
            // INF0001.
            AssertCode("INF0001", Get(B + "ValidateAddGiftCertificateCuponToCart/" + Guid.NewGuid() + "/VISA1000/1001/1/0/1"));
            // VISA1000 is the only coupon accepted on this cart, so the 1000 CouponDiscount is its
            // amount.
            Assert.Equal(1000m, (decimal)Payload(Bomba("GetCartSummary", new { IdCart = cart }))["PurchaseInfo"]["CouponDiscount"]);
            // With that coupon on the cart, a card number other than Approved is refused with
            // CARDBINVAL0001. The Approved card then checks out.
            Assert.Equal("CARDBINVAL0001", Code(Bomba("CartCheckout/", new { IdCart = cart, IdClient = 2, PaymentExtraInfo = Card("5555555555554444") })));
            Assert.True((bool)Bomba("CartCheckout/", new { IdCart = cart, IdClient = 2, PaymentExtraInfo = Card(Approved) })["IsValid"]);
        }

        [Fact]
        public void DokkaDiscountsAndSeniorAgreement()
        {
            var cart = NewCart(2, "1004", 1, "1003", 1);
            // Only the cart id is sent, and the reply is not checked.
            Call("Cart.svc/", "AddOrDeleteElectronicInvoiceInformation", new { IdCart = cart });
            // REGALO5000 goes on through the gift-certificate route, with the result unchecked. It
            // then heads the Dokka list with ListType 1, ahead of IMP-IBU2 with ListType 0.
            Get(B + "ValidateAddGiftCertificateCuponToCart/" + cart + "/REGALO5000/1004/4/0/1");
            var applied = Get(B + "ApplyCouponsFromDokka/" + cart);
            Assert.Equal("DKDISCOK0001", Code(applied));
            Assert.Equal(new[] { "REGALO5000", "IMP-IBU2" }, Payload(applied).Select(c => (string)c["Code"]));
            Assert.Equal(new[] { 1, 0 }, Payload(applied).Select(c => (int)c["ListType"]));
            Assert.Equal(420m, (decimal)Payload(Bomba("GetLightCartSummary", new { IdCart = cart }))["PurchaseInfo"]["ExternalDiscount"]);
            // "False" is accepted in that capitalization. Turning the senior request off drops the
            // ExternalDiscount from 420 to 0.
            Assert.Equal("OK0001", Code(Get(B + "SetSeniorDiscountRequest/" + cart + "/False")));
            Assert.Equal(0m, (decimal)Payload(Bomba("GetLightCartSummary", new { IdCart = cart }))["PurchaseInfo"]["ExternalDiscount"]);
            var senior = NewCart(2, "1008", 1);
            Get(B + "SetSeniorDiscountRequest/" + senior + "/true");
            // With the senior request on, Dokka answers CONVOK0001 instead of DKDISCOK0001.
            Assert.Equal("CONVOK0001", Code(Get(B + "ApplyCouponsFromDokka/" + senior)));
            // A non-GUID cart gives GUIDTYP001 from ApplyCouponsFromDokka but PROLIST0003 from
            // SetSeniorDiscountRequest. A value that is not a boolean gives BOOLTYP0001.
            AssertCode("GUIDTYP001", Get(B + "ApplyCouponsFromDokka/x"));
            AssertCode("PROLIST0003", Get(B + "SetSeniorDiscountRequest/x/true"));
            AssertCode("BOOLTYP0001", Get(B + "SetSeniorDiscountRequest/" + senior + "/quizas"));
        }

        [Fact]
        public void CartSummaries()
        {
            var cart = NewCart(1, "1005", 2);
            var summary = Bomba("GetCartSummary", new { IdCart = cart });
            Assert.Contains("CARTVAL0002", summary["Messages"].Select(m => (string)m));
            // Two units of 1005 give a SubTotal of 7800, so each unit costs 3900.
            Assert.Equal(7800m, (decimal)Payload(summary)["PurchaseInfo"]["SubTotal"]);
            Assert.Equal("1005", (string)Payload(Bomba("GetProductsSummary", new { IdCart = cart })).Single()["Sku"]);
            Assert.Equal(2, (int)Payload(Bomba("GetLightCartSummary", new { IdCart = cart }))["ProductQueue"][0]["Quantity"]);
            // All three summary operations answer CARVAL0001 for a GUID that names no cart.
            foreach (var operation in new[] { "GetCartSummary", "GetProductsSummary", "GetLightCartSummary" })
                AssertCode("CARVAL0001", Bomba(operation, new { IdCart = Guid.NewGuid() }));
            AssertCode("CARVAL0001", Bomba("AddAddressToCart/", new { IdCart = Guid.NewGuid(), Address = new { IdDeliveryMethod = 2, IdShop = 1 } }));
        }

        [Fact]
        public void ClientRegistration()
        {
            // Eight hex characters of a new GUID make the email unique per run. That is why the
            // second save of the same client gives CLIVAL0005.
            string email = "cliente" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            // The JSON is left without its closing brace. Each use either closes it with "}" or
            // first appends a Coupon property.
            string client = "{\"Name\":\"Eva\",\"LastName\":\"Vargas\",\"Email\":\"" + email + "\",\"Identification\":\"114560789\",\"Password\":\"clave-1\"";
            // With only Name and a malformed Email, the four messages CLIVAL0001 to CLIVAL0004
            // come back in this order.
            var missing = Bomba("SaveClient/", new { Parameters = "{\"Name\":\"Eva\",\"Email\":\"no-es-correo\"}" });
            Assert.Equal(new[] { "CLIVAL0001", "CLIVAL0002", "CLIVAL0003", "CLIVAL0004" }, missing["Messages"].Select(m => (string)m));
            var saved = Bomba("SaveClient/", new { Parameters = client + "}", ProgId = "test", UserId = "test" });
            Assert.Equal("OK0001", Code(saved));
            int id = (int)Payload(saved)["IDClient"];
            // PasswordHash comes back null even though a Password was sent.
            Assert.Equal(JTokenType.Null, Payload(saved)["PasswordHash"].Type);
            Assert.Equal("CLIVAL0005", Code(Bomba("SaveClient/", new { Parameters = client + "}" })));
            // The update carries the new IDClient and no password. It is encrypted with
            // Encryption.EncryptData, and the changed Name must be echoed.
            string update = "{\"IDClient\":" + id + ",\"Name\":\"Eva María\",\"LastName\":\"Vargas\",\"Email\":\"" + email + "\",\"Identification\":\"114560789\"}";
            Assert.Equal("Eva María", (string)Payload(Bomba("SaveEncryptedClient/", new { Parameters = Encryption.EncryptData(update) }))["Name"]);
            // Prefixing "x" gives an email the first save did not use. Without a Coupon the call
            // gives CLIVAL0007, an unknown one gives CLICPN0001, and REGALO5000 succeeds.
            string other = client.Replace(email, "x" + email);
            Assert.Equal("CLIVAL0007", Code(Bomba("SaveEncryptedClientCoupon/", new { Parameters = Encryption.EncryptData(other + "}") })));
            Assert.Equal("CLICPN0001", Code(Bomba("SaveEncryptedClientCoupon/", new { Parameters = Encryption.EncryptData(other + ",\"Coupon\":\"NOPE\"}") })));
            Assert.Equal("OK0001", Code(Bomba("SaveEncryptedClientCoupon/", new { Parameters = Encryption.EncryptData(other + ",\"Coupon\":\"REGALO5000\"}") })));
        }

        [Fact]
        public void Exchanges()
        {
            // A single exchange row. The array is UTF-8 encoded, base64 encoded and posted as a
            // JSON string literal.
            string rows = "[{\"Laboratorio\":\"Sonrisa\",\"Codigo\":\"CJ-300\",\"Descripcion\":\"Cepillos 2x1\",\"Mensaje cliente\":\"Lleve 2\",\"FechaInicio\":\"2026-01-01\",\"FechaFinal\":\"2027-06-30\",\"Escenario\":\"2\"}]";
            // GetExchanges has no Web attribute: it answers XML
            string loaded = Post(B + "GetExchanges", "\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes(rows)) + "\"").Content.ReadAsStringAsync().Result;
            // The XML is checked only by substring: the code inside an a:string element and a
            // Parameters element holding true.
            Assert.Contains("<a:string>OK0001</a:string>", loaded);
            Assert.Contains(">true</Parameters>", loaded);
            Assert.Equal("OK0001", Code(Get(B + "TestExchange")));
            // 1001 has two redemption rules with BuyQuantity 2 and 4. 1004 has none and gives
            // INF0001.
            Assert.Equal(new[] { 2, 4 }, Payload(Get(B + "GetRedemptionRules/1001")).Select(r => (int)r["BuyQuantity"]));
            AssertCode("INF0001", Get(B + "GetRedemptionRules/1004"));
        }

        [Fact]
        public void CancelAPurchaseInItsFirstStatus()
        {
            long purchase = Paid(2, "1008");
            // The first cancel succeeds. The second gives NOTCPS001 because the purchase has left
            // its first status, and the voucher then reads "Cancelada".
            Assert.Equal("OK0001", Code(Get(B + "CancelPurchase/" + purchase + "/2")));
            AssertCode("NOTCPS001", Get(B + "CancelPurchase/" + purchase + "/2"));
            var voucher = Payload(Get(B + "GetPurchaseByIDPurchase/" + purchase));
            Assert.Equal("Cancelada", (string)voucher["DeliveryStatusName"]);
            Assert.Equal("Luis Rojas", (string)voucher["ClientName"]);
            AssertCode("INF0001", Get(B + "GetPurchaseByIDPurchase/999999"));
            // SendToPrilevo answers with plain text, so it is read with GetText rather than as
            // JSON.
            Assert.Equal("true", GetText(B + "SendToPrilevo"));
        }

        [Fact]
        public void Surveys()
        {
            long purchase = Paid(1, "1005");
            // A satisfaction Score of 5 is accepted and 9 is refused. For NPS, 9 is accepted, and
            // client 0 with Score 11 yields both NPS messages at once.
            Assert.True((bool)Payload(Bomba("SaveSatisfactionSurvey/", new { IDClient = 1, Score = 5, Comment = "Muy bien" })));
            Assert.Equal("INF0001", Code(Bomba("SaveSatisfactionSurvey/", new { IDClient = 1, Score = 9 })));
            Assert.True((bool)Payload(Bomba("SavePurchaseRating/", new { IDPurchase = purchase, IDClient = 1, Rating = 4 })));
            // A rating by client 2 on client 1's purchase gives INF0001, as does an answer to
            // survey question 3.
            Assert.Equal("INF0001", Code(Bomba("SavePurchaseRating/", new { IDPurchase = purchase, IDClient = 2, Rating = 4 })));
            Assert.True((bool)Payload(Bomba("SaveNPS/", new { IDClient = 1, Score = 9 })));
            Assert.Equal(new[] { "NPSVAL0001", "NPSVAL0002" }, Bomba("SaveNPS/", new { IDClient = 0, Score = 11 })["Messages"].Select(m => (string)m));
            var answers = new[] { new { IDSurveyQuestion = 1, Score = 5 }, new { IDSurveyQuestion = 2, Score = 4 } };
            Assert.True((bool)Payload(Bomba("SaveSatisfactionPurchaseSurvey/", new { IDPurchase = purchase, IDClient = 1, Answers = answers })));
            Assert.Equal("INF0001", Code(Bomba("SaveSatisfactionPurchaseSurvey/", new { IDPurchase = purchase, IDClient = 1, Answers = new[] { new { IDSurveyQuestion = 3, Score = 5 } } })));
        }

        [Fact]
        public void ReducedProductsAndRecommendations()
        {
            Assert.Equal(new[] { "1001", "1002" }, Names(Get(B + "GetAllReducedProductsByFilter/11/0/0/2"), "SKU"));
            Assert.Equal(new[] { "1005", "1002", "1004" }, Names(Bomba("GetAllActiveReducedProductByCategoryAndBrand", new { Argument = "bienestar", IDProductCategory = 0, IdShop = 0, IdDeliveryMethod = 0 }), "SKU"));
            Assert.Equal(new[] { "1007" }, Names(Bomba("GetProductsByPhoneticSearchAPIS", new { Argument = "panales", IDProductCategory = 0 }), "SKU"));
            Assert.Equal(new[] { "1004", "1003", "1002" }, Names(Bomba("GetRecommendedProductsBySku", new { Argument = "1001" }), "SKU"));
            Assert.Equal("INF0001", Code(Bomba("GetRecommendedProductsBySku", new { Argument = "9999" })));
            var cart = NewCart(0, "1001", 1, "1007", 1);
            Assert.Equal(new[] { "1004", "1003", "1002", "1008", "1006" }, Names(Bomba("GetRecommendedProductsByIDCart", new { Argument = cart.ToString() }), "SKU"));
            Assert.Equal("OK0001", Code(Bomba("InsertRecommendedProductLog", new { Argument = "1004" })));
        }

        [Fact]
        public void TypeCarriers()
        {
            // Only the HTTP status is checked. The operation name is passed as the assert message
            // so a failure names it.
            foreach (var operation in new[] { "getSearchInventory", "getInventoryResponse", "getSatisfactionSurvey", "getPrilevoProduct", "getPrilevoExchange" })
                Assert.True(Post(B + operation, "{}").IsSuccessStatusCode, operation);
        }
    }
}
