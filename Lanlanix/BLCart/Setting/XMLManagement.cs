using System.Net;

namespace Lanlanix.BLCart.Setting
{
    public static class XMLManagement
    {
        // Envía el XML por POST y devuelve la respuesta
        public static string postXMLData(string url, string xml)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                return client.UploadString(url, xml);
            }
        }
    }
}
