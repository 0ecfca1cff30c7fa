/*
 * Returns a stored card-payment response for an order as JSON, but only to callers whose pUser and
 * pPassword request headers match the FACResponseUser and FACResponsePassword app settings. Both
 * service methods follow the same path. A header mismatch writes a Denied body. Otherwise the
 * order's record is loaded through Cart.GetAPPFACResponse and written whole, or a NotFound body is
 * written when its Responsetext is null. Any exception is logged under the IDSourceApp setting and
 * answered with the same NotFound body. Results go straight to HttpContext.Current.Response rather
 * than through a return value, so both methods need an ASP.NET request context.
 */
using BLEcommerce.Config.Error;
using Credomatic;
using Lanlanix.BLCart.Cart;
using Lanlanix.Shared.Request;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.Serialization;
using System.Web;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Implements the service contract with two operations that give the same output for the same
    /// headers and order id.
    /// </summary>
    public class APPFACPayment : IAPPFACPayment
    {
        /// <summary>
        /// Returns nothing. The caller sees only the JSON written into the HTTP response, so the
        /// method yields exactly one body: denied, not found, or the record.
        /// </summary>
        public void GetAPPFACResponse(string pOrderId)
        {
            ResponseObject response = new ResponseObject();
            Credomatic.CredomaticResponseAPP CredomaticResponse = new CredomaticResponseAPP(); 

            response.IsValid = false;
            response.WithErrors = false;

            try
            {
                string pFACResponseUser = ConfigurationManager.AppSettings["FACResponseUser"];
                string pFACResponsePassword = ConfigurationManager.AppSettings["FACResponsePassword"];
                // Credentials are read from the incoming request headers, not from the query
                // string or body.
                var headers = System.ServiceModel.Web.WebOperationContext.Current.IncomingRequest.Headers;
                string pUser = headers["pUser"];
                string pPassword = headers["pPassword"];

                // The string comparison is ordinal and case-sensitive, and both values must match.
                // For example, pUser matching but pPassword differing by case still leads to the
                // denied branch.
                if(pUser != pFACResponseUser || pPassword != pFACResponsePassword)
                {
                    // This code is recorded only on the local response object. The client receives
                    // just the Denied JSON below.
                    response.Messages = new List<string>() { "VALAPP001" };

                    Denied denied = new Denied();
                    denied.AUTH = "No Autorizado";

                    string pDenied = JsonConvert.SerializeObject(denied);

                    HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                    
                    HttpContext.Current.Response.Write(pDenied);
                }
                else
                {

                    response.Messages = new List<string>();

                    CredomaticResponse = Lanlanix.BLCart.Cart.Cart.GetAPPFACResponse(pOrderId);

                    // A loaded record whose Responsetext is null counts as "order not found"
                    // rather than as an error, so it never reaches the catch block.
                    if(CredomaticResponse.Responsetext == null)
                    {
                        NotFound notFound = new NotFound();
                        notFound.OrderID = "No Encontrado";

                        string pNotFound = JsonConvert.SerializeObject(notFound);

                        HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";

                        HttpContext.Current.Response.Write(pNotFound);
                    }
                    else
                    {
                        // The whole record is serialized, so every property exposed by
                        // CredomaticResponseAPP becomes part of the reply.
                        string result = JsonConvert.SerializeObject(CredomaticResponse);

                        HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";

                        HttpContext.Current.Response.Write(result);
                    }
                }




            }
            catch (Exception ex)
            {
                // Int16.Parse throws if IDSourceApp is missing or not numeric. That exception
                // escapes this catch, and no NotFound body is written.
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);

                // Failures reply with the same body as a missing order, so the client cannot tell
                // the two cases apart.
                NotFound notFound = new NotFound();
                notFound.OrderID = "No Encontrado";

                string pNotFound = JsonConvert.SerializeObject(notFound);

                HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";

                HttpContext.Current.Response.Write(pNotFound);
            }

        }

        /// <summary>
        /// Behaves like GetAPPFACResponse but exits early on denial instead of nesting the success
        /// path in an else.
        /// </summary>
        public void GetAPPFACResponseSwagger(string pOrderId)
        {
            ResponseObject response = new ResponseObject();
            Credomatic.CredomaticResponseAPP CredomaticResponse = new CredomaticResponseAPP();

            response.IsValid = false;
            response.WithErrors = false;

            try
            {
                string pFACResponseUser = ConfigurationManager.AppSettings["FACResponseUser"];
                string pFACResponsePassword = ConfigurationManager.AppSettings["FACResponsePassword"];
                var headers = System.ServiceModel.Web.WebOperationContext.Current.IncomingRequest.Headers;

                if (headers["pUser"] != pFACResponseUser || headers["pPassword"] != pFACResponsePassword)
                {
                    response.Messages = new List<string>() { "VALAPP001" };

                    Denied denied = new Denied();
                    denied.AUTH = "No Autorizado";

                    HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";

                    HttpContext.Current.Response.Write(JsonConvert.SerializeObject(denied));
                    // Returning here keeps the denied reply as the only body written.
                    return;
                }

                response.Messages = new List<string>();
                CredomaticResponse = Lanlanix.BLCart.Cart.Cart.GetAPPFACResponse(pOrderId);

                if (CredomaticResponse.Responsetext == null)
                {
                    NotFound notFound = new NotFound();
                    notFound.OrderID = "No Encontrado";

                    string pNotFound = JsonConvert.SerializeObject(notFound);

                    HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";

                    HttpContext.Current.Response.Write(pNotFound);
                }
                else
                {
                    string result = JsonConvert.SerializeObject(CredomaticResponse);

                    HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";

                    HttpContext.Current.Response.Write(result);
                }
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                response = response.ErrorResponseResult(response);

                NotFound notFound = new NotFound();
                notFound.OrderID = "No Encontrado";

                string pNotFound = JsonConvert.SerializeObject(notFound);

                HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";

                HttpContext.Current.Response.Write(pNotFound);
            }
        }
    }

    /// <summary>
    /// Serialized by Json.NET, which honours DataMember, so the body is {"OrderID":"No
    /// Encontrado"}.
    /// </summary>
    [DataContract]
    public class NotFound
    {
        [DataMember]
        public string OrderID { get; set; }        
    }

    /// <summary>
    /// Serialized the same way, giving the body {"AUTH":"No Autorizado"}.
    /// </summary>
    [DataContract]
    public class Denied
    {
        [DataMember]
        public string AUTH { get; set; }
    }



}
