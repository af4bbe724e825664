using System;
using System.Security.Cryptography;
using System.Text;

namespace TorvoLia.UnityUtil
{
    public static class HashGenerator
    {
        private const int SaltSize = 16;
        private const int HashSize = 32;
        private const int Iterations = 10000;

        /// <summary>The SHA-256 of the text as lower-case hex (a stable id for a name, not a secret).</summary>
        public static string GetHashString(string text)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text ?? ""));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>A salted PBKDF2 hash of the password, salt first, in base64.</summary>
        public static string HashPassword(string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, Iterations, HashAlgorithmName.SHA256, HashSize);
            byte[] stored = new byte[SaltSize + HashSize];
            Buffer.BlockCopy(salt, 0, stored, 0, SaltSize);
            Buffer.BlockCopy(hash, 0, stored, SaltSize, HashSize);
            return Convert.ToBase64String(stored);
        }

        /// <summary>Whether the password gives the stored hash made by HashPassword.</summary>
        public static bool VerifyPassword(string password, string storedHash)
        {
            if (string.IsNullOrEmpty(storedHash)) return false;
            byte[] stored;
            try
            {
                stored = Convert.FromBase64String(storedHash);
            }
            catch (FormatException)
            {
                return false;
            }
            if (stored.Length != SaltSize + HashSize) return false;
            byte[] salt = stored.AsSpan(0, SaltSize).ToArray();
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, Iterations, HashAlgorithmName.SHA256, HashSize);
            return CryptographicOperations.FixedTimeEquals(hash, stored.AsSpan(SaltSize));
        }
    }
}
