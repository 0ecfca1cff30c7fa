namespace Lanlanix.BLCart.Client
{
    /// <summary>
    /// Datos básicos de un cliente; UserToken es el token que recibe al iniciar sesión.
    /// </summary>
    public class ClientBase
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int IDClient { get; set; }
        public string Name { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Identification { get; set; }
        public string Phone { get; set; }
        public bool IsActive { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string UserToken { get; set; }
    }
}
