namespace Lanlanix.BLCart.Setting
{
    /// <summary>
    /// Consulta de las búsquedas recientes de un cliente, con su token.
    /// </summary>
    public class ClientRecentSearchRequest
    {
        public string UserToken { get; set; }
        public int IdClient { get; set; }
        public int Top { get; set; }
    }
}
