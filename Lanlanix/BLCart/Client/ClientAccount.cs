using Lanlanix.BLCart.Setting;
using Lanlanix.DALCart;
using Lanlanix.DALCart.Models;
using Lanlanix.Shared.Request;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Lanlanix.BLCart.Client
{
    /// <summary>
    /// Inicio de sesión: el correo o la identificación del cliente y su contraseña.
    /// </summary>
    public class UserInfo
    {
        public string Login { get; set; }
        public string Password { get; set; }
    }

    public class PersonalInfoRequest
    {
        public int IdClient { get; set; }
        public string UserToken { get; set; }
    }

    public class ClientRegistrationRequest
    {
        public int IdClient { get; set; }
        public int IdRegistrationType { get; set; }
    }

    public class ReducedClientRequest
    {
        public int IdClient { get; set; }
        public string Argument { get; set; }
    }

    /// <summary>
    /// Cuenta del cliente: inicio de sesión, recuperación de contraseña, validación del correo y marcas de su registro.
    /// Los correos quedan en la cola EmailQueue; los enlaces llevan un token (IDClient|vencimiento) cifrado y apto para la URL.
    /// </summary>
    public static class ClientAccount
    {
        // El cliente por correo (si trae @) o por identificación; null si no hay
        public static ClientFullEntity GetClientFullDataByArgument(string argument)
        {
            string text = (argument ?? "").Trim().ToLower();
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.Clients.FirstOrDefault(c => text.Contains("@") ? c.Email == text : c.Identification == text);
            }
        }

        public static ClientBase ToBase(ClientFullEntity client)
        {
            return client == null ? null : new ClientBase { IDClient = client.IDClient, Name = client.Name, LastName = client.LastName, Email = client.Email,
                Identification = client.Identification, Phone = client.Phone, IsActive = client.IsActive };
        }

        // Cambia las marcas del cliente; false si no existe
        public static bool UpdateClient(int idClient, Action<ClientFullEntity> change)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                var client = db.Clients.FirstOrDefault(c => c.IDClient == idClient);
                if (client == null)
                    return false;
                change(client);
                client.UpdateDate = DateTime.Now;
                db.SaveChanges();
                return true;
            }
        }

        public static string Hash(string password)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes("lanlanix:" + password)));
        }

        // El cliente con su token si la contraseña es la suya y está activo; si no, null y el código USRVAL0001 (no existe),
        // USRVAL0002 (contraseña) o USRVAL0003 (inactivo). El token de la APP dura AppUserTokenMinutes
        public static ClientBase ValidateUserAccount(UserInfo user, bool isApp, out string code)
        {
            var client = GetClientFullDataByArgument(user?.Login);
            code = client == null ? "USRVAL0001" : client.PasswordHash == null || client.PasswordHash != Hash(user.Password ?? "") ? "USRVAL0002"
                : !client.IsActive ? "USRVAL0003" : null;
            if (code != null)
                return null;
            var result = ToBase(client);
            result.UserToken = isApp ? Encryption.GenerateToken(client.IDClient.ToString(), int.Parse(BLEcommerce.Config.Settings.getConfigValue("AppUserTokenMinutes")))
                : Encryption.GenerateToken(client.IDClient.ToString());
            return result;
        }

        // Token de un enlace para el cliente, válido por horas
        private static string LinkToken(int idClient, int hours)
        {
            string token = Encryption.EncryptData(idClient + "|" + DateTime.UtcNow.AddHours(hours).ToString("o", CultureInfo.InvariantCulture));
            return token.TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        // El texto cifrado de un token apto para la URL (- y _ en lugar de + y /, sin relleno)
        public static string FromUrlToken(string token)
        {
            string text = (token ?? "").Replace('-', '+').Replace('_', '/');
            return Encryption.DecryptData(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '='));
        }

        // El IDClient del token de un enlace vigente; 0 si no se puede leer o venció
        public static int ReadLinkToken(string token)
        {
            try
            {
                string[] parts = FromUrlToken(token).Split('|');
                return DateTime.Parse(parts[1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) < DateTime.UtcNow ? 0 : int.Parse(parts[0]);
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        public static bool QueueEmail(string to, string subject, string body)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                db.EmailQueue.Add(new QueuedEmail { To = to, Subject = subject, Body = body, CreateDate = DateTime.Now });
                return db.SaveChanges() == 1;
            }
        }

        // Deja en cola el correo con el enlace para cambiar la contraseña (el de la web o el de la APP) y marca que debe cambiarla
        public static bool RecoverPassword(string argument, bool isApp)
        {
            var client = GetClientFullDataByArgument(argument);
            if (client == null || !client.IsActive)
                return false;
            UpdateClient(client.IDClient, c => c.MustChangePassword = true);
            string url = BLEcommerce.Config.Settings.getConfigValue(isApp ? "RecoverPasswordAppUrl" : "RecoverPasswordUrl") + LinkToken(client.IDClient, 24);
            return QueueEmail(client.Email, "Recuperar contraseña", "Para cambiar su contraseña abra " + url);
        }

        public static bool SendValidationAccountEmail(string argument)
        {
            var client = GetClientFullDataByArgument(argument);
            if (client == null)
                return false;
            string url = BLEcommerce.Config.Settings.getConfigValue("AccountValidationUrl") + LinkToken(client.IDClient, 72);
            return QueueEmail(client.Email, "Valide su cuenta", "Para validar su cuenta abra " + url);
        }

        // Marca la cuenta del token del correo de validación como validada
        public static bool ValidateAccount(string token)
        {
            int idClient = ReadLinkToken(token);
            return idClient != 0 && UpdateClient(idClient, c => c.IsAccountValidated = true);
        }
    }

    /// <summary>
    /// Teléfono de un cliente; IsMobile los que reciben SMS.
    /// </summary>
    public class ClientPhone
    {
        [Key]
        public int IDClientPhone { get; set; }
        public int IDClient { get; set; }
        public string Number { get; set; }
        public bool IsMobile { get; set; }
    }

    /// <summary>
    /// Código de un solo uso para iniciar sesión, enviado por correo (EMAIL) o por SMS.
    /// </summary>
    public class LoginCode
    {
        [Key]
        public int IDLoginCode { get; set; }
        public int IDClient { get; set; }
        public string Code { get; set; }
        public string Channel { get; set; }
        public DateTime ExpirationDate { get; set; }
        public bool IsUsed { get; set; }
    }

    /// <summary>
    /// Solicitud de inicio de sesión por código: el correo, el canal (EMAIL o SMS) y el código recibido.
    /// </summary>
    public class LoginInfo
    {
        public string Email { get; set; }
        public string Channel { get; set; }
        public string Code { get; set; }

        private static List<ClientPhone> Mobiles(int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.ClientPhones.Where(p => p.IDClient == idClient && p.IsMobile).ToList();
            }
        }

        // Se puede entrar por SMS: el canal está habilitado y el cliente tiene un solo celular
        public static bool ValidateSMSAvailable(LoginInfo request)
        {
            var client = ClientAccount.GetClientFullDataByArgument(request?.Email);
            return client != null && string.Equals(BLEcommerce.Config.Settings.getConfigValue("AllowSMSLogin"), "true", StringComparison.OrdinalIgnoreCase)
                && Mobiles(client.IDClient).Count == 1;
        }

        // El único celular del cliente del correo, con solo los últimos 4 dígitos; null si no tiene uno solo
        public static string GetSinglePhoneByEmail(string email)
        {
            var client = ClientAccount.GetClientFullDataByArgument(email);
            var mobiles = client == null ? new List<ClientPhone>() : Mobiles(client.IDClient);
            return mobiles.Count != 1 ? null : new string('*', Math.Max(0, mobiles[0].Number.Length - 4)) + mobiles[0].Number.Substring(Math.Max(0, mobiles[0].Number.Length - 4));
        }

        // Genera el código para el cliente activo del correo y lo envía; LGNCOD0001 si no hay cliente activo, LGNCOD0003 si no hay SMS
        public static string ValidateAndGenerateLoginCode(LoginInfo request)
        {
            var client = ClientAccount.GetClientFullDataByArgument(request?.Email);
            if (client == null || !client.IsActive || !client.Email.Contains("@"))
                return "LGNCOD0001";
            bool sms = string.Equals(request.Channel, "SMS", StringComparison.OrdinalIgnoreCase);
            if (sms && !ValidateSMSAvailable(request))
                return "LGNCOD0003";
            string code;
            using (var rng = RandomNumberGenerator.Create())
            {
                byte[] bytes = new byte[4];
                rng.GetBytes(bytes);
                code = (BitConverter.ToUInt32(bytes, 0) % 1000000).ToString("D6");
            }
            using (var db = new LanlanixBaseCartEntities())
            {
                db.LoginCodes.Add(new LoginCode { IDClient = client.IDClient, Code = code, Channel = sms ? "SMS" : "EMAIL",
                    ExpirationDate = DateTime.Now.AddMinutes(int.Parse(BLEcommerce.Config.Settings.getConfigValue("LoginCodeMinutes"))) });
                if (sms)
                    db.SmsQueue.Add(new QueuedSms { To = Mobiles(client.IDClient)[0].Number, Body = "Su código de ingreso es " + code, CreateDate = DateTime.Now });
                else
                    db.EmailQueue.Add(new QueuedEmail { To = client.Email, Subject = "Código de ingreso", Body = "Su código de ingreso es " + code, CreateDate = DateTime.Now });
                db.SaveChanges();
            }
            return "";
        }

        // El cliente con su token si el código vigente es el último generado para él; se usa una sola vez. Si no, null y el código
        public static ClientBase VerifyLoginCode(LoginInfo request, out string error)
        {
            var client = ClientAccount.GetClientFullDataByArgument(request?.Email);
            error = client == null || !client.IsActive ? "LGNCOD0001" : null;
            if (error != null)
                return null;
            using (var db = new LanlanixBaseCartEntities())
            {
                var login = db.LoginCodes.Where(l => l.IDClient == client.IDClient && !l.IsUsed).OrderByDescending(l => l.IDLoginCode).FirstOrDefault();
                if (login == null || login.Code != request.Code || login.ExpirationDate < DateTime.Now)
                {
                    error = "LGNCOD0002";
                    return null;
                }
                login.IsUsed = true;
                db.SaveChanges();
            }
            var result = ClientAccount.ToBase(client);
            result.UserToken = Encryption.GenerateToken(client.IDClient.ToString());
            return result;
        }

        // El argumento de la ruta: "correo,código" cifrado con Encryption, apto para la URL
        public static LoginInfo FromArgument(string argument)
        {
            string[] parts = ClientAccount.FromUrlToken(argument).Split(',');
            return new LoginInfo { Email = parts[0], Code = parts.Length > 1 ? parts[1] : null };
        }
    }
}
