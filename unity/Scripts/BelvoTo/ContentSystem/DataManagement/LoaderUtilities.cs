/*
 * Reads an image file from disk and turns it into a Unity texture; it is an extension method on
 * the path string. The bytes are read asynchronously and then decoded into a new texture, which
 * the caller owns on success.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BelvoTo.ContentSystem.DataManagement
{
    public static class LoaderUtilities
    {
        /// <summary>
        /// An image file as a texture, read off the main thread. Fails (false, null) for a missing or
        /// unreadable file; a cancelled load throws.
        /// </summary>
        public static async Task<(bool success, Texture2D texture)> LoadImageAsync(this string filePath, CancellationToken cancellationToken, bool forceReadable = false)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return (false, null);
            }
            byte[] data;
            try
            {
                data = await File.ReadAllBytesAsync(filePath, cancellationToken);
            }
            catch (IOException e)
            {
                Debug.LogWarning($"[LoaderUtilities] Could not read {filePath}: {e.Message}");
                return (false, null);
            }
            // A cancel that arrives after the read has finished still throws here, before any
            // texture is made.
            cancellationToken.ThrowIfCancellationRequested();
            var texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(filePath) };
            // LoadImage resizes the 2x2 texture to the image. Its second argument makes the
            // texture non-readable unless forceReadable is set. A texture that fails to decode is
            // destroyed so that nothing is left behind.
            if (!texture.LoadImage(data, !forceReadable))
            {
                UnityEngine.Object.Destroy(texture);
                return (false, null);
            }
            return (true, texture);
        }
    }
}
