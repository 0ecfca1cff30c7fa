using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanlanix.Shared.Request
{
    /// <summary>
    /// Respuesta común de todos los servicios: IsValid, WithErrors, los códigos en Messages (OK0001, INF0001, ...)
    /// y el resultado en Parameters, por lo general un texto JSON.
    /// </summary>
    [DataContract]
    public class ResponseObject
    {
        public ResponseObject()
        {
            Messages = new List<string>();
        }
        [DataMember]
        public bool IsValid { get; set; }
        [DataMember]
        public bool WithErrors { get; set; }
        [DataMember]
        public List<string> Messages { get; set; }
        [DataMember]
        public object Parameters { get; set; }
        [DataMember]
        public bool AllowApplyCoupons { get; set; }
        [DataMember]
        public Guid? IDSavedCard { get; set; }
        // Identificadores de auditoría que envía el cliente
        [DataMember]
        public string ProgId { get; set; }
        [DataMember]
        public string UserId { get; set; }

        public static string Serialize<T>(T value)
        {
            return JsonConvert.SerializeObject(value);
        }
        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrEmpty(value))
                return default(T);
            return JsonConvert.DeserializeObject<T>(value);
        }
        // Marca la respuesta con el error genérico
        public ResponseObject ErrorResponseResult(ResponseObject response)
        {
            response.IsValid = false;
            response.WithErrors = true;
            response.Messages = new List<string> { "ERR0001" };
            return response;
        }
    }
}
