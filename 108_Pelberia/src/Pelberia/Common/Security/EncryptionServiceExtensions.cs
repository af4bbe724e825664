/*
 * Adds string helpers to an encryption service: text is converted to UTF-8 bytes before
 * encryption, decrypted bytes are read back as UTF-8, and the optional entropy is passed through
 * unchanged.
 */
using System.Text;

namespace Pelberia.Common.Security
{
    public static class EncryptionServiceExtensions
    {
        public static byte[] EncryptToBytes(this IEncryptionService service, string data, byte[] entropy = null)
        {
            return service.Encrypt(Encoding.UTF8.GetBytes(data), entropy);
        }

        public static string DecryptToString(this IEncryptionService service, byte[] data, byte[] entropy = null)
        {
            return Encoding.UTF8.GetString(service.Decrypt(data, entropy));
        }
    }
}
