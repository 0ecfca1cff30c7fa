/*
 * Builds an in-memory tree of active provinces, cantons and districts, each level sorted by name.
 * Each level is loaded once with its own query. The nesting is then done in memory by matching
 * parent ids.
 */
using Lanlanix.DALCart;
using System.Collections.Generic;
using System.Linq;

namespace BLEcommerce.Client.Locations
{
    /// <summary>
    /// Árbol de ubicaciones activas: provincias con sus cantones y los distritos de cada cantón.
    /// </summary>
    public class Province
    {
        public int IdProvince { get; set; }
        public string Name { get; set; }
        public List<Canton> Cantons { get; set; }

        /// <summary>
        /// The tree is built from active parents down, so an active canton under an inactive
        /// province, or an active district under an inactive canton, never appears. Cantons and
        /// Districts are empty lists, never null, when nothing matches.
        /// </summary>
        public static List<Province> GetFullLocationInfo()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var cantons = db.AddressCantons.Where(c => c.IsActive).OrderBy(c => c.Name).ToList();
                var districts = db.AddressDistricts.Where(d => d.IsActive).OrderBy(d => d.Name).ToList();
                // The ToList before Select makes the nesting run as LINQ to Objects over the two
                // preloaded lists, so the nested Where calls are not translated to SQL. The name
                // ordering of each list carries over to every child list.
                return db.AddressProvinces.Where(p => p.IsActive).OrderBy(p => p.Name).ToList().Select(p => new Province
                {
                    IdProvince = p.IDAddressProvince, Name = p.Name,
                    Cantons = cantons.Where(c => c.IDAddressProvince == p.IDAddressProvince).Select(c => new Canton
                    {
                        IdCanton = c.IDAddressCanton, Name = c.Name,
                        Districts = districts.Where(d => d.IDAddressCanton == c.IDAddressCanton).Select(d => new District { IdDistrict = d.IDAddressDistrict, Name = d.Name }).ToList()
                    }).ToList()
                }).ToList();
            }
        }
    }

    public class Canton
    {
        public int IdCanton { get; set; }
        public string Name { get; set; }
        public List<District> Districts { get; set; }
    }

    public class District
    {
        public int IdDistrict { get; set; }
        public string Name { get; set; }
    }
}
