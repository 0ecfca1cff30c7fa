/*
 * Serves the client-facing operations of the cart: account validation and recovery, client
 * lookups, addresses and nearest shop, login codes, click logs, contact requests, coupons and
 * saved cards. Most operations share one shape. A ResponseObject starts as valid with OK0001, and
 * calls into the BLCart and BLEcommerce types decide the outcome. A failure replaces Messages with
 * a single code, and the result goes into Parameters as a JSON string. Operations that guard
 * client data first call ValidateUserToken, which reads headers of the current WCF web request,
 * and any exception is logged with the IDSourceApp setting and turned into ERR0001 by
 * ErrorResponseResult.
 */
using BLEcommerce.Config.Error;
using Lanlanix.BLCart.Client;
using Lanlanix.BLCart.Client.ClientAddress;
using Lanlanix.BLCart.Promotion.Coupon;
using Lanlanix.BLCart.Setting;
using Lanlanix.BLCart.Shop;
using Lanlanix.Shared.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel.Web;

namespace WcfLanlanixCart
{
    /// <summary>
    /// Implements the IUser service contract. The class holds no fields, so each call is
    /// independent and all state lives in the business types and the request headers.
    /// </summary>
    public class User : IUser
    {
        #region Entidades
        // Retorna una clase vacía
        public ClientBase getDummyClient()
        {
            // The getDummy methods load nothing. Each returns a new instance built by its
            // parameterless constructor, with every property at its default value.
            return new ClientBase();
        }
        // Retorna una clase vacía
        public ClientFullEntity getDummyClientFullEntity()
        {
            return new ClientFullEntity();
        }
        // Retorna una clase vacía
        public RequestAddress getDummyAddressRequest()
        {
            return new RequestAddress();
        }
        // Retorna una clase vacía
        public BLEcommerce.Client.Locations.Province getDummyFullLocationInfo()
        {
            return new BLEcommerce.Client.Locations.Province();
        }
        // Retorna una clase vacía
        public ClientInteraction getDummyClientInteraction()
        {
            return new ClientInteraction();
        }
        // Retorna una clase vacía
        public ClientInteractionSubject getDummyClientInteractionSubject()
        {
            return new ClientInteractionSubject();
        }
        // Retorna una clase vacía
        public NearestShopAndDeliveryAreaResult getDummyNearestShopAndDeliveryAreaResult()
        {
            return new NearestShopAndDeliveryAreaResult();
        }
        // Retorna una clase vacía
        public AddOrDeleteCouponResult getDummyAddOrDeleteCouponResult()
        {
            return new AddOrDeleteCouponResult();
        }
        #endregion

        #region Token
        // Valida el token del usuario (headers usertoken y source) contra el IDClient; retorna el código de error o null
        private static string ValidateUserToken(string pIDClient)
        {
            // WebOperationContext.Current is null outside a WCF web operation, so this line throws
            // there. Every caller runs it inside a try block and answers ERR0001 in that case.
            var lvHeaders = WebOperationContext.Current.IncomingRequest.Headers;
            // A header lookup by name yields null when the header is absent, and the checks below
            // treat that the same as an empty value.
            string lvToken = lvHeaders["usertoken"];
            string lvSource = lvHeaders["source"];
            int lvIDClient;
            // The configured source list is split on commas with no trimming. A setting of "web,
            // app" yields " app", so a request with source app would not match it.
            List<string> lvSourceList = Settings.SecurityTokenSource.Split(',').ToList();

            // The id must parse as an integer before any header is examined, so "abc" returns
            // TOKEN0004 even when the token is valid. The token is later compared against the
            // original text, not against this parsed number.
            if (!int.TryParse(pIDClient, out lvIDClient))
            {
                return "TOKEN0004";
            }
            // A missing or empty source header fails only when UserSorceRequired is on. Otherwise
            // the call continues with a null source, which can never appear in the split list
            // because Split never yields null entries.
            if ((Settings.UserSorceRequired) && (string.IsNullOrEmpty(lvSource)))
            {
                return "TOKEN0002";
            }
            // A token is demanded in two cases: globally through UserTokenRequired, or per request
            // when the source header names a listed source. Example: with UserTokenRequired off
            // and the list "app", source app without usertoken gives TOKEN0003, while source web
            // without usertoken continues and ends with null.
            if ((Settings.UserTokenRequired && string.IsNullOrEmpty(lvToken)) ||
                (lvSourceList.Contains(lvSource) && string.IsNullOrEmpty(lvToken)))
            {
                return "TOKEN0003";
            }

            // This is the same condition as the token demand above, so whenever this block runs
            // the token is non-empty. When neither case applies, no token is read at all.
            if (Settings.UserTokenRequired || lvSourceList.Contains(lvSource))
            {
                bool isExpired = false;
                // DecryptToken yields the client id stored in the token and reports expiry through
                // isExpired. If decryption throws, the exception goes to the caller's catch and
                // becomes ERR0001, not a TOKEN code.
                string lvTokenResponse = Encryption.DecryptToken(lvToken, out isExpired);

                // The comparison is on strings, not on the parsed number. A token holding "7"
                // fails for an id sent as "007", even though both parse to 7. An expired token
                // fails even when the id matches.
                if (pIDClient != lvTokenResponse || isExpired)
                {
                    return "TOKEN0001"; //Wrong Token Message
                }
            }
            // null means the request may proceed. Callers test only for null, so any non-null
            // string is treated as a failure code.
            return null;
        }

        // Llena la respuesta con el error del token; TOKEN0001 no se marca como error de datos
        private static ResponseObject TokenErrorResponse(ResponseObject loReturn, string pCode)
        {
            // Used only with codes returned by ValidateUserToken. The OK0001 list set by the
            // caller is replaced by the single code, and Parameters is left untouched.
            loReturn.IsValid = false;
            // TOKEN0001, a wrong or expired token, keeps WithErrors false. Only malformed input
            // (TOKEN0002, TOKEN0003 and TOKEN0004) sets WithErrors to true.
            loReturn.WithErrors = pCode != "TOKEN0001";
            loReturn.Messages = new List<string> { pCode };
            return loReturn;
        }
        #endregion

        #region Cuenta del cliente
        /// <summary>
        /// Validates the account described by User through ClientAccount.ValidateUserAccount with
        /// the flag false; VaidateUserAccountAPP follows the same path with the flag true. A
        /// non-null out code means failure and becomes the only message, with WithErrors still
        /// false. On success Parameters carries the client as JSON.
        /// </summary>
        public ResponseObject VaidateUserAccount(UserInfo User)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                string code;
                ClientBase client = ClientAccount.ValidateUserAccount(User, false, out code);
                // The out code is the only failure signal read here. The returned client is not
                // checked for null before serializing.
                if (code != null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { code };
                    return loReturn;
                }

                // ResponseObject.Serialize uses JsonConvert, so Parameters holds a JSON string of
                // the client, not the object itself, and callers must deserialize it.
                loReturn.Parameters = ResponseObject.Serialize(client);
                return loReturn;
            }
            catch (Exception ex)
            {
                // IDSourceApp must hold a number in Int16 range. Int16.Parse runs inside the catch
                // block, so a missing or bad setting throws out of the method instead of producing
                // ERR0001. The same pattern closes every operation in this class.
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                // ErrorResponseResult changes loReturn in place and returns it: IsValid becomes
                // false, WithErrors becomes true and Messages is replaced by ERR0001. Any
                // Parameters already set stays as it was.
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Identical to VaidateUserAccount except that true is passed to
        /// ClientAccount.ValidateUserAccount. Keep the two in step when changing either.
        /// </summary>
        public ResponseObject VaidateUserAccountAPP(UserInfo User)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                string code;
                ClientBase client = ClientAccount.ValidateUserAccount(User, true, out code);
                if (code != null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { code };
                    return loReturn;
                }

                loReturn.Parameters = ResponseObject.Serialize(client);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Asks ClientAccount.RecoverPassword to act on Argument with the flag false;
        /// RecoverPasswordAPP passes true. Parameters holds the JSON boolean even on failure, so a
        /// false outcome returns "false" together with INF0001 and WithErrors false.
        /// </summary>
        public ResponseObject RecoverPassword(string Argument)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                bool ok = ClientAccount.RecoverPassword(Argument, false);
                loReturn.Parameters = ResponseObject.Serialize(ok);
                if (!ok)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Same flow as RecoverPassword, with the flag true passed to
        /// ClientAccount.RecoverPassword.
        /// </summary>
        public ResponseObject RecoverPasswordAPP(string Argument)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                bool ok = ClientAccount.RecoverPassword(Argument, true);
                loReturn.Parameters = ResponseObject.Serialize(ok);
                if (!ok)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Delegates everything to BombaCart.SaveClient with no try block here, so its response and
        /// any exception it throws reach the caller unchanged.
        /// </summary>
        public ResponseObject SaveClient(ResponseObject response)
        {
            return new BombaCart().SaveClient(response);
        }

        // Registra el cliente como de landing (IdRegistrationType 2)
        public ResponseObject SaveClientLanding(ResponseObject response)
        {
            // On success the OK0001 response built here is discarded, because the method returns
            // whatever BombaCart.SaveClient returns. It is used only when an exception is caught
            // here, including one thrown by SaveClient.
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                // Parameters must be JSON text of an object. A null Parameters throws on ToString
                // and a JSON array fails JObject.Parse; both end in ERR0001.
                JObject client = JObject.Parse(response.Parameters.ToString());
                // Overwrites any registration type sent by the client. Example:
                // {"Name":"A","IdRegistrationType":1} becomes {"Name":"A","IdRegistrationType":2},
                // and a body without the property gains it.
                client["IdRegistrationType"] = 2;
                // The caller's response object is modified and passed on, so SaveClient sees
                // compact JSON with the forced type. The value 2 is the one
                // GetClientLandingByArgument filters on.
                response.Parameters = client.ToString(Newtonsoft.Json.Formatting.None);

                return new BombaCart().SaveClient(response);
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }
        #endregion

        #region Direcciones y ubicaciones
        /// <summary>
        /// Lists the client's addresses after checking the header token against Request.IdClient.
        /// It passes null as the location, where GetClientAddressLocationProfile passes
        /// Request.Location.
        /// </summary>
        public ResponseObject GetClientAddressProfile(RequestAddress Request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                string tokenError = ValidateUserToken(Request.IdClient.ToString());
                if (tokenError != null)
                {
                    return TokenErrorResponse(loReturn, tokenError);
                }

                List<ClientAddress> addresses = ClientAddress.GetClientAddresses(Request.IdClient, null);
                // An empty or null list sets INF0001 but does not return early, so Parameters
                // still carries "[]" or "null". Callers should read IsValid before the JSON.
                if (addresses == null || addresses.Count() == 0)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                loReturn.Parameters = ResponseObject.Serialize(addresses);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Same flow as GetClientAddressProfile, with the request's Location forwarded to
        /// GetClientAddresses.
        /// </summary>
        public ResponseObject GetClientAddressLocationProfile(RequestAddress Request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                string tokenError = ValidateUserToken(Request.IdClient.ToString());
                if (tokenError != null)
                {
                    return TokenErrorResponse(loReturn, tokenError);
                }

                // Only the second argument differs from the profile call above. The token check
                // and the empty-list handling are the same.
                List<ClientAddress> addresses = ClientAddress.GetClientAddresses(Request.IdClient, Request.Location);
                if (addresses == null || addresses.Count() == 0)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                loReturn.Parameters = ResponseObject.Serialize(addresses);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Looks up the nearest shop and delivery area for Request.Location with the flag false;
        /// the APIS variant passes true. No token is checked. A null result returns INF0001 with
        /// Parameters left null.
        /// </summary>
        public ResponseObject GetNearestShopAndDeliveryArea(RequestAddress Request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                NearestShopAndDeliveryAreaResult result = NearestShopAndDeliveryAreaResult.GetNearestShopAndDeliveryArea(Request.Location, false);
                if (result == null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    return loReturn;
                }
                loReturn.Parameters = ResponseObject.Serialize(result);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Same flow as GetNearestShopAndDeliveryArea, with the flag true.
        /// </summary>
        public ResponseObject GetNearestShopAndDeliveryAreaAPIS(RequestAddress Request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                NearestShopAndDeliveryAreaResult result = NearestShopAndDeliveryAreaResult.GetNearestShopAndDeliveryArea(Request.Location, true);
                if (result == null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    return loReturn;
                }
                loReturn.Parameters = ResponseObject.Serialize(result);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Resolves the nearest shop from province, canton and district ids instead of a map
        /// location. No token is checked.
        /// </summary>
        public ResponseObject GetNearestShopAndDeliveryAreaByProvinveCantonDistrict(string IDProivince, string IDCanton, string IDDistrict)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                int idProvince = 0;
                int idCanton = 0;
                int idDistrict = 0;
                // All three ids must parse as integers, and any failure answers PROPTYP001 with
                // WithErrors true. The || stops at the first failure. Example: "1", "2", "x" fails
                // on the district, while "0" parses and is passed on as zero.
                if (!int.TryParse(IDProivince, out idProvince) || !int.TryParse(IDCanton, out idCanton) || !int.TryParse(IDDistrict, out idDistrict))
                {
                    loReturn.IsValid = false;
                    loReturn.WithErrors = true;
                    loReturn.Messages = new List<string> { "PROPTYP001" };
                    return loReturn;
                }

                // The overload taking three integers is called here. A null result returns INF0001
                // and leaves Parameters null.
                NearestShopAndDeliveryAreaResult result = NearestShopAndDeliveryAreaResult.GetNearestShopAndDeliveryArea(idProvince, idCanton, idDistrict);
                if (result == null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    return loReturn;
                }
                loReturn.Parameters = ResponseObject.Serialize(result);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Takes no input and returns the list from Province.GetFullLocationInfo, of the same type
        /// getDummyFullLocationInfo returns.
        /// </summary>
        public ResponseObject GetFullLocationInfo()
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                List<BLEcommerce.Client.Locations.Province> provinces = BLEcommerce.Client.Locations.Province.GetFullLocationInfo();
                // An empty or null list sets INF0001 but is still serialized into Parameters.
                if (provinces == null || provinces.Count() == 0)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                loReturn.Parameters = ResponseObject.Serialize(provinces);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Deletes one client address. The body is JSON text in Parameters carrying IdClient and
        /// IdClientAddress. Both are read before the token check, so a malformed body yields
        /// ERR0001 rather than a TOKEN code.
        /// </summary>
        public ResponseObject DeleteAddress(ResponseObject response)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                JObject address = JObject.Parse(response.Parameters.ToString());
                // The explicit int casts throw when a property is missing, null or not convertible
                // to an integer, ending in ERR0001.
                int idClient = (int)address["IdClient"];
                int idAddress = (int)address["IdClientAddress"];

                // The token must match the id taken from the body, so a caller can only delete
                // addresses under the id its token carries.
                string tokenError = ValidateUserToken(idClient.ToString());
                if (tokenError != null)
                {
                    return TokenErrorResponse(loReturn, tokenError);
                }

                // Note the argument order: address id first, then client id. A false result
                // returns "false" in Parameters with INF0001.
                bool ok = ClientAddress.DeleteClientAddress(idAddress, idClient);
                loReturn.Parameters = ResponseObject.Serialize(ok);
                if (!ok)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }
        #endregion

        #region Información del cliente
        /// <summary>
        /// The token here comes from the request body, not the headers, and it is verified whatever
        /// the token settings are. A mismatch with IdClient.ToString() or an expired token gives
        /// TOKEN0001 with WithErrors false.
        /// </summary>
        public ResponseObject GetClientPersonalInfo(PersonalInfoRequest response)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                bool expired;
                var tokenValue = Encryption.DecryptToken(response.UserToken, out expired);
                if (tokenValue != response.IdClient.ToString() || expired)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "TOKEN0001" };
                    return loReturn;
                }

                // The full client record is reduced through ClientAccount.ToBase before
                // serializing. A null result answers INF0001.
                ClientBase client = ClientAccount.ToBase(ClientFullEntity.GetClientFullData(response.IdClient));
                if (client == null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    return loReturn;
                }
                loReturn.Parameters = ResponseObject.Serialize(client);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Marks the client as having given informed consent, after the header token check.
        /// </summary>
        public ResponseObject UpdateInformedConsent(string IdClient)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                string tokenError = ValidateUserToken(IdClient);
                if (tokenError != null)
                {
                    return TokenErrorResponse(loReturn, tokenError);
                }

                // int.Parse cannot fail here, because ValidateUserToken already returned TOKEN0004
                // for text that is not an integer. UpdateClient receives a lambda that sets
                // HasInformedConsent to true on the client object it is given.
                bool ok = ClientAccount.UpdateClient(int.Parse(IdClient), c => c.HasInformedConsent = true);
                loReturn.Parameters = ResponseObject.Serialize(ok);
                if (!ok)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Sets the client's IdRegistrationType from the request through the same UpdateClient
        /// lambda pattern. No token is checked. A false result returns INF0001 with "false" in
        /// Parameters.
        /// </summary>
        public ResponseObject UpdateRegistrationType(ClientRegistrationRequest request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                bool ok = ClientAccount.UpdateClient(request.IdClient, c => c.IdRegistrationType = request.IdRegistrationType);
                loReturn.Parameters = ResponseObject.Serialize(ok);
                if (!ok)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Reports whether the client is active. A non-numeric id gives PROPTYP001 with WithErrors
        /// true. An inactive client gives USRVAL0003 with "false" in Parameters and WithErrors
        /// false.
        /// </summary>
        public ResponseObject ValidateActiveUser(String pIDClient)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                int idClient = 0;
                if (!int.TryParse(pIDClient, out idClient))
                {
                    loReturn.IsValid = false;
                    loReturn.WithErrors = true;
                    loReturn.Messages = new List<string> { "PROPTYP001" };
                    return loReturn;
                }

                // An instance of ClientFullEntity is created only to call ValidateActiveUser with
                // the parsed id.
                bool active = new ClientFullEntity().ValidateActiveUser(idClient);
                loReturn.Parameters = ResponseObject.Serialize(active);
                if (!active)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "USRVAL0003" };
                }
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Answers only whether some client matches the argument. Parameters is "true" or "false",
        /// and the response stays valid with OK0001 in both cases, unlike the other lookups, which
        /// use INF0001.
        /// </summary>
        public ResponseObject ValidateUserEmailOrIdentification(String argument)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                bool exists = ClientAccount.GetClientFullDataByArgument(argument) != null;
                loReturn.Parameters = ResponseObject.Serialize(exists);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Looks up the client by argument and returns only its MustChangePassword flag. No match
        /// gives INF0001.
        /// </summary>
        public ResponseObject ValidatePasswordChangeByEmailOrIdentification(String argument)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                ClientFullEntity client = ClientAccount.GetClientFullDataByArgument(argument);
                if (client == null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    return loReturn;
                }
                loReturn.Parameters = ResponseObject.Serialize(client.MustChangePassword);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Returns the full client record found by the argument search. PasswordHash is set to null
        /// before serializing, so the JSON carries no hash.
        /// </summary>
        public ResponseObject GetClientByEmailFullData(String pEmail)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                var client = ClientAccount.GetClientFullDataByArgument(pEmail);
                if (client == null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    return loReturn;
                }
                client.PasswordHash = null;
                loReturn.Parameters = ResponseObject.Serialize(client);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Same code path as GetClientByEmailFullData; only the parameter name differs, and both
        /// use the same argument search.
        /// </summary>
        public ResponseObject GetClientByIdentificationFullData(String pIdentification)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                var client = ClientAccount.GetClientFullDataByArgument(pIdentification);
                if (client == null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    return loReturn;
                }
                client.PasswordHash = null;
                loReturn.Parameters = ResponseObject.Serialize(client);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Only clients with IdRegistrationType 2, the value SaveClientLanding forces, are
        /// returned. Any other type answers INF0001 as if no client existed.
        /// </summary>
        public ResponseObject GetClientLandingByArgument(String argument)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                var client = ClientAccount.GetClientFullDataByArgument(argument);
                if (client == null || client.IdRegistrationType != 2)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    return loReturn;
                }
                client.PasswordHash = null;
                loReturn.Parameters = ResponseObject.Serialize(client);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Returns the client's IsAccountValidated flag, or INF0001 when no client matches.
        /// </summary>
        public ResponseObject GetAccountValidationStatus(string Argument)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                ClientFullEntity client = ClientAccount.GetClientFullDataByArgument(Argument);
                if (client == null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    return loReturn;
                }
                loReturn.Parameters = ResponseObject.Serialize(client.IsAccountValidated);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Validates the account identified by Argument, and a false outcome gives ACCVAL0001.
        /// Parameters is set after that check, so it holds "false" in that case too.
        /// </summary>
        public ResponseObject ValidateAccount(string Argument)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                bool ok = ClientAccount.ValidateAccount(Argument);
                if (!ok)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "ACCVAL0001" };
                }
                loReturn.Parameters = ResponseObject.Serialize(ok);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Asks ClientAccount to send the account validation email for Argument. A false result
        /// returns INF0001 with "false" in Parameters.
        /// </summary>
        public ResponseObject SendValidationAccountEmail(string Argument)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                bool ok = ClientAccount.SendValidationAccountEmail(Argument);
                loReturn.Parameters = ResponseObject.Serialize(ok);
                if (!ok)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Returns the HasInformedConsent flag of the client matched by the argument, or INF0001.
        /// UpdateInformedConsent is the operation that sets this flag.
        /// </summary>
        public ResponseObject VerifyInformedConsent(string argument)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                ClientFullEntity client = ClientAccount.GetClientFullDataByArgument(argument);
                if (client == null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    return loReturn;
                }
                loReturn.Parameters = ResponseObject.Serialize(client.HasInformedConsent);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Picks the lookup by IdClient: a positive id loads by id and ignores Argument, while zero
        /// or a negative id searches by Argument. Example: IdClient 0 with Argument set searches by
        /// that argument, and IdClient 5 loads client 5.
        /// </summary>
        public ResponseObject GetReducedClient(ReducedClientRequest request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                ClientFullEntity client = request.IdClient > 0 ? ClientFullEntity.GetClientFullData(request.IdClient)
                    : ClientAccount.GetClientFullDataByArgument(request.Argument);
                if (client == null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    return loReturn;
                }
                // The record is reduced with ToBase before serializing, as in
                // GetClientPersonalInfo.
                loReturn.Parameters = ResponseObject.Serialize(ClientAccount.ToBase(client));
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Returns PersonData.GetPersonData for the argument, or INF0001 when it yields null. No
        /// client account is involved.
        /// </summary>
        public ResponseObject GetPersonData(string argument)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                PersonData person = PersonData.GetPersonData(argument);
                if (person == null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    return loReturn;
                }
                loReturn.Parameters = ResponseObject.Serialize(person);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }
        #endregion

        #region Bitácoras
        /// <summary>
        /// Stores one login record. The boolean outcome goes to Parameters, and false adds INF0001.
        /// The two click-log operations below follow the same pattern.
        /// </summary>
        public ResponseObject InsertDatalakeLoginEcommerce(DatalakeLoginEcommerce request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                bool ok = DatalakeLoginEcommerce.InsertDatalakeLoginEcommerce(request);
                loReturn.Parameters = ResponseObject.Serialize(ok);
                if (!ok)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Records a banner click through BannerClickLog.InsertBannerClickLog. A false result gives
        /// INF0001 with "false" in Parameters.
        /// </summary>
        public ResponseObject InsertBannerClickLog(Lanlanix.BLCart.BannerClickLog request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                bool ok = Lanlanix.BLCart.BannerClickLog.InsertBannerClickLog(request);
                loReturn.Parameters = ResponseObject.Serialize(ok);
                if (!ok)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Records a promotional widget click through
        /// PromotionalWidget.InsertPromotionalWidgetClickLog. A false result gives INF0001.
        /// </summary>
        public ResponseObject InsertPromotionalWidgetClickLog(Lanlanix.BLCart.PromotionalWidget request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                bool ok = Lanlanix.BLCart.PromotionalWidget.InsertPromotionalWidgetClickLog(request);
                loReturn.Parameters = ResponseObject.Serialize(ok);
                if (!ok)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }
        #endregion

        #region Inicio de sesión por código
        /// <summary>
        /// ValidateAndGenerateLoginCode returns an error code as a string. Null or empty means
        /// success and Parameters becomes "true"; any non-empty text becomes the only message, with
        /// WithErrors false.
        /// </summary>
        public ResponseObject ValidateAndGenerateLoginCode(LoginInfo request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                string code = LoginInfo.ValidateAndGenerateLoginCode(request);
                if (!string.IsNullOrEmpty(code))
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { code };
                    return loReturn;
                }
                loReturn.Parameters = ResponseObject.Serialize(true);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        // El argumento trae el correo y el código cifrados; se verifica igual que LoginCodeVerificationPOST
        public ResponseObject LoginCodeVerification(string argument)
        {
            // The response built here is returned only when an exception is caught here.
            // LoginCodeVerificationPOST has its own try block, so only failures of FromArgument
            // reach this catch.
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                // FromArgument turns the argument text into a LoginInfo, and the verification
                // itself is shared with the POST operation.
                LoginInfo info = LoginInfo.FromArgument(argument);
                return LoginCodeVerificationPOST(info);
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// VerifyLoginCode reports failure through the out error, and a non-null error becomes the
        /// only message. On success Parameters carries the client as JSON.
        /// </summary>
        public ResponseObject LoginCodeVerificationPOST(LoginInfo request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                string error;
                ClientBase client = LoginInfo.VerifyLoginCode(request, out error);
                if (error != null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { error };
                    return loReturn;
                }
                loReturn.Parameters = ResponseObject.Serialize(client);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Reports whether SMS is available for the request. A false result gives INF0001 with
        /// "false" in Parameters.
        /// </summary>
        public ResponseObject ValidateSMSAvailable(LoginInfo request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                bool available = LoginInfo.ValidateSMSAvailable(request);
                loReturn.Parameters = ResponseObject.Serialize(available);
                if (!available)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Only request.Email is used. A null phone gives INF0001. An empty string is not null, so
        /// it is returned as "" with OK0001.
        /// </summary>
        public ResponseObject GetSinglePhoneByEmail(LoginInfo request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                string phone = LoginInfo.GetSinglePhoneByEmail(request.Email);
                if (phone == null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                    return loReturn;
                }
                loReturn.Parameters = ResponseObject.Serialize(phone);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }
        #endregion

        #region Contacto
        /// <summary>
        /// Saves a contact request. Parameters must be JSON text of a ClientInteraction, and a null
        /// Parameters throws on ToString, ending in ERR0001.
        /// </summary>
        public ResponseObject ClientInteractionRequest(ResponseObject request)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                ClientInteraction interaction = ResponseObject.Deserialize<ClientInteraction>(request.Parameters.ToString());
                // ValidateEntityData returns a list of codes. When it has any, they all replace
                // OK0001 as Messages and nothing is saved.
                var errors = ClientInteraction.ValidateEntityData(interaction);
                if (errors.Count() > 0)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = errors;
                    return loReturn;
                }

                // ProgId and UserId are the audit ids sent in the incoming request and are passed
                // to Save. The interaction is then serialized as the result.
                interaction.Save(request.ProgId, request.UserId);
                loReturn.Parameters = ResponseObject.Serialize(interaction);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Returns ClientType.GetAllClientTypes. An empty or null list sets INF0001 but is still
        /// serialized.
        /// </summary>
        public ResponseObject GetAllClientTypes()
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                List<ClientType> clientTypes = ClientType.GetAllClientTypes();
                if (clientTypes == null || clientTypes.Count() == 0)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                loReturn.Parameters = ResponseObject.Serialize(clientTypes);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Returns the visible interaction subjects. An empty or null list sets INF0001 but is
        /// still serialized.
        /// </summary>
        public ResponseObject GetAllVisibleClientInteractionSubject()
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                List<ClientInteractionSubject> subjects = ClientInteractionSubject.GetAllVisibleClientInteractionSubject();
                if (subjects == null || subjects.Count() == 0)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                loReturn.Parameters = ResponseObject.Serialize(subjects);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }
        #endregion

        #region Cupones y descuentos
        /// <summary>
        /// Applies the coupon to the whole cart by passing null as the product, which
        /// AddOrDeleteCoupon forwards as a null product id.
        /// </summary>
        public ResponseObject AddOrDeleteCuponToCart(string IDCart, string cupon, string action)
        {
            return AddOrDeleteCoupon(IDCart, cupon, action, null);
        }

        /// <summary>
        /// Same as AddOrDeleteCuponToCart but for a product certificate. IDProduct must parse as an
        /// integer.
        /// </summary>
        public ResponseObject AddOrDeleteCuponToCartWithCertificate(string IDCart, string cupon, string action, string IDProduct)
        {
            return AddOrDeleteCoupon(IDCart, cupon, action, IDProduct);
        }

        // Agrega o quita el cupón del carrito; con IDProduct, el certificado de ese producto
        private ResponseObject AddOrDeleteCoupon(string IDCart, string cupon, string action, string IDProduct)
        {
            // Checks run in order and the first failure wins: cart GUID (GUIDTYP001), then the
            // product id when given (PROPTYP001), then the action (ACTTYP0001). All three set
            // WithErrors true. The coupon text itself is not checked here.
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                Guid idCart;
                if (!Guid.TryParse(IDCart, out idCart))
                {
                    loReturn.IsValid = false;
                    loReturn.WithErrors = true;
                    loReturn.Messages = new List<string> { "GUIDTYP001" };
                    return loReturn;
                }

                int idProduct = 0;
                // A null IDProduct skips parsing and later becomes a null int?. Any non-null text
                // must parse, so an empty string gives PROPTYP001.
                if (IDProduct != null && !int.TryParse(IDProduct, out idProduct))
                {
                    loReturn.IsValid = false;
                    loReturn.WithErrors = true;
                    loReturn.Messages = new List<string> { "PROPTYP001" };
                    return loReturn;
                }

                // The action is trimmed and lowercased, so " ADD " becomes "add". A null action
                // becomes "" and is rejected like any other word.
                string lvAction = (action ?? "").Trim().ToLower();
                if (lvAction != "add" && lvAction != "delete")
                {
                    loReturn.IsValid = false;
                    loReturn.WithErrors = true;
                    loReturn.Messages = new List<string> { "ACTTYP0001" };
                    return loReturn;
                }

                // true means add and false means delete. The product goes as null or as the parsed
                // number; for example, "5" becomes 5.
                AddOrDeleteCouponResult result = GiftCertificate.AddOrDeleteCoupon(idCart, cupon, lvAction == "add", IDProduct == null ? (int?)null : idProduct);
                // A null result is answered with CARVAL0001 and WithErrors false.
                if (result == null)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "CARVAL0001" };
                    return loReturn;
                }

                // The result's own IsValid and Code replace the defaults, while WithErrors stays
                // false even when the coupon is refused. The full result is also serialized into
                // Parameters.
                loReturn.IsValid = result.IsValid;
                loReturn.Messages = new List<string> { result.Code };
                loReturn.Parameters = ResponseObject.Serialize(result);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Checks the cart GUID (GUIDTYP001) and that the cart exists (CARVAL0001). Parameters then
        /// carries what UpdateCartInfoWithExtraInfo returns for the cart with the flag true.
        /// </summary>
        public ResponseObject ApplyDiscount(string IDCart)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                Guid idCart;
                if (!Guid.TryParse(IDCart, out idCart))
                {
                    loReturn.IsValid = false;
                    loReturn.WithErrors = true;
                    loReturn.Messages = new List<string> { "GUIDTYP001" };
                    return loReturn;
                }

                if (!Lanlanix.BLCart.Cart.Cart.ValidateCartExists(idCart))
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "CARVAL0001" };
                    return loReturn;
                }

                loReturn.Parameters = ResponseObject.Serialize(Lanlanix.BLCart.Cart.Cart.UpdateCartInfoWithExtraInfo(idCart, true));
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }
        #endregion

        #region Tarjetas
        /// <summary>
        /// Lists the client's active saved cards after the header token check. int.Parse is safe
        /// because ValidateUserToken rejects non-integer ids with TOKEN0004. An empty list sets
        /// INF0001 but is still serialized.
        /// </summary>
        public ResponseObject GetAllActiveSavedCardsByIDClient(string IDClient)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                string tokenError = ValidateUserToken(IDClient);
                if (tokenError != null)
                {
                    return TokenErrorResponse(loReturn, tokenError);
                }

                List<Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Credomatic.SavedCard> cards =
                    Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Credomatic.SavedCard.GetAllActiveSavedCardsByIDClient(int.Parse(IDClient));
                if (cards == null || cards.Count() == 0)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                loReturn.Parameters = ResponseObject.Serialize(cards);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Inactivates a saved card by GUID; only the GUID format is checked here (GUIDTYP001). A
        /// false result gives INF0001 with "false" in Parameters.
        /// </summary>
        public ResponseObject InactivateSavedCard(string IDSavedCard)
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                Guid idSavedCard;
                if (!Guid.TryParse(IDSavedCard, out idSavedCard))
                {
                    loReturn.IsValid = false;
                    loReturn.WithErrors = true;
                    loReturn.Messages = new List<string> { "GUIDTYP001" };
                    return loReturn;
                }

                bool ok = Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Credomatic.SavedCard.InactivateSavedCard(idSavedCard);
                loReturn.Parameters = ResponseObject.Serialize(ok);
                if (!ok)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }

        /// <summary>
        /// Returns the active card types. An empty or null list sets INF0001 but is still
        /// serialized.
        /// </summary>
        public ResponseObject GetAllActiveCardTypes()
        {
            var loReturn = new ResponseObject();
            try
            {
                loReturn.IsValid = true;
                loReturn.WithErrors = false;
                loReturn.Messages = new List<string> { "OK0001" };

                List<Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Credomatic.CardType> cardTypes =
                    Lanlanix.BLCart.Cart.Purchase.PaymentMethod.Credomatic.CardType.GetAllActiveCardTypes();
                if (cardTypes == null || cardTypes.Count() == 0)
                {
                    loReturn.IsValid = false;
                    loReturn.Messages = new List<string> { "INF0001" };
                }
                loReturn.Parameters = ResponseObject.Serialize(cardTypes);
                return loReturn;
            }
            catch (Exception ex)
            {
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                loReturn = loReturn.ErrorResponseResult(loReturn);
                return loReturn;
            }
        }
        #endregion

        // Prueba de cifrado: cifra y descifra un texto nuevo; OK si vuelve igual
        public string TestAes()
        {
            try
            {
                // A fresh GUID text is used on each call, so every run encrypts new data. Any
                // difference after the round trip returns "ERROR".
                string text = Guid.NewGuid().ToString();
                string encrypted = Encryption.EncryptData(text);
                // Both calls use the one-argument forms of EncryptData and DecryptData, unlike
                // Encrypt.mDecrypt, which passes a key and a hashing flag.
                return Encryption.DecryptData(encrypted) == text ? "OK" : "ERROR";
            }
            catch (Exception ex)
            {
                // Logged like the service operations, then reported as "ERROR". A bad IDSourceApp
                // setting throws from here instead.
                new ErrorHandler().ErrorLog(ex, Int16.Parse(ConfigurationManager.AppSettings["IDSourceApp"]));
                return "ERROR";
            }
        }
    }
}
