using System;
using System.Configuration;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Lanlanix.BLCart.Setting
{
    /// <summary>
    /// Cifrado AES de textos cortos, con la llave EncryptionKey de la configuración o la que se indique, y el token del usuario:
    /// "IDClient|vencimiento" cifrado.
    /// </summary>
    public static class Encryption
    {
        // La llave es el SHA-256 del texto; sin hashKey, los 32 bytes UTF-8 del texto
        private static Aes Create(string key, bool hashKey = true)
        {
            var aes = Aes.Create();
            using (var sha = SHA256.Create())
                aes.Key = hashKey ? sha.ComputeHash(Encoding.UTF8.GetBytes(key)) : Encoding.UTF8.GetBytes(key);
            return aes;
        }

        public static string EncryptData(string value)
        {
            return EncryptData(value, ConfigurationManager.AppSettings["EncryptionKey"]);
        }

        public static string DecryptData(string value)
        {
            return DecryptData(value, ConfigurationManager.AppSettings["EncryptionKey"]);
        }

        // Base64 del vector de inicio seguido del texto cifrado con la llave
        internal static string EncryptData(string value, string key)
        {
            using (var aes = Create(key))
            using (var encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(value);
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                byte[] data = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(data, 0);
                cipher.CopyTo(data, aes.IV.Length);
                return Convert.ToBase64String(data);
            }
        }

        internal static string DecryptData(string value, string key, bool hashKey = true)
        {
            byte[] data = Convert.FromBase64String(value);
            using (var aes = Create(key, hashKey))
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
            }
        }

        public static string GenerateToken(string idClient)
        {
            return GenerateToken(idClient, Settings.UserTokenMinutes);
        }

        public static string GenerateToken(string idClient, int minutes)
        {
            return EncryptData(idClient + "|" + DateTime.UtcNow.AddMinutes(minutes).ToString("o", CultureInfo.InvariantCulture));
        }

        // El IDClient del token; un token que no se puede leer vuelve vacío y vencido
        public static string DecryptToken(string token, out bool expired)
        {
            expired = true;
            try
            {
                string[] parts = DecryptData(token).Split('|');
                expired = DateTime.Parse(parts[1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) < DateTime.UtcNow;
                return parts[0];
            }
            catch (System.Exception)
            {
                return "";
            }
        }
    }
}
