/*
 * Declares byte-array encrypt and decrypt, each with optional entropy defaulting to null.
 */
namespace Pelberia.Common.Security
{
    public interface IEncryptionService
    {
        byte[] Encrypt(byte[] data, byte[] entropy = null);

        byte[] Decrypt(byte[] data, byte[] entropy = null);
    }
}
