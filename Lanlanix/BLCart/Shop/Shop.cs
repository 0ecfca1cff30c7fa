/*
 * A shop entity with query helpers. Each helper opens its own database context. The search builds
 * its filters step by step and runs one query. The JSON wrappers return null when nothing matches.
 * The boolean checks test whether a shop exists, is active, is a franchise, has a given type, or
 * is open now.
 */
using Lanlanix.DALCart;
using Lanlanix.Shared.Request;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Lanlanix.BLCart.Shop
{
    /// <summary>
    /// Tienda: tipo, ubicación, franquicia y si permite retirar en tienda (ToGo).
    /// </summary>
    public class Shop
    {
        [Key]
        public int IDShop { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int IDShopType { get; set; }
        public string Address { get; set; }
        public int IDAddressProvince { get; set; }
        public int IDAddressCanton { get; set; }
        public int IDAddressDistrict { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public bool IsFranchise { get; set; }
        public bool AllowToGo { get; set; }
        public bool IsActive { get; set; }

        // Tiendas de los tipos indicados (0 = todos) cuyo nombre o código contiene el argumento, en la ubicación (0 = sin filtrar ese nivel)
        public List<Shop> GetShopsByShopType(int[] shopTypes, string argument, int idProvince, int idCanton, int idDistrict)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var shops = db.Shops.AsQueryable();
                // A null array, or one containing 0, applies no type filter: {0, 2} returns shops
                // of every type.
                if (shopTypes != null && !shopTypes.Contains(0))
                    shops = shops.Where(s => shopTypes.Contains(s.IDShopType));
                if (!string.IsNullOrWhiteSpace(argument))
                {
                    // The argument is trimmed and lowercased and matched against lowercased name
                    // or code, so the match ignores case; a blank or whitespace-only argument adds
                    // no filter.
                    string text = argument.Trim().ToLower();
                    shops = shops.Where(s => s.Name.ToLower().Contains(text) || s.Code.ToLower().Contains(text));
                }
                // Each location level is filtered on its own, and 0 skips that level.
                if (idProvince != 0)
                    shops = shops.Where(s => s.IDAddressProvince == idProvince);
                if (idCanton != 0)
                    shops = shops.Where(s => s.IDAddressCanton == idCanton);
                if (idDistrict != 0)
                    shops = shops.Where(s => s.IDAddressDistrict == idDistrict);
                // No IsActive filter is applied in this search, so inactive shops are returned
                // too.
                return shops.OrderBy(s => s.Name).ToList();
            }
        }

        public static string GetShopsByShopTypeJSON(int[] shopTypes, string argument, int idProvince, int idCanton, int idDistrict)
        {
            var shops = new Shop().GetShopsByShopType(shopTypes, argument, idProvince, idCanton, idDistrict);
            // Returns null rather than an empty JSON array when no shop matches.
            return shops.Count == 0 ? null : ResponseObject.Serialize(shops);
        }

        public static string GetShopsByLocationJSON(int idProvince, int idCanton, int idDistrict)
        {
            // Delegates the location filtering to ShopView.GetShopsByLocation.
            var shops = ShopView.ShopView.GetShopsByLocation(idProvince, idCanton, idDistrict);
            return shops.Count == 0 ? null : ResponseObject.Serialize(shops);
        }

        // La tienda existe y está activa
        public static bool ValidateIfItIsAValidShop(int idShop)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.Shops.Any(s => s.IDShop == idShop && s.IsActive);
            }
        }

        public static bool ValidateFranchiseShop(int idShop)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Checks only the franchise flag, whether or not the shop is active.
                return db.Shops.Any(s => s.IDShop == idShop && s.IsFranchise);
            }
        }

        // Nombre y dirección de la tienda; vacíos si no existe
        public static List<string> GetShopDataByCode(string code)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var shop = db.Shops.FirstOrDefault(s => s.Code == code);
                // Always two elements, name first and address second; an unknown code gives two
                // empty strings.
                return shop == null ? new List<string> { "", "" } : new List<string> { shop.Name, shop.Address };
            }
        }

        public static bool ValidateShopExistsByCode(string code)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Unlike GetShopDataByCode, this requires the shop to be active.
                return db.Shops.Any(s => s.Code == code && s.IsActive);
            }
        }

        public static bool CheckShopType(int idShop, int idShopType)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Matches the type only and does not check whether the shop is active.
                return db.Shops.Any(s => s.IDShop == idShop && s.IDShopType == idShopType);
            }
        }

        // La tienda está abierta en este momento según su horario
        public static bool CheckShopOpen(int idShop)
        {
            // Uses the server's local clock.
            DateTime now = DateTime.Now;
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, and the stored schedule day must use
            // the same numbering.
            int day = (int)now.DayOfWeek;
            TimeSpan time = now.TimeOfDay;
            using (var db = new LanlanixBaseCartEntities())
            {
                // Opening time is inclusive and closing time exclusive: with 08:00 to 22:00, the
                // shop counts as closed at 22:00. A row whose closing time is earlier than its
                // opening time never matches. Any matching row is enough, so a day can have
                // several ranges.
                return db.ShopSchedules.Any(h => h.IDShop == idShop && h.DayOfWeek == day && h.OpenTime <= time && h.CloseTime > time);
            }
        }
    }
}
