/*
 * Builds read models of active shops in a location and answers two time-of-day questions about a
 * shop. GetShopsByLocation narrows the shops in the database and joins in the names of their type
 * and location. It then loads every matching phone in a second query and hands the phones out to
 * the shops in memory. The two validations take the current local server time and compare it with
 * ShopSchedule rows and scheduled-block rows.
 */
using Lanlanix.DALCart;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanlanix.BLCart.Shop.ShopView
{
    /// <summary>
    /// Tienda con los nombres de su tipo y ubicación, y sus teléfonos.
    /// </summary>
    public class ShopView
    {
        public int IDShop { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int IDShopType { get; set; }
        public string ShopType { get; set; }
        public string Address { get; set; }
        public int IDAddressProvince { get; set; }
        public string Province { get; set; }
        public int IDAddressCanton { get; set; }
        public string Canton { get; set; }
        public int IDAddressDistrict { get; set; }
        public string District { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public bool IsFranchise { get; set; }
        public bool AllowToGo { get; set; }
        public List<ShopPhone> Phones { get; set; }

        // Tiendas activas en la ubicación (0 = sin filtrar ese nivel)
        public static List<ShopView> GetShopsByLocation(int idProvince, int idCanton, int idDistrict)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Each level is skipped when its argument is 0. For example, (1, 0, 0) returns
                // every active shop in province 1 in any canton or district. The query stays an
                // IQueryable, so these conditions become part of the SQL.
                var shops = db.Shops.Where(s => s.IsActive
                    && (idProvince == 0 || s.IDAddressProvince == idProvince)
                    && (idCanton == 0 || s.IDAddressCanton == idCanton)
                    && (idDistrict == 0 || s.IDAddressDistrict == idDistrict));
                // These are inner joins, so a shop whose type, province, canton or district id has
                // no matching row is left out of the result.
                var list = (from s in shops
                            join t in db.ShopTypes on s.IDShopType equals t.IDShopType
                            join p in db.AddressProvinces on s.IDAddressProvince equals p.IDAddressProvince
                            join c in db.AddressCantons on s.IDAddressCanton equals c.IDAddressCanton
                            join d in db.AddressDistricts on s.IDAddressDistrict equals d.IDAddressDistrict
                            orderby s.Name
                            select new ShopView
                            {
                                IDShop = s.IDShop, Code = s.Code, Name = s.Name, IDShopType = s.IDShopType, ShopType = t.Description,
                                Address = s.Address, IDAddressProvince = s.IDAddressProvince, Province = p.Name,
                                IDAddressCanton = s.IDAddressCanton, Canton = c.Name, IDAddressDistrict = s.IDAddressDistrict, District = d.Name,
                                Latitude = s.Latitude, Longitude = s.Longitude, IsFranchise = s.IsFranchise, AllowToGo = s.AllowToGo
                            }).ToList();
                // The shop ids are collected once so that the phones for all shops come back in a
                // single query, which Contains turns into an IN list, instead of one query per
                // shop.
                var ids = list.Select(s => s.IDShop).ToList();
                var phones = db.ShopPhones.Where(f => ids.Contains(f.IDShop)).ToList();
                foreach (var shop in list)
                    shop.Phones = phones.Where(f => f.IDShop == shop.IDShop).ToList();
                return list;
            }
        }

        // La tienda todavía atiende hoy según su horario (no ha cerrado)
        public static bool ValidateScheduleAvailability(int idShop)
        {
            // Day and time come from a single DateTime.Now snapshot, so they cannot disagree if
            // the call runs across midnight.
            DateTime now = DateTime.Now;
            int day = (int)now.DayOfWeek;
            TimeSpan time = now.TimeOfDay;
            using (var db = new LanlanixBaseCartEntities())
            {
                // On Monday at 20:30, a row with DayOfWeek 1 and CloseTime 21:00 gives true. A
                // weekday with no row for the shop gives false.
                return db.ShopSchedules.Any(h => h.IDShop == idShop && h.DayOfWeek == day && h.CloseTime > time);
            }
        }

        // Bloques de entrega programada que quedan hoy con espacio
        public static int ValidateShopAvailabilityByBlock(int idShop)
        {
            TimeSpan time = DateTime.Now.TimeOfDay;
            using (var db = new LanlanixBaseCartEntities())
            {
                // Full blocks (Reserved equal to Capacity) and blocks already ended are not
                // counted. A result of 0 means no bookable block is left today.
                return db.ScheduledBlocks.Count(b => b.IDShop == idShop && b.EndTime > time && b.Reserved < b.Capacity);
            }
        }
    }
}
