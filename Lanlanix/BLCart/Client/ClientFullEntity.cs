using Lanlanix.DALCart;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Lanlanix.BLCart.Client
{
    /// <summary>
    /// Cliente registrado.
    /// </summary>
    public class ClientFullEntity
    {
        [Key]
        public int IDClient { get; set; }
        public string Name { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Identification { get; set; }
        public bool IsActive { get; set; }

        public bool ValidateActiveUser(int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.Clients.Any(c => c.IDClient == idClient && c.IsActive);
            }
        }
    }
}
