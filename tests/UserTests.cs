/*
 * Drives the User.svc endpoints over HTTP and checks their result codes and payloads. Each test
 * sends a request with User, Call or Get, unwraps the answer with Payload or Code, and either
 * compares a value or, through AssertCode, expects a failure with a given code. Register creates
 * fresh accounts and LastMail reads the mail the service queued, so the validation, password
 * recovery and login-code flows can pull their token or code out of a message body. Most tests
 * depend on seeded records such as clients 1 and 2, their addresses, shops and location data, and
 * some of them change that data.
 */
using Lanlanix.BLCart.Setting;
using Lanlanix.DALCart;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Xunit;
using static Lanlanix.Tests.BombaCartTests;
using static Lanlanix.Tests.CartTests;
using static Lanlanix.Tests.Host;

namespace Lanlanix.Tests
{
    // User.svc: accounts, sign-in and its token, login codes, addresses, coupons, cards and logs.
    public class UserTests
    {
        /// <summary>
        /// Route prefix for every operation; it ends in a slash, so operation names and path
        /// arguments are appended directly.
        /// </summary>
        const string U = "User.svc/";
        /// <summary>
        /// Seeded client: later checks show this is client 1, whose password is "Clave-Ana1".
        /// </summary>
        const string Ana = "ana.mora@example.com";

        /// <summary>
        /// Posts the body to the named User.svc operation and returns the parsed JSON response.
        /// </summary>
        static JObject User(string operation, object body)
        {
            return Call(U, operation, body);
        }

        /// <summary>
        /// A failed call must have IsValid false and carry the expected code; the order lets a
        /// success show up as a plain false rather than as a code mismatch.
        /// </summary>
        static void AssertCode(string code, JObject r)
        {
            Assert.False((bool)r["IsValid"]);
            Assert.Equal(code, Code(r));
        }

        // The last message queued for the address (read from the mail queue, as a mail reader would)
        static string LastMail(string to)
        {
            // A new context on each call sees the rows the service wrote, and the highest
            // IDQueuedEmail counts as the latest. First throws when nothing was queued for the
            // address, which fails the test.
            using (var db = new LanlanixBaseCartEntities())
                return db.EmailQueue.Where(m => m.To == to).OrderByDescending(m => m.IDQueuedEmail).First().Body;
        }

        // A new client registered through User.svc; returns its e-mail
        static string Register(string password = "Clave-Nueva1")
        {
            string email = "u" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
            // Parameters is a JSON string nested in the body and built by concatenation. The
            // identification is "1" plus Next(10000000, 99999999), whose upper bound is exclusive,
            // so it runs from 110000000 to 199999998.
            var saved = User("SaveClient/", new { Parameters = "{\"Name\":\"Rita\",\"LastName\":\"Mena\",\"Email\":\"" + email + "\",\"Identification\":\"1" + new Random().Next(10000000, 99999999) + "\",\"Password\":\"" + password + "\"}" });
            // OK0001 is the success code for a saved client.
            Assert.Equal("OK0001", Code(saved));
            return email;
        }

        [Fact]
        public void SignInGivesTheTokenThatOpensPrivateRoutes()
        {
            // The operation name is used exactly as the service spells it. The sign-in payload
            // carries UserToken, which private routes read from the "usertoken" header.
            var signedIn = Payload(User("VaidateUserAccount", new { Login = Ana, Password = "Clave-Ana1" }));
            string token = (string)signedIn["UserToken"];
            var addresses = Payload(Call(U, "GetClientAddressProfile", new { IdClient = 1 }, "usertoken", token));
            Assert.Equal("Casa", (string)addresses.Single()["Name"]);
            // Header arguments come as name, value pairs.
            var headers = new[] { "source", "APP", "usertoken", token };
            // Client 1's token is refused for client 2's cards with TOKEN0001. For client 1, any
            // result other than a token error passes.
            AssertCode("TOKEN0001", Get(U + "GetAllActiveSavedCardsByIDClient/2", headers));
            Assert.NotEqual("TOKEN0001", Code(Get(U + "GetAllActiveSavedCardsByIDClient/1", headers)));
            // With no usertoken header at all, the answer is TOKEN0003.
            AssertCode("TOKEN0003", Get(U + "UpdateInformedConsent/1", "source", "APP"));
            // The APP variant accepts an identification number as the login.
            Assert.Equal("Luis", (string)Payload(User("VaidateUserAccountAPP", new { Login = "204560789", Password = "Clave-Luis2" }))["Name"]);
            // Wrong password, known account with a rejected state and unknown login each map to
            // their own USRVAL code.
            AssertCode("USRVAL0002", User("VaidateUserAccount", new { Login = Ana, Password = "otra" }));
            AssertCode("USRVAL0003", User("VaidateUserAccount", new { Login = "marta.solis@example.com", Password = "Clave-Ana1" }));
            AssertCode("USRVAL0001", User("VaidateUserAccount", new { Login = "nadie@example.com", Password = "x" }));
        }

        [Fact]
        public void RegisterAndValidateTheAccount()
        {
            string email = Register();
            // A freshly registered account starts unvalidated.
            Assert.False((bool)Payload(Get(U + "GetAccountValidationStatus/" + email)));
            Assert.True((bool)Payload(Get(U + "SendValidationAccountEmail/" + email)));
            // The token is whatever follows the last '/' in the mail body, so the link must end
            // the message.
            string token = LastMail(email).Split('/').Last();
            // A malformed token is rejected with ACCVAL0001 rather than returning false.
            AssertCode("ACCVAL0001", Get(U + "ValidateAccount/no-es-un-token"));
            Assert.True((bool)Payload(Get(U + "ValidateAccount/" + token)));
            Assert.True((bool)Payload(Get(U + "GetAccountValidationStatus/" + email)));
            AssertCode("INF0001", Get(U + "GetAccountValidationStatus/nadie@example.com"));
            // The client id is looked up so the consent update can be sent with that client's own
            // token.
            int id = (int)Payload(Get(U + "GetClientByEmailFullData/" + email))["IDClient"];
            Assert.False((bool)Payload(Get(U + "VerifyInformedConsent/" + email)));
            Assert.True((bool)Payload(Get(U + "UpdateInformedConsent/" + id, TokenOf(id))));
            Assert.True((bool)Payload(Get(U + "VerifyInformedConsent/" + email)));
        }

        [Fact]
        public void LandingRegistration()
        {
            string email = "l" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
            // Landing registration uses the same Parameters JSON shape as SaveClient.
            Assert.Equal("OK0001", Code(User("SaveClientLanding/", new { Parameters = "{\"Name\":\"Leo\",\"LastName\":\"Cruz\",\"Email\":\"" + email + "\",\"Identification\":\"112223334\",\"Password\":\"x1\"}" })));
            var landing = Payload(Get(U + "GetClientLandingByArgument/" + email));
            // Clients registered through the landing have IdRegistrationType 2.
            Assert.Equal(2, (int)landing["IdRegistrationType"]);
            Assert.True((bool)Payload(User("UpdateRegistrationType", new { IdClient = (int)landing["IDClient"], IdRegistrationType = 1 })));
            // Once the type is switched to 1, the landing lookup no longer finds the client, and
            // Ana is not found either.
            AssertCode("INF0001", Get(U + "GetClientLandingByArgument/" + email));
            AssertCode("INF0001", Get(U + "GetClientLandingByArgument/" + Ana));
        }

        [Fact]
        public void RecoverThePassword()
        {
            string email = Register();
            // The password-change flag stays false until a recovery is requested.
            Assert.False((bool)Payload(Get(U + "ValidatePasswordChangeByEmailOrIdentification/" + email)));
            Assert.True((bool)Payload(Get(U + "RecoverPassword/" + email)));
            Assert.Contains("https://tienda.lanlanix.example/cambiar-clave/", LastMail(email));
            Assert.True((bool)Payload(Get(U + "ValidatePasswordChangeByEmailOrIdentification/" + email)));
            // The APP variant mails a link with the app's own scheme instead of the web address.
            Assert.True((bool)Payload(Get(U + "RecoverPasswordAPP/" + email)));
            Assert.Contains("lanlanix://cambiar-clave/", LastMail(email));
            AssertCode("INF0001", Get(U + "RecoverPassword/nadie@example.com"));
        }

        [Fact]
        public void SignInWithALoginCode()
        {
            Assert.True((bool)Payload(User("ValidateAndGenerateLoginCode/", new { Email = Ana, Channel = "EMAIL" })));
            // The code is the last space-separated word of the mail.
            string code = LastMail(Ana).Split(' ').Last();
            var client = Payload(User("LoginCodeVerificationPOST/", new { Email = Ana, Code = code }));
            // Decrypting the returned token gives "1", the id of Ana's client record; the expired
            // flag is not checked.
            Assert.Equal("1", Encryption.DecryptToken((string)client["UserToken"], out bool expired));
            // The same code is refused on second use with LGNCOD0002.
            AssertCode("LGNCOD0002", User("LoginCodeVerificationPOST/", new { Email = Ana, Code = code }));
            User("ValidateAndGenerateLoginCode/", new { Email = Ana, Channel = "EMAIL" });
            // The GET variant takes "email,code" encrypted, with the Base64 made path-safe: '='
            // padding removed, '+' to '-' and '/' to '_'.
            string argument = Encryption.EncryptData(Ana + "," + LastMail(Ana).Split(' ').Last()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            Assert.Equal(1, (int)Payload(Get(U + "LoginCodeVerification/" + argument))["IDClient"]);
            // Each refusal has its own code; Luis asking for SMS gets LGNCOD0003, matching that
            // ValidateSMSAvailable finds no phone for him.
            AssertCode("LGNCOD0001", User("ValidateAndGenerateLoginCode/", new { Email = "marta.solis@example.com", Channel = "EMAIL" }));
            AssertCode("LGNCOD0003", User("ValidateAndGenerateLoginCode/", new { Email = "luis.rojas@example.com", Channel = "SMS" }));
            Assert.True((bool)Payload(User("ValidateSMSAvailable/", new { Email = Ana })));
            AssertCode("INF0001", User("ValidateSMSAvailable/", new { Email = "luis.rojas@example.com" }));
            // Only the last four digits of the phone are shown.
            Assert.Equal("****0001", (string)Payload(User("GetSinglePhoneByEmail/", new { Email = Ana })));
            AssertCode("INF0001", User("GetSinglePhoneByEmail/", new { Email = "luis.rojas@example.com" }));
        }

        [Fact]
        public void ClientLookups()
        {
            Assert.True((bool)Payload(Get(U + "ValidateActiveUser/1")));
            AssertCode("USRVAL0003", Get(U + "ValidateActiveUser/3"));
            // A non-numeric id fails type checking with PROPTYP001 before any lookup.
            AssertCode("PROPTYP001", Get(U + "ValidateActiveUser/uno"));
            // Either an identification or an e-mail is accepted; an unknown one gives false, not
            // an error.
            Assert.True((bool)Payload(Get(U + "ValidateUserEmailOrIdentification/112340567")));
            Assert.False((bool)Payload(Get(U + "ValidateUserEmailOrIdentification/nadie@example.com")));
            var ana = Payload(Get(U + "GetClientByEmailFullData/" + Ana));
            // PasswordHash is present in the full data but always null.
            Assert.Equal(JTokenType.Null, ana["PasswordHash"].Type);
            Assert.Equal("Luis", (string)Payload(Get(U + "GetClientByIdentificationFullData/204560789"))["Name"]);
            AssertCode("INF0001", Get(U + "GetClientByIdentificationFullData/000000000"));
            Assert.Equal("luis.rojas@example.com", (string)Payload(User("GetReducedClient/", new { IdClient = 2 }))["Email"]);
            Assert.Equal("Vargas", (string)Payload(Get(U + "GetPersonData/114560789"))["FirstLastName"]);
            AssertCode("INF0001", Get(U + "GetPersonData/000000000"));
            Assert.Equal("Ana", (string)Payload(User("GetClientPersonalInfo", new { IdClient = 1, UserToken = Encryption.GenerateToken("1") }))["Name"]);
            // A token generated for client 2 does not open client 1's data, so the token in the
            // body must match IdClient.
            AssertCode("TOKEN0001", User("GetClientPersonalInfo", new { IdClient = 1, UserToken = Encryption.GenerateToken("2") }));
        }

        [Fact]
        public void AddressesAndNearestShops()
        {
            var near = Payload(Call(U, "GetClientAddressLocationProfile", new { IdClient = 2, Location = new { Latitude = 10.0m, Longitude = -84.2m } }, TokenOf(2)));
            // Both the set and the order of the returned address names are checked.
            Assert.Equal(new[] { "Casa de playa", "Oficina" }, near.Select(a => (string)a["Name"]));
            // Address 3 belongs to client 2, so deleting it as client 1 gives INF0001.
            AssertCode("INF0001", Call(U, "DeleteAddress/", new { Parameters = "{\"IdClientAddress\":3,\"IdClient\":1}" }, TokenOf(1)));
            Assert.True((bool)Payload(Call(U, "DeleteAddress/", new { Parameters = "{\"IdClientAddress\":3,\"IdClient\":2}" }, TokenOf(2))));
            // Two nearby points resolve to different shops.
            Assert.Equal("AL01", (string)Payload(User("GetNearestShopAndDeliveryArea", new { Location = new { Latitude = 10.01m, Longitude = -84.21m } }))["Shop"]["Code"]);
            Assert.Equal("SJ01", (string)Payload(User("GetNearestShopAndDeliveryArea", new { Location = new { Latitude = 9.998m, Longitude = -84.117m } }))["Shop"]["Code"]);
            var escazu = Payload(User("GetNearestShopAndDeliveryAreaAPIS", new { Location = new { Latitude = 9.9187m, Longitude = -84.1390m } }));
            Assert.Equal("ES01", (string)escazu["Shop"]["Code"]);
            // A point on the shop's location gives a distance of exactly 0.
            Assert.Equal(0m, (decimal)escazu["DistanceKm"]);
            // The path segments are province, canton and district codes.
            Assert.Equal("ES01", (string)Payload(Get(U + "GetNearestShopAndDeliveryAreaByProvinveCantonDistrict/1/102/10201"))["Shop"]["Code"]);
            // No shop serves province 4, and a non-numeric canton fails with PROPTYP001.
            AssertCode("INF0001", Get(U + "GetNearestShopAndDeliveryAreaByProvinveCantonDistrict/4/402/40201"));
            AssertCode("PROPTYP001", Get(U + "GetNearestShopAndDeliveryAreaByProvinveCantonDistrict/1/x/10201"));
            var tree = Payload(Get(U + "GetFullLocationInfo"));
            // Provinces come back sorted by name, so index 3 is San José, and its third canton has
            // three districts.
            Assert.Equal(new[] { "Alajuela", "Cartago", "Heredia", "San José" }, tree.Select(p => (string)p["Name"]));
            Assert.Equal(3, tree[3]["Cantons"][2]["Districts"].Count());
        }

        [Fact]
        public void CouponsOnACart()
        {
            var cart = NewCart(2, "1001", 1, "1007", 1);
            // The last path segment is the action.
            string url = U + "AddOrDeleteCuponToCart/" + cart + "/REGALO5000/";
            Assert.Equal("CPNOK0001", Code(Get(url + "add")));
            // "Delete" and "delete" are both understood as actions; deleting a coupon that is no
            // longer on the cart fails with CPNVAL0005, not ACTTYP0001.
            Assert.Equal("CPNDEL0001", Code(Get(url + "Delete")));
            AssertCode("CPNVAL0005", Get(url + "delete"));
            AssertCode("ACTTYP0001", Get(url + "swap"));
            // A cart id that is not a GUID fails with GUIDTYP001.
            AssertCode("GUIDTYP001", Get(U + "AddOrDeleteCuponToCart/x/REGALO5000/add"));
            // The certificate variant takes a numeric last segment; "x" fails with PROPTYP001.
            Assert.Equal("CPNOK0001", Code(Get(U + "AddOrDeleteCuponToCartWithCertificate/" + cart + "/PANAL500/add/7")));
            AssertCode("PROPTYP001", Get(U + "AddOrDeleteCuponToCartWithCertificate/" + cart + "/PANAL500/add/x"));
            // REGALO5000 was removed, so only PANAL500 is left and the discount is 500.
            Assert.Equal(500m, (decimal)Payload(Get(U + "ApplyDiscount/" + cart))["PurchaseInfo"]["CouponDiscount"]);
            // An unknown cart id gives CARVAL0001.
            AssertCode("CARVAL0001", Get(U + "ApplyDiscount/" + Guid.NewGuid()));
        }

        [Fact]
        public void SavedCardsAndCardTypes()
        {
            // A full Cart.svc checkout with IsCardToSave is the way the test gets a saved card id.
            var cart = NewCart(2, "1008", 1);
            Call("Cart.svc/", "AddAddressToCart", new { IdCart = cart, Address = new { IdDeliveryMethod = 2, IdShop = 1 } });
            Call("Cart.svc/", "AddPaymentMethodToCart", new { IdCart = cart, PaymentMethod = new { IDPaymentMethod = 1 } });
            var preorder = Payload(Call("Cart.svc/", "Preorder", new { IdCart = cart, IdClient = 2, PaymentExtraInfo = Card(Approved), IsCardToSave = true }));
            string saved = (string)Payload(Call("Cart.svc/", "OrderConfirm", new { PaymentExtraInfo = Card(Approved, (string)preorder["OrderId"]) }))["IDSavedCard"];
            var cards = Payload(Get(U + "GetAllActiveSavedCardsByIDClient/2", TokenOf(2)));
            // The mask keeps the first six and the last four digits.
            Assert.Equal("411111******1111", (string)cards.Single(c => (string)c["IDSavedCard"] == saved)["CardMask"]);
            Assert.True((bool)Payload(Get(U + "InactivateSavedCard/" + saved)));
            // A second inactivation finds no active card and gives INF0001.
            AssertCode("INF0001", Get(U + "InactivateSavedCard/" + saved));
            AssertCode("GUIDTYP001", Get(U + "InactivateSavedCard/x"));
            // Card type names come back sorted.
            Assert.Equal(new[] { "Mastercard", "Visa" }, Names(Get(U + "GetAllActiveCardTypes")));
        }

        [Fact]
        public void ListsLogsAndContactMessages()
        {
            Assert.Equal(3, Payload(Get(U + "GetAllClientTypes")).Count());
            Assert.Equal(new[] { "Consulta sobre un pedido", "Queja" }, Names(Get(U + "GetAllVisibleClientInteractionSubject"), "Description"));
            Assert.True((bool)Payload(User("InsertDatalakeLoginEcommerce", new { IDClient = 1, Source = "WEB" })));
            // Without IDClient the login log is not written and the call gives INF0001.
            AssertCode("INF0001", User("InsertDatalakeLoginEcommerce", new { Source = "WEB" }));
            Assert.True((bool)Payload(User("InsertBannerClickLog", new { IDImageFile = 1, IDClient = 1 })));
            AssertCode("INF0001", User("InsertBannerClickLog", new { IDImageFile = 999 }));
            Assert.True((bool)Payload(User("InsertPromotionalWidgetClickLog", new { Widget = "inicio-arriba", Sku = "1001" })));
            AssertCode("INF0001", User("InsertPromotionalWidgetClickLog", new { Sku = "1001" }));
            var message = User("ClientInteractionRequest", new { Parameters = "{\"IDClientInteractionSubject\":2,\"Email\":\"visita@example.com\",\"Message\":\"El pedido llegó incompleto\"}" });
            Assert.True((int)Payload(message)["IDClientInteraction"] > 0);
            // A message on subject 2 is mailed on to the quality address with its text.
            Assert.Contains("El pedido llegó incompleto", LastMail("calidad@lanlanix.example"));
            // A missing e-mail with subject 3 yields two validation codes, listed in this order.
            Assert.Equal(new[] { "CLINTVAL0001", "CLINTVAL0003" }, User("ClientInteractionRequest", new { Parameters = "{\"IDClientInteractionSubject\":3,\"Message\":\"x\"}" })["Messages"].Select(m => (string)m));
        }

        [Fact]
        public void AesRoundTripAndTypeCarriers()
        {
            // TestAes answers with the JSON string "OK", quotes included.
            Assert.Equal("\"OK\"", GetText(U + "TestAes"));
            // The dummy operations are only checked to answer with a success status to an empty
            // JSON body; the operation name labels any failure.
            foreach (var operation in new[] { "getDummyClient", "getDummyClientFullEntity", "getDummyAddressRequest", "getDummyFullLocationInfo",
                "getDummyClientInteraction", "getDummyClientInteractionSubject", "getDummyNearestShopAndDeliveryAreaResult", "getDummyAddOrDeleteCouponResult" })
                Assert.True(Post(U + operation, "{}").IsSuccessStatusCode, operation);
        }
    }
}
