using System.IO;
using System.Security.Cryptography;
using Pelberia.Common.Security;

namespace Pelberia.Baseball.Security;

/// <summary>
/// The encryption service of the platforms without Windows' data protection API: AES-GCM under a
/// random 256-bit key that is made on first use and kept in a file only the user can read. The
/// entropy is bound in as associated data, so Decrypt needs the same entropy as Encrypt, as with
/// WinEncryptionService. A blob reads as nonce, tag, cipher text.
/// </summary>
public sealed class KeyFileEncryptionService : IEncryptionService
{
    private const int NonceSize = 12;
    private const int TagSize = 16;

    private readonly string _keyPath;
    private readonly Lazy<byte[]> _key;

    public KeyFileEncryptionService()
        : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Pelberia", "Baseball", "encryption.key"))
    {
    }

    public KeyFileEncryptionService(string keyPath)
    {
        _keyPath = keyPath;
        _key = new Lazy<byte[]>(LoadOrCreateKey);
    }

    /// <summary>
    /// Null passes through as null.
    /// </summary>
    public byte[]? Encrypt(byte[]? data, byte[]? entropy = null)
    {
        if (data == null) return null;

        var result = new byte[NonceSize + TagSize + data.Length];
        var nonce = result.AsSpan(0, NonceSize);
        RandomNumberGenerator.Fill(nonce);
        using var aes = new AesGcm(_key.Value, TagSize);
        aes.Encrypt(nonce, data, result.AsSpan(NonceSize + TagSize), result.AsSpan(NonceSize, TagSize), entropy);
        return result;
    }

    /// <summary>
    /// Null passes through as null; a blob that was changed, made with another key or another
    /// entropy throws a CryptographicException.
    /// </summary>
    public byte[]? Decrypt(byte[]? data, byte[]? entropy = null)
    {
        if (data == null) return null;
        if (data.Length < NonceSize + TagSize) throw new CryptographicException("The data is too short to be an encrypted blob.");

        var result = new byte[data.Length - NonceSize - TagSize];
        using var aes = new AesGcm(_key.Value, TagSize);
        aes.Decrypt(data.AsSpan(0, NonceSize), data.AsSpan(NonceSize + TagSize), data.AsSpan(NonceSize, TagSize), result, entropy);
        return result;
    }

    private byte[] LoadOrCreateKey()
    {
        if (File.Exists(_keyPath))
        {
            return File.ReadAllBytes(_keyPath);
        }

        Directory.CreateDirectory(Path.GetDirectoryName(_keyPath)!);
        var key = RandomNumberGenerator.GetBytes(32);
        using (var stream = new FileStream(_keyPath, new FileStreamOptions
               {
                   Mode = FileMode.CreateNew,
                   Access = FileAccess.Write,
                   UnixCreateMode = OperatingSystem.IsWindows() ? null : UnixFileMode.UserRead | UnixFileMode.UserWrite,
               }))
        {
            stream.Write(key);
        }

        return key;
    }
}
