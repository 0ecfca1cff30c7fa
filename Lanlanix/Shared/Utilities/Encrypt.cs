namespace Lanlanix.Shared.Utilities.Encrypt
{
    /// <summary>
    /// Descifra los textos que los clientes cifran con AES (vector de inicio seguido del texto, en base64); con useHashing
    /// la llave es el SHA-256 del texto de la llave, si no los 32 bytes UTF-8 de la llave.
    /// </summary>
    public static class Encrypt
    {
        public static string mDecrypt(string value, bool useHashing, string key)
        {
            return Lanlanix.BLCart.Setting.Encryption.DecryptData(value, key, useHashing);
        }
    }
}
