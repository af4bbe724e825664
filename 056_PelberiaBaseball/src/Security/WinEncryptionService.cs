/*
 * Protects and unprotects byte arrays with the Windows Data Protection API. A null input returns
 * null, and any optional entropy must match between the two calls.
 */
using System.Runtime.Versioning;
using System.Security.Cryptography;
using Pelberia.Common.Security;

namespace Pelberia.Baseball.Security
{
    /// <summary>
    /// Windows encryption service that uses the platform provided encryption API.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public sealed class WinEncryptionService : IEncryptionService
    {
        public byte[]? Encrypt(byte[]? data, byte[]? entropy = null) => data == null ? null : ProtectedData.Protect(data, entropy, _scope);

        public byte[]? Decrypt(byte[]? data, byte[]? entropy = null) => data == null ? null : ProtectedData.Unprotect(data, entropy, _scope);

        /// <summary>
        /// LocalMachine ties the data to this computer rather than to one user account.
        /// </summary>
        private readonly DataProtectionScope _scope = DataProtectionScope.LocalMachine;
    }
}
