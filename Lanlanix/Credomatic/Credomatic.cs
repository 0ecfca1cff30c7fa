namespace Credomatic
{
    /// <summary>
    /// Respuesta de autorización de una pasarela de pago. Response: 1 aprobada, 2 declinada, 3 error.
    /// </summary>
    public class CredomaticResponse
    {
        public int Response { get; set; }
        public string Response_code { get; set; }
        public string Responsetext { get; set; }
        public string Authcode { get; set; }
        public string Transactionid { get; set; }
        public string Orderid { get; set; }
        public string Avsresponse { get; set; }
        public string Cvvresponse { get; set; }
    }

    /// <summary>
    /// Resultado del cobro de una orden de la APP, con el monto.
    /// </summary>
    public class CredomaticResponseAPP : CredomaticResponse
    {
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// Preorden 3-D Secure: Submit es la página de la pasarela que el navegador del cliente debe enviar.
    /// </summary>
    public class Credomaticpurchase
    {
        public string Submit { get; set; }
        public string OrderId { get; set; }
        public long? IDPurchase { get; set; }
        public decimal Amount { get; set; }
        public string Gateway { get; set; }
    }
}
