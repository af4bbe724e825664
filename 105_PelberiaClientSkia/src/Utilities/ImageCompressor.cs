/*
 * Shrinks images to fit a maximum size and re-encodes them as JPEG. File-path and stream inputs
 * are read into a byte array, bytes are decoded upright by ImageOrientationHelper, and the bitmap
 * overload does the scaling and encoding. A missing file or undecodable content gives null.
 */
using System;
using System.IO;
using SkiaSharp;

namespace Pelberia.Client.Skia.Utilities;

public static class ImageCompressor
{
    public static byte[] Compress(string imagePath, int maxWidth, int maxHeight, int jpegQuality = DefaultJpegQuality)
    {
        if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
        {
            return null;
        }

        return Compress(File.ReadAllBytes(imagePath), maxWidth, maxHeight, jpegQuality);
    }

    public static byte[] Compress(byte[] imageContent, int maxWidth, int maxHeight, int jpegQuality = DefaultJpegQuality)
    {
        using SKBitmap image = ImageOrientationHelper.DecodeUpright(imageContent);

        // Null when the content has no recognisable image format or fails to decode.
        if (image == null)
        {
            return null;
        }

        return Compress(image, maxWidth, maxHeight, jpegQuality);
    }

    public static byte[] Compress(Stream imageStream, int maxWidth, int maxHeight, int jpegQuality = DefaultJpegQuality)
    {
        // Rewinds so the whole stream is copied whatever was read before, which requires a
        // seekable stream.
        imageStream.Position = 0;

        using var stream = new MemoryStream();

        imageStream.CopyTo(stream);

        return Compress(stream.ToArray(), maxWidth, maxHeight, jpegQuality);
    }

    private static readonly SKSamplingOptions ResizeSampling = new(SKFilterMode.Linear, SKMipmapMode.Linear);
    private const int DefaultJpegQuality = 85;

    /// <summary>
    /// Images already within both limits are still re-encoded at their own size, so the output is
    /// JPEG in every case.
    /// </summary>
    public static byte[] Compress(SKBitmap image, int maxWidth, int maxHeight, int jpegQuality)
    {
        int newWidth = image.Width;
        int newHeight = image.Height;

        if (newWidth > maxWidth || newHeight > maxHeight)
        {
            // Scales by the side that exceeds its limit the most. Example: 4000×3000 with a maximum of
            // 1000×1000 gives 1000×750.
            float diff = Math.Max((float)newWidth / maxWidth, (float)newHeight / maxHeight);
            // Truncation to int can drop a pixel: 1001×10 with a maximum of 1000×1000 gives
            // 1000×9.
            newWidth = (int)(newWidth / diff);
            newHeight = (int)(newHeight / diff);
        }

        using var stream = new MemoryStream();

        using SKBitmap resized = image.Resize(new SKSizeI(newWidth, newHeight), ResizeSampling);

        // Quality uses the JPEG encoder's 0–100 scale; the default is 85.
        resized.Encode(stream, SKEncodedImageFormat.Jpeg, jpegQuality);

        return stream.ToArray();
    }
}
