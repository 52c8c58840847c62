using System;
using System.Security.Cryptography;
using System.Text;

namespace Mine.Encryption
{
    /// <summary>
    /// AES for the settings and statistics files; the text is Base64 of the IV followed by the cipher.
    /// </summary>
    public static class Encryption
    {
        private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("Mine.Encryption"));

        public static string Encrypt(string plain)
        {
            using Aes aes = Aes.Create();
            aes.Key = key;
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(result, 0);
            cipher.CopyTo(result, aes.IV.Length);
            return Convert.ToBase64String(result);
        }

        /// <summary>
        /// Throws when the text is not Base64 or was not made by Encrypt.
        /// </summary>
        public static string Decrypt(string cipher)
        {
            byte[] data = Convert.FromBase64String(cipher);
            using Aes aes = Aes.Create();
            aes.Key = key;
            byte[] plain = aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
            return Encoding.UTF8.GetString(plain);
        }
    }
}
