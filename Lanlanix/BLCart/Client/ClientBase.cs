namespace Lanlanix.BLCart.Client
{
    /// <summary>
    /// Datos básicos de un cliente.
    /// </summary>
    public class ClientBase
    {
        public int IDClient { get; set; }
    }
}
