/*
 * Encrypts and decrypts UTF-8 text with AES, producing and accepting Base64. Both methods derive
 * the key and IV in the same order from the key string and the UTF-8 salt with Rfc2898DeriveBytes.
 * Decrypt therefore recovers the text only when given the same salt and key that Encrypt used.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Pelberia.VideoExpress.Model.CalsaNix
{
    public static class EncryptUtils
    {
        public static string Encrypt(string input, string salt, string key)
        {
            string plainText = input;
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            byte[] saltBytes = Encoding.UTF8.GetBytes(salt);
            var aes = new AesManaged();
            var derivedKey = new Rfc2898DeriveBytes(key, saltBytes);
            // For AES the first legal-size entries give a 128-bit block and a 256-bit key. So 32
            // derived bytes become the key and the next 16 become the IV, and swapping these two
            // reads would change both.
            aes.BlockSize = aes.LegalBlockSizes[0].MaxSize;
            aes.KeySize = aes.LegalKeySizes[0].MaxSize;
            aes.Key = derivedKey.GetBytes(aes.KeySize / 8);
            aes.IV = derivedKey.GetBytes(aes.BlockSize / 8);
            
            var encryptor = aes.CreateEncryptor();
            var ms = new MemoryStream();
            var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
            cs.Write(plainTextBytes, 0, plainTextBytes.Length);
            cs.FlushFinalBlock();
            cs.Close();
            return Convert.ToBase64String(ms.ToArray());
        }

        public static string Decrypt(string base64Input, string salt, string key)
        {
            byte[] inputBytes = Convert.FromBase64String(base64Input);
            byte[] saltBytes = Encoding.UTF8.GetBytes(salt);
            var aes = new AesManaged();
            var derivedKey = new Rfc2898DeriveBytes(key, saltBytes);
            aes.BlockSize = aes.LegalBlockSizes[0].MaxSize;
            aes.KeySize = aes.LegalKeySizes[0].MaxSize;
            aes.Key = derivedKey.GetBytes(aes.KeySize / 8);
            aes.IV = derivedKey.GetBytes(aes.BlockSize / 8);
            var decryptor = aes.CreateDecryptor();
            var ms = new MemoryStream();
            var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write);
            cs.Write(inputBytes, 0, inputBytes.Length);
            // A wrong salt or key usually surfaces here as a CryptographicException from padding
            // removal. Input that is not Base64 has already thrown FormatException at
            // FromBase64String.
            cs.FlushFinalBlock();
            cs.Close();
            var text = ms.ToArray();
            return Encoding.UTF8.GetString(text, 0, text.Length);
        }
    }
}
