/*
 * Entity classes for the three-level location hierarchy. A canton points to its province by id,
 * and a district points to its canton. Queries elsewhere use IsActive to hide a level.
 * DatabaseGeneratedOption.None means the database does not create the keys, so each insert must
 * set its id explicitly.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BLEcommerce.Client.Address
{
    public class AddressProvince
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int IDAddressProvince { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }

    public class AddressCanton
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int IDAddressCanton { get; set; }
        public int IDAddressProvince { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }

    public class AddressDistrict
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int IDAddressDistrict { get; set; }
        public int IDAddressCanton { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}
