using Lanlanix.DALCart;
using Lanlanix.Shared.Maps;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Lanlanix.BLCart.Client.ClientAddress
{
    /// <summary>
    /// Dirección de un cliente, con su punto en el mapa.
    /// </summary>
    public class ClientAddress
    {
        [Key]
        public int IDClientAddress { get; set; }
        public int IDClient { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public int IDAddressProvince { get; set; }
        public int IDAddressCanton { get; set; }
        public int IDAddressDistrict { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public bool IsActive { get; set; }
        // Distancia en km al punto de la consulta
        [NotMapped]
        public decimal? DistanceKm { get; set; }

        // Las direcciones activas del cliente; con un punto, cada una con su distancia a él y la más cercana primero
        public static List<ClientAddress> GetClientAddresses(int idClient, MapPoint point)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var list = db.ClientAddresses.Where(a => a.IDClient == idClient && a.IsActive).OrderBy(a => a.Name).ToList();
                if (point == null)
                    return list;
                list.ForEach(a => a.DistanceKm = Lanlanix.BLCart.Shop.NearestShopAndDeliveryAreaResult.Distance(point.Latitude, point.Longitude, a.Latitude, a.Longitude));
                return list.OrderBy(a => a.DistanceKm).ToList();
            }
        }

        // Inactiva la dirección del cliente; false si no es suya o ya no está activa
        public static bool DeleteClientAddress(int idClientAddress, int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var address = db.ClientAddresses.FirstOrDefault(a => a.IDClientAddress == idClientAddress && a.IDClient == idClient && a.IsActive);
                if (address == null)
                    return false;
                address.IsActive = false;
                return db.SaveChanges() == 1;
            }
        }
    }
}
