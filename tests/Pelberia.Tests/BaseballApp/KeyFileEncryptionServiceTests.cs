/*
 * Encrypts with one KeyFileEncryptionService and decrypts with a second one on the same key path,
 * as a later run would. The blob must differ from the source, open with the same entropy, and
 * throw a CryptographicException with other entropy.
 */
using System.Security.Cryptography;
using System.Text;
using Pelberia.Baseball.Security;

namespace Pelberia.Tests.BaseballApp;

public class KeyFileEncryptionServiceTests
{
    [Fact]
    public void A_blob_opens_in_a_later_run_only_with_the_entropy_it_was_made_with()
    {
        // A fresh GUID folder gives each run its own key file.
        var keyPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "encryption.key");
        var source = Encoding.UTF8.GetBytes("rtsp://camera.local/stream");
        var entropy = Encoding.UTF8.GetBytes("user.camera-1");

        var blob = new KeyFileEncryptionService(keyPath).Encrypt(source, entropy);
        var nextRun = new KeyFileEncryptionService(keyPath);

        Assert.NotEqual(source, blob);
        Assert.Equal(source, nextRun.Decrypt(blob, entropy));
        Assert.ThrowsAny<CryptographicException>(() => nextRun.Decrypt(blob, Encoding.UTF8.GetBytes("user.camera-2")));
    }
}
