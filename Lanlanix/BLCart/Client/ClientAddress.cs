using System.ComponentModel.DataAnnotations;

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
    }
}
