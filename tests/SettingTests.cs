/*
 * Checks the settings web service against seeded data: a config lookup, the express minimum
 * purchase, provinces, cantons, districts and images by type and group. Province, canton and
 * district lists are compared as exact ordered names, and in each plain and Filtered pair shown
 * the Filtered list is a subset of the plain one. Empty results are expected as INF0001, but the
 * Parameters value differs by operation between the text "[]" and a JSON null.
 */
using Newtonsoft.Json.Linq;
using Xunit;
using static Lanlanix.Tests.Host;

namespace Lanlanix.Tests
{
    // Setting.svc against the seed data (db/seed.sql).
    public class SettingTests
    {
        [Fact]
        public void GetConfigValueReadsTheSettingsTable()
        {
            // GetText returns the raw body: a found value comes back as a JSON string, and an
            // unknown key as the JSON literal null rather than an error.
            Assert.Equal("\"3\"", GetText("Setting.svc/GetConfigValue/c_SizeAttrId"));
            Assert.Equal("null", GetText("Setting.svc/GetConfigValue/NoSuchKey"));
        }

        [Fact]
        public void GetExpressMinPurchaseAmount()
        {
            var r = Get("Setting.svc/GetExpressMinPurchaseAmount");
            Assert.True((bool)r["IsValid"]);
            // Here the payload is a bare number, not an object.
            Assert.Equal(5000m, (decimal)Payload(r));
        }

        [Fact]
        public void GetActiveProvincesLeavesOutInactiveOnes()
        {
            // Four active provinces in alphabetical order.
            Assert.Equal(new[] { "Alajuela", "Cartago", "Heredia", "San José" }, Names(Get("Setting.svc/GetActiveProvinces/")));
        }

        [Fact]
        public void GetFilteredActiveProvincesKeepsThoseWithDeliveryFromAnActiveShop()
        {
            Assert.Equal(new[] { "Alajuela", "San José" }, Names(Get("Setting.svc/GetFilteredActiveProvinces/")));
        }

        [Fact]
        public void GetFilteredActiveProvincesWithoutFranchiseKeepsValidToGoShops()
        {
            Assert.Equal(new[] { "Heredia", "San José" }, Names(Get("Setting.svc/GetFilteredActiveProvincesWithoutFranchise/")));
        }

        [Fact]
        public void GetActiveProvincesByShopType()
        {
            Assert.Equal(new[] { "San José" }, Names(Get("Setting.svc/GetActiveProvinces/2")));
            // Shop type 3 has no provinces; Parameters holds the text "[]".
            var none = Get("Setting.svc/GetActiveProvinces/3");
            Assert.False((bool)none["IsValid"]);
            Assert.Equal("INF0001", Code(none));
            Assert.Equal("[]", (string)none["Parameters"]);
        }

        [Fact]
        public void GetCantonsByIDProvince()
        {
            Assert.Equal(new[] { "Desamparados", "Escazú", "San José" }, Names(Get("Setting.svc/GetCantonsByIDProvince/1")));
            // Cantons come back alphabetically for each province.
            Assert.Equal(new[] { "Alajuela", "San Ramón" }, Names(Get("Setting.svc/GetCantonsByIDProvince/2")));
        }

        [Fact]
        public void GetFilteredCantonsByIDProvince()
        {
            Assert.Equal(new[] { "Escazú", "San José" }, Names(Get("Setting.svc/GetFilteredCantonsByIDProvince/1")));
            // Province 3 has no cantons in the filtered list.
            Assert.Equal("INF0001", Code(Get("Setting.svc/GetFilteredCantonsByIDProvince/3")));
        }

        [Fact]
        public void GetFilteredCantonsByIDProvinceWithoutFranchise()
        {
            Assert.Equal(new[] { "San José" }, Names(Get("Setting.svc/GetFilteredCantonsByIDProvinceWithoutFranchise/1")));
            var none = Get("Setting.svc/GetFilteredCantonsByIDProvinceWithoutFranchise/2");
            Assert.Equal("INF0001", Code(none));
            // Unlike GetActiveProvinces/3, the empty result here carries a JSON null.
            Assert.Equal(JTokenType.Null, none["Parameters"].Type);
            // A bad id is logged and answered with the generic error
            var bad = Get("Setting.svc/GetFilteredCantonsByIDProvinceWithoutFranchise/uno");
            // The non-numeric id gives WithErrors set and ERR0001 instead of a validation code.
            Assert.True((bool)bad["WithErrors"]);
            Assert.Equal("ERR0001", Code(bad));
        }

        [Fact]
        public void GetCantonsByIDProvinceAndShopType()
        {
            Assert.Equal(new[] { "Escazú" }, Names(Get("Setting.svc/GetCantonsByIDProvince/1/2")));
            // The shop type segment takes a comma list: "2" gives Escazú, and "1,2" gives the
            // union of both types.
            Assert.Equal(new[] { "Escazú", "San José" }, Names(Get("Setting.svc/GetCantonsByIDProvince/1/1,2")));
        }

        [Fact]
        public void GetDistrictsByIDAddressCanton()
        {
            Assert.Equal(new[] { "Escazú", "San Antonio", "San Rafael" }, Names(Get("Setting.svc/GetDistrictsByIDAddressCanton/102")));
        }

        [Fact]
        public void GetFilteredDistrictsByIDAddressCanton()
        {
            // District 103 is absent from the filtered list for canton 102 as well as answering
            // INF0001 on its own.
            Assert.Equal(new[] { "Escazú", "San Antonio" }, Names(Get("Setting.svc/GetFilteredDistrictsByIDAddressCanton/102")));
            Assert.Equal("INF0001", Code(Get("Setting.svc/GetFilteredDistrictsByIDAddressCanton/103")));
        }

        [Fact]
        public void GetFilteredDistrictsByIDAddressCantonWithoutFranchise()
        {
            Assert.Equal(new[] { "Carmen" }, Names(Get("Setting.svc/GetFilteredDistrictsByIDAddressCantonWithoutFranchise/101")));
            // Canton 101 has one district here; canton 102 has none.
            Assert.Equal("INF0001", Code(Get("Setting.svc/GetFilteredDistrictsByIDAddressCantonWithoutFranchise/102")));
        }

        [Fact]
        public void GetImageByTypeAndGroupGivesActiveImagesInOrder()
        {
            // Type 1, group 1 has two images in the listed order; type 2 in that group has none.
            Assert.Equal(new[] { "Pague en línea", "Tarjetas aceptadas" }, Names(Get("Setting.svc/GetImageByTypeAndGroup/1/1")));
            Assert.Equal("INF0001", Code(Get("Setting.svc/GetImageByTypeAndGroup/2/1")));
        }

        [Fact]
        public void DummyOperationsGiveEmptyShapes()
        {
            // The dummy shapes come back as XML, so the body is searched for the element's opening
            // tag; the trailing space lets attributes follow the name.
            Assert.Contains("<Settings ", Post("Setting.svc/getDummySettings", "{}").Content.ReadAsStringAsync().Result);
            Assert.Contains("<ImageFile ", Post("Setting.svc/getDummyImages", "{}").Content.ReadAsStringAsync().Result);
        }
    }
}
