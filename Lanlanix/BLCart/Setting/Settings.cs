using BLEcommerce.Client.Address;
using Lanlanix.DALCart;
using Lanlanix.Shared.Request;
using System.Globalization;
using System.Linq;

namespace Lanlanix.BLCart.Setting
{
    /// <summary>
    /// Parámetros del carrito, leídos de la configuración general.
    /// </summary>
    public static class Settings
    {
        // Monto mínimo de compra para Express
        public static decimal ExpressMinPurchaseAmount
        {
            get { return ConfigDecimal("ExpressMinPurchaseAmount"); }
        }

        // Combos de Dokka en el carrito y en el detalle del producto, y la tienda con que se consultan
        public static bool AllowDokkaCombos
        {
            get { return ConfigFlag("AllowDokkaCombos"); }
        }

        public static bool AllowDetailCombos
        {
            get { return ConfigFlag("AllowDetailCombos"); }
        }

        public static string DefaultCombosShop
        {
            get { return BLEcommerce.Config.Settings.getConfigValue("DefaultCombosShop"); }
        }

        // Orígenes (encabezado Source) separados por coma que deben enviar el token del usuario
        public static string SecurityTokenSource
        {
            get { return BLEcommerce.Config.Settings.getConfigValue("SecurityTokenSource") ?? ""; }
        }

        // El encabezado Source es obligatorio
        public static bool UserSorceRequired
        {
            get { return ConfigFlag("UserSorceRequired"); }
        }

        // El token del usuario es obligatorio para todo origen
        public static bool UserTokenRequired
        {
            get { return ConfigFlag("UserTokenRequired"); }
        }

        // Minutos de validez del token del usuario
        public static int UserTokenMinutes
        {
            get { return int.Parse(BLEcommerce.Config.Settings.getConfigValue("UserTokenMinutes")); }
        }

        // Rechaza las direcciones con tienda franquicia
        public static bool A_FranchiseVal
        {
            get { return ConfigFlag("A_FranchiseVal"); }
        }

        // El cliente puede aplicar cupones al carrito
        public static bool AllowApplyCoupons
        {
            get { return ConfigFlag("AllowApplyCoupons"); }
        }

        // Minutos hasta que está listo un pedido para comer en la tienda (mesa)
        public static int DefaultSalonOrderTime
        {
            get { return int.Parse(BLEcommerce.Config.Settings.getConfigValue("DefaultSalonOrderTime")); }
        }

        // "True": los cupones de certificado de regalo solo valen con tarjetas de su BIN
        public static string ValidateBinsCoupons
        {
            get { return BLEcommerce.Config.Settings.getConfigValue("ValidateBinsCoupons"); }
        }

        // Porcentaje de impuesto del envío externo
        public static decimal DefaultTaxPercent
        {
            get { return ConfigDecimal("DefaultTaxPercent"); }
        }

        // Porcentaje de descuento de ciudadano de oro
        public static decimal SeniorDiscountPercent
        {
            get { return ConfigDecimal("SeniorDiscountPercent"); }
        }

        // Límite de tarjetas guardadas por cliente (MaxNumberOfCards) y de tarjetas distintas por día (MaxCardNumXDay), y si se validan
        public static bool V_MaxNumberOfCards
        {
            get { return ConfigFlag("V_MaxNumberOfCards"); }
        }

        public static bool V_MaxCardNumXDay
        {
            get { return ConfigFlag("V_MaxCardNumXDay"); }
        }

        public static int MaxNumberOfCards
        {
            get { return int.Parse(BLEcommerce.Config.Settings.getConfigValue("MaxNumberOfCards")); }
        }

        public static int MaxCardNumXDay
        {
            get { return int.Parse(BLEcommerce.Config.Settings.getConfigValue("MaxCardNumXDay")); }
        }

        // Distancias de Google para escoger la tienda más cercana
        public static bool AllowDistanceMatrix
        {
            get { return ConfigFlag("AllowDistanceMatrix"); }
        }

        public static string Base64Decode(string value)
        {
            return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(value));
        }

        // POST del JSON a un método de los servicios (ServicesBaseUrl + método) y su ResponseObject
        public static ResponseObject CallPostServiceMethod(string json, string method)
        {
            using (var client = new System.Net.WebClient())
            {
                client.Encoding = System.Text.Encoding.UTF8;
                client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                return ResponseObject.Deserialize<ResponseObject>(client.UploadString(System.Configuration.ConfigurationManager.AppSettings["ServicesBaseUrl"] + method, json));
            }
        }

        private static decimal ConfigDecimal(string key)
        {
            return decimal.Parse(BLEcommerce.Config.Settings.getConfigValue(key), CultureInfo.InvariantCulture);
        }

        private static bool ConfigFlag(string key)
        {
            return string.Equals(BLEcommerce.Config.Settings.getConfigValue(key), "true", System.StringComparison.OrdinalIgnoreCase);
        }

        // Tiendas que permiten retirar en tienda (ToGo) y no son franquicia
        private static IQueryable<Lanlanix.BLCart.Shop.Shop> ValidToGoShops(LanlanixBaseCartEntities db)
        {
            return db.Shops.Where(s => s.IsActive && s.AllowToGo && !s.IsFranchise);
        }

        // JSON de las provincias con tiendas ToGo válidas; null si no hay
        public static string GetProvincesWithValidToGoJSON()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var shops = ValidToGoShops(db);
                var list = db.AddressProvinces.Where(p => p.IsActive && shops.Any(s => s.IDAddressProvince == p.IDAddressProvince))
                    .OrderBy(p => p.Name).ToList();
                return list.Count == 0 ? null : ResponseObject.Serialize(list);
            }
        }

        public static string GetCantonsByProvinceWithValidToGoJSON(int idProvince)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var shops = ValidToGoShops(db);
                var list = db.AddressCantons.Where(c => c.IsActive && c.IDAddressProvince == idProvince && shops.Any(s => s.IDAddressCanton == c.IDAddressCanton))
                    .OrderBy(c => c.Name).ToList();
                return list.Count == 0 ? null : ResponseObject.Serialize(list);
            }
        }

        public static string GetDistrictsByCantonWithValidToGoJSON(int idCanton)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var shops = ValidToGoShops(db);
                var list = db.AddressDistricts.Where(d => d.IsActive && d.IDAddressCanton == idCanton && shops.Any(s => s.IDAddressDistrict == d.IDAddressDistrict))
                    .OrderBy(d => d.Name).ToList();
                return list.Count == 0 ? null : ResponseObject.Serialize(list);
            }
        }
    }
}
