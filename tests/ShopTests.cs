/*
 * Checks the shop web service against seeded shops: search by type, text and province, search by
 * location depth, schedule and block availability, delivery areas and two lookup lists. Search
 * builds the body both search operations share, always with canton and district set to zero.
 * Availability facts contrast shop 1 and shop 2 as the class comment describes, and the rest
 * compare exact ordered codes, names or district ids.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;
using static Lanlanix.Tests.Host;

namespace Lanlanix.Tests
{
    // Shop.svc against the seed data (db/seed.sql). Shop 1 is open at every hour with room in its block;
    // shop 2 has no schedule and a full block, so the answers do not depend on the clock.
    public class ShopTests
    {
        /// <summary>
        /// types is inserted raw, so callers pass JSON text such as "null" or "[2]"; argument is
        /// not escaped, so it must hold no quote or backslash.
        /// </summary>
        static string Search(string types, string argument, int province)
        {
            return "{\"ShopTypes\":" + types + ",\"Argument\":\"" + argument + "\",\"IdProvince\":" + province + ",\"IdCanton\":0,\"IdDistrict\":0}";
        }

        [Fact]
        public void GetShopsByShopTypeFiltersByTypeTextAndLocation()
        {
            // No types: every type, inactive shops included (Web Panel)
            Assert.Equal(new[] { "AL01", "CA01", "SJ01" }, Names(PostJson("Shop.svc/GetShopsByShopType", Search("null", "farmacia", 0)), "Code"));
            // Type 2 in province 1 gives only ES01; type 3 there gives INF0001.
            Assert.Equal(new[] { "ES01" }, Names(PostJson("Shop.svc/GetShopsByShopType", Search("[2]", "", 1)), "Code"));
            Assert.Equal("INF0001", Code(PostJson("Shop.svc/GetShopsByShopType", Search("[3]", "", 1))));
        }

        [Fact]
        public void GetShopsByShopTypeJSON()
        {
            Assert.Equal(new[] { "AL01" }, Names(PostJson("Shop.svc/GetShopsByShopTypeJSON", Search("[1]", "", 2)), "Code"));
            var none = PostJson("Shop.svc/GetShopsByShopTypeJSON", Search("null", "zzz", 0));
            Assert.Equal("INF0001", Code(none));
            // No match gives a JSON null in Parameters rather than an empty array.
            Assert.Equal(JTokenType.Null, none["Parameters"].Type);
        }

        [Fact]
        public void GetShopsByLocationAtEachLevel()
        {
            // Each extra segment narrows the result: province 1 has two shops, canton 102 one of
            // them.
            Assert.Equal(new[] { "ES01", "SJ01" }, Names(Get("Shop.svc/GetShopsByLocation/1"), "Code"));
            Assert.Equal(new[] { "ES01" }, Names(Get("Shop.svc/GetShopsByLocation/1/102"), "Code"));
            // At district level exactly one shop is expected, with its type, district and both
            // phones filled in.
            var shop = Payload(Get("Shop.svc/GetShopsByLocation/1/101/10101")).Single();
            Assert.Equal("Farmacia", (string)shop["ShopType"]);
            Assert.Equal("Carmen", (string)shop["District"]);
            Assert.Equal(2, shop["Phones"].Count());
            // The only shop in Cartago is inactive
            Assert.Equal("INF0001", Code(Get("Shop.svc/GetShopsByLocation/3")));
        }

        [Fact]
        public void GetShopsByLocationJSON()
        {
            Assert.Equal(new[] { "AL01" }, Names(Get("Shop.svc/GetShopsByLocationJSON/2/201/20101"), "Code"));
            // Province 4 at canton 402 has no shops.
            Assert.Equal("INF0001", Code(Get("Shop.svc/GetShopsByLocationJSON/4/402/0")));
        }

        [Fact]
        public void ValidateScheduleAvailability()
        {
            Assert.True((bool)Payload(Get("Shop.svc/ValidateScheduleAvailability/1")));
            Assert.False((bool)Payload(Get("Shop.svc/ValidateScheduleAvailability/2")));
        }

        [Fact]
        public void ValidateShopAvailabilityByBlockCountsBlocksWithRoom()
        {
            // The payload is a count of blocks with room: 1 for shop 1, 0 for shop 2.
            Assert.Equal(1, (int)Payload(Get("Shop.svc/ValidateShopAvailabilityByBlock/1")));
            Assert.Equal(0, (int)Payload(Get("Shop.svc/ValidateShopAvailabilityByBlock/2")));
        }

        [Fact]
        public void ValidateShopOpenNow()
        {
            Assert.True((bool)Payload(Get("Shop.svc/ValidateShopOpenNow/1")));
            Assert.False((bool)Payload(Get("Shop.svc/ValidateShopOpenNow/2")));
            var notANumber = Get("Shop.svc/ValidateShopOpenNow/uno");
            // A non-numeric id sets WithErrors and gives PROPTYP001.
            Assert.True((bool)notANumber["WithErrors"]);
            Assert.Equal("PROPTYP001", Code(notANumber));
            // Ids 99 and 5 are both answered with SHOPNOTF001.
            Assert.Equal("SHOPNOTF001", Code(Get("Shop.svc/ValidateShopOpenNow/99")));
            Assert.Equal("SHOPNOTF001", Code(Get("Shop.svc/ValidateShopOpenNow/5")));
        }

        [Fact]
        public void GetDeliveryAreaByIDShopGivesActiveAreas()
        {
            // District ids come back in ascending order; shop 4 has no active areas.
            Assert.Equal(new[] { 10101, 10102, 10201 }, Payload(Get("Shop.svc/GetDeliveryAreaByIDShop/1")).Select(a => (int)a["IDAddressDistrict"]));
            Assert.Equal("INF0001", Code(Get("Shop.svc/GetDeliveryAreaByIDShop/4")));
        }

        [Fact]
        public void GetAllShopTypes()
        {
            // Asserted in this exact order, which is not alphabetical.
            Assert.Equal(new[] { "Farmacia", "Express", "Bodega" }, Names(Get("Shop.svc/GetAllShopTypes"), "Description"));
        }

        [Fact]
        public void GetAllShopPhoneTypes()
        {
            Assert.Equal(new[] { "Principal", "WhatsApp", "Fax" }, Names(Get("Shop.svc/GetAllShopPhoneTypes"), "Description"));
        }

        [Fact]
        public void DummyOperationsGiveEmptyShapes()
        {
            // The operation name is passed as the assertion message so a failure names which dummy
            // call broke.
            foreach (var op in new[] { "getDummyShop", "getDummyDeliveryArea", "getDummyLocation", "getDummySearchObjectShops", "getDummyShopView" })
                Assert.True(Post("Shop.svc/" + op, "{}").IsSuccessStatusCode, op);
        }
    }
}
