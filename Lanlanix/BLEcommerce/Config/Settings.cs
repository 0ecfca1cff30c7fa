using BLEcommerce.Client.Address;
using Lanlanix.BLCart.Shop;
using Lanlanix.DALCart;
using System.Collections.Generic;
using System.Linq;

namespace BLEcommerce.Config
{
    /// <summary>
    /// Configuración general y ubicaciones (provincias, cantones y distritos) activas.
    /// Las listas filtradas solo traen las ubicaciones con cobertura: un área de entrega activa de una tienda activa.
    /// </summary>
    public class Settings
    {
        // Valor de una llave de la configuración general; null cuando no existe
        public static string getConfigValue(string key)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.GeneralSettings.Where(s => s.ConfigKey == key).Select(s => s.ConfigValue).FirstOrDefault();
            }
        }

        // Áreas de entrega activas de tiendas activas, de los tipos indicados (null = todos)
        private static IQueryable<DeliveryArea> Coverage(LanlanixBaseCartEntities db, int[] shopTypes)
        {
            var shops = db.Shops.Where(s => s.IsActive);
            if (shopTypes != null)
                shops = shops.Where(s => shopTypes.Contains(s.IDShopType));
            return db.DeliveryAreas.Where(a => a.IsActive && shops.Any(s => s.IDShop == a.IDShop));
        }

        // Lista de tipos de tienda separados por coma, p. ej. "2,3"
        private static int[] ParseShopTypes(string shopTypes)
        {
            return shopTypes.Split(',').Select(int.Parse).ToArray();
        }

        public List<AddressProvince> GetActiveProvinces(bool filtered)
        {
            return GetProvinces(filtered, null);
        }

        public List<AddressProvince> GetActiveProvincesByShopType(string shopType)
        {
            return GetProvinces(true, ParseShopTypes(shopType));
        }

        // Provincias activas; con covered, solo las que tienen cobertura de tiendas de esos tipos (null = todos)
        private List<AddressProvince> GetProvinces(bool covered, int[] shopTypes)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var provinces = db.AddressProvinces.Where(p => p.IsActive);
                if (covered)
                {
                    var coverage = Coverage(db, shopTypes);
                    provinces = provinces.Where(p => coverage.Any(a => a.IDAddressProvince == p.IDAddressProvince));
                }
                return provinces.OrderBy(p => p.Name).ToList();
            }
        }

        public List<AddressCanton> GetCantonsByIDProvince(int idProvince, bool filtered)
        {
            return GetCantons(idProvince, filtered, null);
        }

        public List<AddressCanton> GetCantonsByIDProvinceAndShopType(int idProvince, string shopTypes)
        {
            return GetCantons(idProvince, true, ParseShopTypes(shopTypes));
        }

        private List<AddressCanton> GetCantons(int idProvince, bool covered, int[] shopTypes)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var cantons = db.AddressCantons.Where(c => c.IsActive && c.IDAddressProvince == idProvince);
                if (covered)
                {
                    var coverage = Coverage(db, shopTypes);
                    cantons = cantons.Where(c => coverage.Any(a => a.IDAddressCanton == c.IDAddressCanton));
                }
                return cantons.OrderBy(c => c.Name).ToList();
            }
        }

        public List<AddressDistrict> GetDistrictsByIDAddressCanton(int idCanton, bool filtered)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var districts = db.AddressDistricts.Where(d => d.IsActive && d.IDAddressCanton == idCanton);
                if (filtered)
                {
                    var coverage = Coverage(db, null);
                    districts = districts.Where(d => coverage.Any(a => a.IDAddressDistrict == d.IDAddressDistrict));
                }
                return districts.OrderBy(d => d.Name).ToList();
            }
        }
    }
}
