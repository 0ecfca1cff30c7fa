/*
 * Stores and reads a client's recent searches. A JSON request is saved as one active row, and
 * reads list active rows newest first with optional prefix, top and paging. Rows are never
 * deleted. Both inactivate methods only clear IsActive, and every read filters on IsActive, so
 * inactivated rows disappear from results but stay in the table.
 */
using Lanlanix.DALCart;
using Lanlanix.Shared.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Lanlanix.BLCart.Product
{
    /// <summary>
    /// Búsqueda reciente de un cliente, con los datos del navegador desde donde la hizo.
    /// </summary>
    public class RecentSearch
    {
        [Key]
        public int IDRecentSearch { get; set; }
        public int IDClient { get; set; }
        public int IDProduct { get; set; }
        public int IDProductCategory { get; set; }
        public string Argument { get; set; }
        public string IPAddress { get; set; }
        public string BrowserName { get; set; }
        public string BrowserVersion { get; set; }
        public string OperatingSystem { get; set; }
        public string DeviceType { get; set; }
        public bool? IsMobileBrowser { get; set; }
        public string UserAgent { get; set; }
        public bool IsToCount { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreateDate { get; set; }

        // Guarda la búsqueda que llega como JSON del RecentSearchRequest; false si no trae argumento ni producto
        public static bool? SaveRecentSearch(string request)
        {
            // Parse throws on invalid JSON. Missing fields read as null and fall back to 0, false
            // or null.
            var data = JObject.Parse(request);
            var search = new RecentSearch
            {
                IDClient = (int?)data["IDClient"] ?? 0,
                IDProduct = (int?)data["IDProduct"] ?? 0,
                IDProductCategory = (int?)data["IDProductCtegory"] ?? 0,
                Argument = ((string)data["Argument"] ?? "").Trim(),
                IPAddress = (string)data["IPAddress"],
                BrowserName = (string)data["BrowserName"],
                BrowserVersion = (string)data["BrowserVersion"],
                OperatingSystem = (string)data["OperatingSystem"],
                DeviceType = (string)data["DeviceType"],
                IsMobileBrowser = (bool?)data["IsMobileBrowser"],
                UserAgent = (string)data["UserAgent"],
                IsToCount = (bool?)data["IsToCount"] ?? false,
                IsActive = true,
                CreateDate = DateTime.Now
            };
            // The argument is trimmed first, so a search that is only spaces and has no product
            // counts as empty.
            if (search.Argument == "" && search.IDProduct == 0)
                return false;
            using (var db = new LanlanixBaseCartEntities())
            {
                db.RecentSearches.Add(search);
                // True only when exactly one row was written. The method never returns null even
                // though its type allows it.
                return db.SaveChanges() == 1;
            }
        }

        // Búsquedas activas del cliente, la más reciente primero: las top primeras (0 = todas) que empiezan con el argumento (null = todas), paginadas
        public static List<RecentSearch> GetClientRecentSearchArguments(int idClient, int top, string argument, int page, int pageSize)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var searches = db.RecentSearches.Where(s => s.IDClient == idClient && s.IsActive);
                if (!string.IsNullOrEmpty(argument))
                    searches = searches.Where(s => s.Argument.StartsWith(argument));
                // All matching rows are loaded, and the ID breaks ties between searches saved at
                // the same CreateDate.
                var list = searches.OrderByDescending(s => s.CreateDate).ThenByDescending(s => s.IDRecentSearch).ToList();
                if (top > 0)
                    list = list.Take(top).ToList();
                // top applies before paging. Example: top 5, page 2 and pageSize 3 give rows 4 and
                // 5. A page below 1 makes Skip negative, which LINQ treats as 0.
                return list.Skip((page - 1) * pageSize).Take(pageSize).ToList();
            }
        }

        public static string GetClientRecentSearchJSON(int idClient, int top, string argument, int page, int pageSize)
        {
            var list = GetClientRecentSearchArguments(idClient, top, argument, page, pageSize);
            // No searches gives "" rather than an empty array.
            return list.Count == 0 ? "" : ResponseObject.Serialize(list);
        }

        // true si había búsquedas activas del cliente
        public static bool InactivateAllClientRecentSearches(int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var searches = db.RecentSearches.Where(s => s.IDClient == idClient && s.IsActive).ToList();
                searches.ForEach(s => s.IsActive = false);
                // The tracked rows were changed above, so SaveChanges returns how many were
                // updated. When none were active it returns 0, and the method returns false.
                return db.SaveChanges() > 0;
            }
        }

        // idClient, cuando viene, debe ser el dueño de la búsqueda
        public static bool InactivateClientRecentSearchByID(int idRecentSearch, int? idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // A null idClient matches any owner. A missing search, one already inactive, or
                // one owned by another client returns false.
                var search = db.RecentSearches.FirstOrDefault(s => s.IDRecentSearch == idRecentSearch && s.IsActive && (idClient == null || s.IDClient == idClient));
                if (search == null)
                    return false;
                search.IsActive = false;
                return db.SaveChanges() == 1;
            }
        }
    }
}
