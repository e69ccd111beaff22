using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace JalleVik.CoreSystems.Database.Encrypts
{
    /// <summary>
    /// Reversible AES encryption whose 256-bit key is the SHA-256 hash of the key text. Each
    /// result is Base64 of a fresh random IV followed by the cipher text, so Decrypt(Encrypt(x))
    /// gives x back with the same key.
    /// </summary>
    public class HashingEncrypt : IEncrypt
    {
        private const string DEFAULT_KEY = "JalleVik.CoreSystems.Database";

        public string Encrypt(string plainText) => this.Encrypt(plainText, DEFAULT_KEY);

        public string Encrypt(string plainText, string key)
        {
            using var aes = Aes.Create();
            aes.Key = HashKey(key);
            aes.GenerateIV();
            using var output = new MemoryStream();
            output.Write(aes.IV, 0, aes.IV.Length);
            using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                var bytes = Encoding.UTF8.GetBytes(plainText);
                crypto.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(output.ToArray());
        }

        public string Decrypt(string cipherText) => this.Decrypt(cipherText, DEFAULT_KEY);

        public string Decrypt(string encryptedData, string key)
        {
            var data = Convert.FromBase64String(encryptedData);
            using var aes = Aes.Create();
            aes.Key = HashKey(key);
            var iv = new byte[aes.BlockSize / 8];
            Array.Copy(data, iv, iv.Length);
            aes.IV = iv;
            using var input = new MemoryStream(data, iv.Length, data.Length - iv.Length);
            using var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read);
            using var reader = new StreamReader(crypto, Encoding.UTF8);
            return reader.ReadToEnd();
        }

        private static byte[] HashKey(string key) => SHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty));
    }
}
