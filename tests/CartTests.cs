using Lanlanix.BLCart.Cart.Purchase.PaymentMethod;
using Lanlanix.BLCart.Setting;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Linq;
using Xunit;
using static Lanlanix.Tests.Host;

namespace Lanlanix.Tests
{
    // Cart.svc against the seed data and the card gateway, Uber and Dokka stand-ins.
    public class CartTests
    {
        const string C = "Cart.svc/";
        /// <summary>
        /// Tests choose among these to steer outcomes. Declined yields CHKERR0001 at checkout or
        /// confirmation, while Amex is refused with CARDERR0001 or APPVAL0003 before any challenge.
        /// </summary>
        public const string Approved = "4111111111111111", Declined = "4000000000000002", Amex = "378282246310005";

        // The card as the web client sends it: encrypted with the shared CredictKey
        public static string Card(string number, string invoice = null)
        {
            // Expiry, CVV and holder are fixed, so only the number and the invoice vary. invoice
            // stays null for a first charge and carries the preorder's OrderId on confirmation.
            // The key is read from AppSettings on every call, and a missing CredictKey entry gives
            // a null Key.
            return new CreditCard { CardNumber = number, ExpirationDate = "1230", CVV = "123", CardHolder = "Ana Mora", CardName = "VISA", InvoiceNumber = invoice, Key = ConfigurationManager.AppSettings["CredictKey"] }.Encript();
        }

        /// <summary>
        /// Unlike BombaCartTests.Call, this sends no headers.
        /// </summary>
        static JObject Call(string operation, object body)
        {
            return PostJson(C + operation, JObject.FromObject(body).ToString());
        }

        static Guid NewCart(int client)
        {
            // A new GUID per cart means no two tests share a cart.
            return (Guid)Payload(Call("GetOrCreateCart", new { IdCart = Guid.NewGuid(), IdClient = client }))["IdCart"];
        }

        static JObject Add(Guid cart, object product)
        {
            return Call("AddProductToCart", new { IdCart = cart, Product = product });
        }

        static JToken Summary(Guid cart)
        {
            return Payload(Call("GetCartSummary", new { IdCart = cart }));
        }

        static void AssertCode(string code, JObject r)
        {
            Assert.False((bool)r["IsValid"]);
            Assert.Equal(code, Code(r));
        }

        // A cart of client 1 with one line, picked up in shop 1 and paid by card
        static Guid ReadyCart(string sku = "1003", int client = 1)
        {
            var cart = NewCart(client);
            Add(cart, new { Sku = sku, Quantity = 1, AddToQueue = true });
            // Address and payment are both asserted valid here, so a later checkout failure cannot
            // come from these steps.
            Assert.True((bool)Call("AddAddressToCart", new { IdCart = cart, Address = new { IdDeliveryMethod = 2, IdShop = 1 } })["IsValid"]);
            Assert.True((bool)Call("AddPaymentMethodToCart", new { IdCart = cart, PaymentMethod = new { IDPaymentMethod = 1 } })["IsValid"]);
            return cart;
        }

        [Fact]
        public void CartLinesAndTotals()
        {
            var cart = NewCart(0);
            var added = Add(cart, new { Sku = "1001", Quantity = 2, AddToQueue = true });
            // Two units of 1001 at 1200 each. This is the regular price that combo lines undercut.
            Assert.Equal(1200m, (decimal)Payload(added)["UnitPrice"]);
            Add(cart, new { Sku = "1001", Quantity = 1, AddToQueue = true });
            // This line names its product through the first selected attribute's Sku3 instead of
            // Sku.
            Add(cart, new { SelectedAttributes = new[] { new { Sku3 = "100702" } }, Quantity = 1, AddToQueue = true });
            // 3 units of 1001 plus 1 of 100702 give 4.
            Assert.Equal(4, (int)Payload(Call("GetTotalOfProducts", new { IdCart = cart })));
            var summary = Call("GetCartSummary", new { IdCart = cart });
            Assert.Equal(new[] { "CARTVAL0002", "CARTVAL0003" }, summary["Messages"].Select(m => (string)m));
            var info = Payload(summary)["PurchaseInfo"];
            // 3 × 1200 = 3600 for 1001 and 9500 for 100702. The taxes 72 and 1235 are 2% of 3600
            // and 13% of 9500.
            Assert.Equal(3600m + 9500m, (decimal)info["SubTotal"]);
            Assert.Equal(72m + 1235m, (decimal)info["Taxes"]);
            // The cart holds a product of category 3 and none of category 2.
            Assert.True((bool)Payload(Get(C + "IdentifyIfCartHasProductsOfSpecificCategory/3/" + cart)));
            Assert.False((bool)Payload(Get(C + "IdentifyIfCartHasProductsOfSpecificCategory/2/" + cart)));
            var removed = Payload(Call("RemoveProductFromCart", new { IdCart = cart, Product = new { LocalCartProductId = 2 } }));
            Assert.Equal(new[] { "1001" }, removed["ProductQueue"].Select(l => (string)l["Sku"]));
            Assert.Empty(Payload(Call("ClearCart", new { IdCart = cart }))["ProductQueue"]);
            Assert.Equal(0, (int)Payload(Call("GetTotalOfProducts", new { IdCart = cart })));
        }

        [Fact]
        public void LineErrorsAndUnknownCart()
        {
            var cart = NewCart(0);
            // An unknown SKU gives CARTPRODVAL0002 and a zero quantity gives CARTPRODVAL0001.
            // Removing by Sku without a LocalCartProductId fails.
            Assert.Equal("CARTPRODVAL0002", Code(Add(cart, new { Sku = "nope", Quantity = 1, AddToQueue = true })));
            Assert.Equal("CARTPRODVAL0001", Code(Add(cart, new { Sku = "1001", Quantity = 0, AddToQueue = true })));
            Assert.False((bool)Call("RemoveProductFromCart", new { IdCart = cart, Product = new { Sku = "1001" } })["IsValid"]);
            var unknown = Guid.NewGuid();
            AssertCode("CARVAL0001", Call("GetCartSummary", new { IdCart = unknown }));
            AssertCode("CARVAL0001", Add(unknown, new { Sku = "1001", Quantity = 1 }));
            AssertCode("CARVAL0001", Call("ValidateCartLight/", new { IdCart = unknown }));
            AssertCode("CARVAL0001", Call("UpdateCartInfoLight/", new { IdCart = unknown }));
            // A cart that exists but is empty fails ValidateCartLight with CARTVAL0001, yet
            // UpdateCartInfoLight accepts it.
            Assert.Equal("CARTVAL0001", Code(Call("ValidateCartLight/", new { IdCart = cart })));
            Assert.True((bool)Call("UpdateCartInfoLight/", new { IdCart = cart })["IsValid"]);
        }

        [Fact]
        public void TemporalProduct()
        {
            var cart = NewCart(0);
            // A new cart has no temporal product, which gives CARVAL0003.
            AssertCode("CARVAL0003", Call("GetTemporalProduct", new { IdCart = cart }));
            // Without AddToQueue the product becomes the temporal product, and GetTotalOfProducts
            // stays at 0.
            Add(cart, new { Sku = "1005", Quantity = 1 });
            Assert.Equal("1005", (string)Payload(Call("GetTemporalProduct", new { IdCart = cart }))["Sku"]);
            Assert.Equal(0, (int)Payload(Call("GetTotalOfProducts", new { IdCart = cart })));
        }

        [Fact]
        public void ComboLinesTakeThePackPrice()
        {
            var cart = NewCart(0);
            // Quantity 3 against combo 1 gives ERRCOM0005, and the unknown combo 7 gives
            // ERRCOM0004. Two units in combo 1 take a unit price of 1000 instead of 1200.
            Assert.Equal("ERRCOM0005", Code(Add(cart, new { Sku = "1001", Quantity = 3, IsItForCombo = true, IdCombo = 1, ComboQuantity = 1, AddToQueue = true })));
            Assert.Equal("ERRCOM0004", Code(Add(cart, new { Sku = "1001", Quantity = 2, IsItForCombo = true, IdCombo = 7, ComboQuantity = 1, AddToQueue = true })));
            Assert.Equal(1000m, (decimal)Payload(Add(cart, new { Sku = "1001", Quantity = 2, IsItForCombo = true, IdCombo = 1, ComboQuantity = 1, AddToQueue = true }))["UnitPrice"]);
            // An empty ComboProducts list gives ERRCOM0002 when adding and ERRCOM0003 when
            // removing.
            AssertCode("ERRCOM0002", Call("ComboAddProductsToCart", new { IdCart = cart, ComboProducts = new object[0] }));
            var combo = Call("ComboAddProductsToCart", new { IdCart = cart, ComboProducts = new[] { new { Sku = "100102", Quantity = 3, IsItForCombo = true, IdCombo = 3, ComboQuantity = 1, AddToQueue = true } } });
            Assert.Equal(1000m, (decimal)Payload(combo)["UnitPrice"]);
            Assert.True((bool)Call("ComboAddProductsToCartOpen", new { IdCart = cart, ComboProducts = new[] { new { Sku = "1001", Quantity = 2, IsItForCombo = true, IdCombo = 1, ComboQuantity = 1 } } })["IsValid"]);
            Assert.True((bool)Call("AddProductToCartOpen", new { IdCart = cart, Product = new { Sku = "1004", Quantity = 1, LocalCartProductId = 3 } })["IsValid"]);
            var lines = Summary(cart)["ProductQueue"];
            // Each line's SKU is taken from its first selected attribute's Sku3 when there is one,
            // else from Sku. Only three lines remain, so the second combo add of 1001 did not open
            // a fourth.
            Assert.Equal(new[] { "1001", "100102", "1004" }, lines.Select(l => (string)l["SelectedAttributes"].FirstOrDefault()?["Sku3"] ?? (string)l["Sku"]));
            var removed = Call("RemoveComboProductsFromCart", new { IdCart = cart, ComboProducts = new[] { new { LocalCartProductId = 1, Sku = "1001", IdCombo = 1 } } });
            Assert.True((bool)removed["IsValid"]);
            Assert.Equal(2, Payload(removed)["ProductQueue"].Count());
            AssertCode("ERRCOM0003", Call("RemoveComboProductsFromCart", new { IdCart = cart, ComboProducts = new object[0] }));
        }

        [Fact]
        public void AddressesDeliveryAndPaymentMethods()
        {
            // Client 3 is refused with CARTVAL007 before any address check.
            AssertCode("CARTVAL007", Call("AddAddressToCart", new { IdCart = NewCart(3), Address = new { IdDeliveryMethod = 2, IdShop = 1 } }));
            var cart = NewCart(1);
            // Shop 2 is refused for delivery method 2 with CARTVALFRAN01. Yet home delivery to
            // district 10201 later assigns IdShop 2 with a DeliveryCost of 1200.
            AssertCode("CARTVALFRAN01", Call("AddAddressToCart", new { IdCart = cart, Address = new { IdDeliveryMethod = 2, IdShop = 2 } }));
            // District 40201 gives CARTADDVAL0004 and shop 3 gives CARTADDVAL0003.
            Assert.Equal("CARTADDVAL0004", Code(Call("AddAddressToCart", new { IdCart = cart, Address = new { IdDeliveryMethod = 1, IdAddressDistrict = 40201 } })));
            Assert.Equal("CARTADDVAL0003", Code(Call("AddAddressToCart", new { IdCart = cart, Address = new { IdDeliveryMethod = 2, IdShop = 3 } })));
            var home = Payload(Call("AddAddressToCart", new { IdCart = cart, Address = new { IdDeliveryMethod = 1, IdAddressDistrict = 10201, Address = "Casa 4" } }));
            Assert.Equal(2, (int)home["IdShop"]);
            Assert.Equal(1200m, (decimal)home["DeliveryCost"]);
            Assert.Equal(new[] { "Entrega a domicilio", "Retiro en tienda" }, Names(Get(C + "GetDeliveryMethods")));
            Assert.Equal(2, Payload(Get(C + "GetPaymentsMethods")).Count());
            // Payment method 3 gives CARTPAYVAL0001. Methods 1 and 2 are the two
            // GetPaymentsMethods lists.
            Assert.Equal("CARTPAYVAL0001", Code(Call("AddPaymentMethodToCart", new { IdCart = cart, PaymentMethod = new { IDPaymentMethod = 3 } })));
            Assert.True((bool)Call("AddPaymentMethodToCart", new { IdCart = cart, PaymentMethod = new { IDPaymentMethod = 1 } })["IsValid"]);
            Add(cart, new { Sku = "1001", Quantity = 1, AddToQueue = true });
            Assert.Equal(new[] { "CARTADDVAL0001" }, Call("GetCartSummary", new { IdCart = cart })["Messages"].Select(m => (string)m));
        }

        [Fact]
        public void CartOptionsSeniorDiscountShippingAndInvoice()
        {
            var cart = NewCart(1);
            Add(cart, new { Sku = "1004", Quantity = 1, AddToQueue = true });
            // With the senior request on, one unit of 1004 gets a Discount of 420.
            Assert.Equal("OK0001", Code(Get(C + "SetSeniorDiscountRequest/" + cart + "/true")));
            Assert.Equal(420m, (decimal)Summary(cart)["PurchaseInfo"]["Discount"]);
            AssertCode("PROLIST0003", Get(C + "SetSeniorDiscountRequest/x/true"));
            AssertCode("BOOLTYP0001", Get(C + "SetSeniorDiscountRequest/" + cart + "/quizas"));
            // A non-GUID gives PROLIST0003, a value that is not a boolean gives BOOLTYP0001, and
            // an unknown cart gives CARVAL0001.
            AssertCode("CARVAL0001", Get(C + "SetSeniorDiscountRequest/" + Guid.NewGuid() + "/true"));
            // Before the cart has coordinates, asking for external shipping gives CARTDPUBE0001.
            Assert.Equal("CARTDPUBE0001", Code(Get(C + "GetOrDeleteExternalShipping/" + cart + "/true")));
            Call("AddAddressToCart", new { IdCart = cart, Address = new { IdDeliveryMethod = 1, IdAddressDistrict = 10101, Address = "Casa 4", Latitude = 9.9187m, Longitude = -84.1390m } });
            Assert.Equal("OK0001", Code(Get(C + "GetOrDeleteExternalShipping/" + cart + "/true")));
            var info = Summary(cart)["PurchaseInfo"];
            decimal fee = (decimal)info["ExternalShippingCostWithoutTaxes"];
            Assert.Equal(3344.25m, fee);
            // The taxed cost adds 13%: 3344.25 × 1.13 = 3779.0025. Decimal keeps this exact, so
            // equality is reliable.
            Assert.Equal(fee * 1.13m, (decimal)info["ExternalShippingCost"]);
            // Passing false removes the external shipping, and its cost returns to 0.
            Assert.Equal("OK0001", Code(Get(C + "GetOrDeleteExternalShipping/" + cart + "/false")));
            Assert.Equal(0m, (decimal)Summary(cart)["PurchaseInfo"]["ExternalShippingCost"]);
            // Identification "12" gives EINVVAL0001. "112340567" is accepted, and its economic
            // activity code shows up on the summary's Client.
            Assert.Equal("EINVVAL0001", Code(Call("AddOrDeleteElectronicInvoiceInformation", new { IdCart = cart, SendElectronicInvoice = true, Identification = "12", EconomicActivityCode = "523101" })));
            Assert.Equal("OK0001", Code(Call("AddOrDeleteElectronicInvoiceInformation", new { IdCart = cart, SendElectronicInvoice = true, Identification = "112340567", EconomicActivityCode = "523101" })));
            Assert.Equal("523101", (string)Summary(cart)["Client"]["EconomicActivityCode"]);
        }

        [Fact]
        public void CheckoutWithACardApprovesOrDeclines()
        {
            var declined = ReadyCart();
            // A Declined charge fails with CHKERR0001 on its own cart, so the approved checkout
            // below starts from a fresh cart.
            var no = Call("CartCheckout", new { IdCart = declined, PaymentExtraInfo = Card(Declined) });
            Assert.Equal("CHKERR0001", Code(no));
            var cart = ReadyCart();
            decimal total = (decimal)Summary(cart)["PurchaseInfo"]["Total"];
            var paid = Call("CartCheckout", new { IdCart = cart, PaymentExtraInfo = Card(Approved) });
            Assert.True((bool)paid["IsValid"]);
            // The paid Total must equal the summary's Total from before the checkout.
            Assert.Equal(total, (decimal)Payload(paid)["PurchaseInfo"]["Total"]);
            // A paid cart has CartStatus 2 and is no longer found by GetCartSummary. After
            // FailedPurchaseRollback a reopened cart shows 0.
            Assert.Equal(2, (int)Payload(paid)["CartStatus"]);
            AssertCode("CARVAL0001", Call("GetCartSummary", new { IdCart = cart }));
        }

        [Fact]
        public void PreorderThen3DSecureConfirm()
        {
            // Amex is refused with CARDERR0001 at preorder, before any challenge.
            AssertCode("CARDERR0001", Call("Preorder", new { IdCart = ReadyCart(), IdClient = 1, PaymentExtraInfo = Card(Amex) }));
            var cart = ReadyCart();
            var preorder = Payload(Call("Preorder", new { IdCart = cart, IdClient = 1, PaymentExtraInfo = Card(Approved), IsCardToSave = true }));
            string invoice = (string)preorder["OrderId"];
            Assert.Contains("3ds/challenge", (string)preorder["Submit"]);
            // The stored HTML for the purchase must equal the Submit returned by the preorder.
            Assert.Equal((string)preorder["Submit"], (string)Payload(Get(C + "GetHTMLResponseByPurchaseID/" + preorder["IDPurchase"])));
            var confirm = Call("OrderConfirm", new { PaymentExtraInfo = Card(Approved, invoice) });
            Assert.True((bool)confirm["IsValid"]);
            // Confirming the same invoice a second time gives CARVAL0001.
            AssertCode("CARVAL0001", Call("OrderConfirm", new { PaymentExtraInfo = Card(Approved, invoice) }));
            var saved = (string)Payload(confirm)["IDSavedCard"];
            // IsCardToSave produces an IDSavedCard. Inactivating it succeeds once, then returns
            // false.
            Assert.True((bool)Payload(Call("InactivateSavedCard/", new { IDSavedCard = saved })));
            Assert.False((bool)Payload(Call("InactivateSavedCard/", new { IDSavedCard = saved })));
            // The path is client 1 followed by two numeric segments, with TokenOf(1) supplying the
            // headers. A confirmed order shows Status 3.
            var history = Payload(Get(C + "GetPurchaseByIDClientJSON/1/1/100", TokenOf(1)))["Purchases"];
            Assert.Equal(3, (int)history.Single(p => (string)p["InvoiceNumber"] == invoice)["Status"]);
        }

        [Fact]
        public void PreordersThroughFACAndPowerTranz()
        {
            // The FAC preorder accepts the Declined card and returns a challenge. The refusal
            // comes at OrderConfirm with CHKERR0001.
            var fac = Payload(Call("PreorderFAC", new { IdCart = ReadyCart(), IdClient = 1, PaymentExtraInfo = Card(Declined) }));
            Assert.Contains("/fac/3ds/challenge", (string)fac["Submit"]);
            var declined = Call("OrderConfirm", new { PaymentExtraInfo = Card(Declined, (string)fac["OrderId"]) });
            Assert.Equal("CHKERR0001", Code(declined));
            var cart = ReadyCart();
            var tranz = Payload(Call("PreorderPowerTranz", new { IdCart = cart, IdClient = 1, PaymentExtraInfo = Card(Approved) }));
            // The PowerTranz challenge HTML is fetched by purchase id through its own operation.
            // Confirmation goes through the common OrderConfirm.
            Assert.Contains("/powertranz/3ds/challenge", (string)Payload(Get(C + "GetPowerTranzHTMLResponseByPurchaseID/" + tranz["IDPurchase"])));
            Assert.True((bool)Call("OrderConfirm", new { PaymentExtraInfo = Card(Approved, (string)tranz["OrderId"]) })["IsValid"]);
        }

        [Fact]
        public void AppChargeThroughFAC()
        {
            // APP- plus ten hex characters gives an invoice number unused by earlier runs.
            string invoice = "APP-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // Amex gives APPVAL0003. The approved card returns the challenge HTML in Parameters,
            // and the same HTML is kept under the invoice number.
            AssertCode("APPVAL0003", Call("APPPreorder3DSecure", new { IDClient = 1, Amount = 2500m, PaymentExtraInfo = Card(Amex), InvoiceNumber = invoice, Source = "APP" }));
            var preorder = Call("APPPreorder3DSecure", new { IDClient = 1, Amount = 2500m, PaymentExtraInfo = Card(Approved), InvoiceNumber = invoice, Source = "APP" });
            Assert.Contains("/fac/3ds/challenge", (string)preorder["Parameters"]);
            Assert.Equal((string)preorder["Parameters"], (string)Payload(Get(C + "GetAPPHTMLResponseByOrderID/" + invoice)));
            // A checkout without the 3-D Secure response gives APPVAL0004. Once one checkout
            // succeeds, both a second checkout and a new preorder on that invoice give APPVAL0001.
            AssertCode("APPVAL0004", Call("APPCheckout3DSecure", new { InvoiceNumber = invoice }));
            Assert.True((bool)Call("APPCheckout3DSecure", new { InvoiceNumber = invoice, FACRedirect3DSecureResponse = new { OrderID = invoice } })["IsValid"]);
            AssertCode("APPVAL0001", Call("APPCheckout3DSecure", new { InvoiceNumber = invoice, FACRedirect3DSecureResponse = new { OrderID = invoice } }));
            AssertCode("APPVAL0001", Call("APPPreorder3DSecure", new { IDClient = 1, Amount = 2500m, PaymentExtraInfo = Card(Approved), InvoiceNumber = invoice, Source = "APP" }));
            // The user and password travel as pUser and pPassword headers. The right pair returns
            // Amount 2500 and Response 1, while a wrong password leaves Responsetext null.
            var answer = Get(C + "GetAPPFACResponse/" + invoice, "pUser", "appfac", "pPassword", "appfac-local-password");
            Assert.Equal(2500m, (decimal)answer["Amount"]);
            Assert.Equal(1, (int)answer["Response"]);
            Assert.Equal(JTokenType.Null, Get(C + "GetAPPFACResponse/" + invoice, "pUser", "appfac", "pPassword", "wrong")["Responsetext"].Type);
        }

        [Fact]
        public void ExternalChargeThroughPowerTranz()
        {
            string order = "EXT-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // The Declined card still gets a preorder. Its HTML is kept under the order id, and
            // the checkout gives CHKERR0001.
            var preorder = Call("ExternalPowerTranzPreorder", new { IDClient = 1, Amount = 1800m, PaymentExtraInfo = Card(Declined), InvoiceNumber = order, Source = "WEB" });
            Assert.Equal((string)preorder["Parameters"], (string)Payload(Get(C + "GetExternalPowerTranzHTMLResponseByOrderID/" + order)));
            Assert.Equal("CHKERR0001", Code(Call("ExternalPowerTranzCheckout", new { InvoiceNumber = order, FACRedirect3DSecureResponse = new { OrderID = order } })));
            // Amount 0 gives APPVAL0002 even with the Approved card.
            Assert.Equal("APPVAL0002", Code(Call("ExternalPowerTranzPreorder", new { IDClient = 1, Amount = 0m, PaymentExtraInfo = Card(Approved), InvoiceNumber = order, Source = "WEB" })));
        }

        [Fact]
        public void FailedPurchaseRollbackReopensTheCart()
        {
            var cart = ReadyCart("1004", 2);
            long purchase = (long)Payload(Call("Preorder", new { IdCart = cart, IdClient = 2, PaymentExtraInfo = Card(Approved) }))["IDPurchase"];
            // An APP token generated for client "1" on client 2's purchase gives TOKEN0001. The
            // WEB source with no usertoken gives TOKEN0003.
            AssertCode("TOKEN0001", Get(C + "FailedPurchaseRollback/" + purchase + "/2", "source", "APP", "usertoken", Encryption.GenerateToken("1")));
            // Client 1 with a valid token of its own gets false, since the purchase belongs to
            // client 2.
            Assert.False((bool)Payload(Get(C + "FailedPurchaseRollback/" + purchase + "/1", TokenOf(1))));
            AssertCode("TOKEN0003", Get(C + "FailedPurchaseRollback/" + purchase + "/2", "source", "WEB"));
            var rollback = Get(C + "FailedPurchaseRollback/" + purchase + "/2", "source", "APP", "usertoken", Encryption.GenerateToken("2"));
            Assert.True((bool)Payload(rollback));
            // A successful rollback sets the cart back to CartStatus 0.
            Assert.Equal(0, (int)Summary(cart)["CartStatus"]);
            // Client 9 has no such purchase, which gives ROLLB0001.
            Assert.Equal("ROLLB0001", Code(Get(C + "FailedPurchaseRollback/" + purchase + "/9", TokenOf(9))));
        }

        [Fact]
        public void FavoriteProducts()
        {
            // Next(1000, 100000) picks a client from 1000 to 99999. A favorite of 100602 left by
            // an earlier run is then unlikely to trigger FAVVAL0004 on the first save.
            int client = new Random().Next(1000, 100000);
            // An unknown SKU gives FAVVAL0002. Saving 100602 a second time gives FAVVAL0004 even
            // with a different quantity.
            Assert.Equal("FAVVAL0002", Code(Call("SaveProductAsFavorite/", new { IdClient = client, Product = new { Sku = "nope", Quantity = 1 } })));
            Assert.Equal("OK0001", Code(Call("SaveProductAsFavorite/", new { IdClient = client, Product = new { Sku = "100602", Quantity = 2 } })));
            Assert.Equal("FAVVAL0004", Code(Call("SaveProductAsFavorite/", new { IdClient = client, Product = new { Sku = "100602", Quantity = 1 } })));
            var favorite = Payload(Get(C + "GetClientFavoriteProducts/" + client)).Single(f => (string)f["Sku"] == "100602");
            int id = (int)favorite["IDClientFavoriteProduct"];
            Assert.Equal("Cepillo dental suave Rosado", (string)Payload(Get(C + "GetClientFavoriteProduct/" + id))["Name"]);
            Assert.Equal("FAVVAL0001", Code(Get(C + "GetClientFavoriteProduct/99999")));
            // The seed favorite 1 of client 1 loads 1001 into a cart id that was never created, so
            // loading also creates the cart.
            Assert.Equal("1001", (string)Payload(Call("LoadFavoriteProductToCart", new { IdCart = Guid.NewGuid(), IdClient = 1, IdFavoriteProduct = 1 }))["ProductQueue"][0]["Sku"]);
            var cart = Guid.NewGuid();
            var loaded = Call("LoadFavoriteProductToCart", new { IdCart = cart, IdClient = client, IdFavoriteProduct = id });
            // The loaded line keeps the saved quantity of 2, and it counts toward
            // GetTotalOfProducts.
            Assert.Equal(2, (int)Payload(loaded)["ProductQueue"][0]["Quantity"]);
            Assert.Equal(2, (int)Payload(Call("GetTotalOfProducts", new { IdCart = cart })));
            Assert.Equal("OK0001", Code(Call("DeleteClientFavoriteProduct", new { IdClient = client, IdFavoriteProduct = id })));
            // A second delete of the same favorite gives INF0001.
            Assert.Equal("INF0001", Code(Call("DeleteClientFavoriteProduct", new { IdClient = client, IdFavoriteProduct = id })));
        }

        [Fact]
        public void FavoriteOrders()
        {
            var cart = NewCart(2);
            Add(cart, new { Sku = "1008", Quantity = 3, AddToQueue = true });
            string name = "Mensual " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // Client 1 cannot save client 2's cart, which gives FAVVAL0004. The unique name makes
            // the second save by client 2 the only duplicate, FAVVAL0005.
            Assert.Equal("FAVVAL0004", Code(Call("SaveCartAsFavorite", new { IdCart = cart, IdClient = 1, FavoriteOrderName = name })));
            Assert.True((bool)Call("SaveCartAsFavorite", new { IdCart = cart, IdClient = 2, FavoriteOrderName = name })["IsValid"]);
            Assert.Equal("FAVVAL0005", Code(Call("SaveCartAsFavorite", new { IdCart = cart, IdClient = 2, FavoriteOrderName = name })));
            int order = (int)Payload(Get(C + "GetFavoriteOrders/2", TokenOf(2))).Single(o => (string)o["Name"] == name)["IDClientFavoriteOrder"];
            // Without a usertoken the APP source gives TOKEN0003.
            AssertCode("TOKEN0003", Get(C + "GetFavoriteOrders/2", "source", "APP"));
            var newCart = Guid.NewGuid();
            var loaded = Payload(Call("LoadFavoriteOrder", new { IdCart = newCart, IdClient = 2, IdFavoriteOrder = order }));
            // Loading into a new GUID returns that GUID as the cart id, with the saved quantity of
            // 3.
            Assert.Equal(newCart, (Guid)loaded["IdCart"]);
            Assert.Equal(3, (int)loaded["ProductQueue"][0]["Quantity"]);
            Assert.True((bool)Call("DeleteFavoriteOrder", new { IdClient = 2, IdFavoriteOrder = order })["IsValid"]);
            // After the delete, loading the same favorite order fails.
            Assert.False((bool)Call("LoadFavoriteOrder", new { IdCart = newCart, IdClient = 2, IdFavoriteOrder = order })["IsValid"]);
        }

        [Fact]
        public void PurchaseHistoryAndCopyToCart()
        {
            var cart = ReadyCart("1008", 2);
            Call("CartCheckout", new { IdCart = cart, PaymentExtraInfo = Card(Approved) });
            var purchases = Payload(Get(C + "GetPurchaseByIDClientJSON/2/1/100", TokenOf(2)))["Purchases"];
            // The purchase is found by its IdCart, because client 2 may have earlier purchases
            // from other runs.
            var purchase = purchases.First(p => (string)p["IdCart"] == cart.ToString());
            Assert.Equal("1008", (string)purchase["Details"][0]["Sku"]);
            // CopyPurchaseToCart returns true in Parameters. The copied 1008 then shows up in the
            // cart GetOrCreateCart returns for client 2 when no cart id is given.
            Assert.True((bool)Get(C + "CopyPurchaseToCart/" + purchase["IDPurchase"] + "/2")["Parameters"]);
            var open = Payload(Call("GetOrCreateCart", new { IdClient = 2 }));
            Assert.Contains("1008", open["ProductQueue"].Select(l => (string)l["Sku"]));
            // A non-numeric client gives TOKEN0004 and a non-numeric second segment gives
            // PROLIST0001. Client 3 has no purchases, which gives INF0001, and the WEB source
            // without a token gives TOKEN0003.
            AssertCode("TOKEN0004", Get(C + "GetPurchaseByIDClientJSON/x/1/10"));
            AssertCode("PROLIST0001", Get(C + "GetPurchaseByIDClientJSON/2/x/10"));
            AssertCode("INF0001", Get(C + "GetPurchaseByIDClientJSON/3/1/10", TokenOf(3)));
            AssertCode("TOKEN0003", Get(C + "GetPurchaseByIDClientJSON/2/1/10", "source", "WEB"));
        }

        [Fact]
        public void ProductSetPriceAndConstraints()
        {
            // The set price is returned bare in Parameters. Product set 1 with 2 is not valid.
            Assert.Equal(4800m, (decimal)Get(C + "GetProductsetPrice/4/1")["Parameters"]);
            Assert.False((bool)Get(C + "GetProductsetPrice/1/2")["IsValid"]);
            Assert.Equal(new[] { "Analgésicos", "Vitaminas" }, Names(Get(C + "GetProductsetCategoriesConstraints"), "CategoryName"));
        }

        [Fact]
        public void SaveExternalPurchase()
        {
            var request = new { IDClient = 2, IdShop = 1, IdDeliveryMethod = 2, IdPaymentMethod = 1, Authorization = "A1B2C3", Reference = "R-77",
                Products = new[] { new { Sku = "1003", Quantity = 2 } }, ArrayOfInventoryDetail = new[] { new { Sku = "1003", ShopCode = "SJ01", Quantity = 2 } }, UserID = "master", ProgID = "ECM" };
            var saved = Call("SaveExternalPurchase", request);
            // This operation answers Success, Response.Code and ExternalID, with no IsValid.
            // ExternalID is a string holding a positive number.
            Assert.True((bool)saved["Success"]);
            Assert.Equal("OK0001", (string)saved["Response"]["Code"]);
            Assert.True(long.Parse((string)saved["ExternalID"]) > 0);
            // The inventory detail names 1004 while the product is 1003, which gives ERROR002.
            // UserID and ProgID are not sent this time.
            var badInventory = Call("SaveExternalPurchase", new { request.IDClient, request.IdShop, request.IdDeliveryMethod, request.IdPaymentMethod, request.Authorization,
                request.Products, ArrayOfInventoryDetail = new[] { new { Sku = "1004", ShopCode = "SJ01", Quantity = 1 } } });
            Assert.False((bool)badInventory["Success"]);
            Assert.Equal("ERROR002", (string)badInventory["Response"]["Code"]);
            // Client 3 with products alone gives EXTERPURC0001.
            Assert.Equal("EXTERPURC0001", (string)Call("SaveExternalPurchase", new { IDClient = 3, request.Products })["Response"]["Code"]);
        }

        [Fact]
        public void EmptyShapes()
        {
            // Only the HTTP status of these operations is checked.
            Assert.True(Post(C + "getEmptyCart", "{}").IsSuccessStatusCode);
            Assert.True(Post(C + "getDummyReducedProduct", "{}").IsSuccessStatusCode);
            Assert.True(Post(C + "getCreditCard", "{}").IsSuccessStatusCode);
        }
    }
}
