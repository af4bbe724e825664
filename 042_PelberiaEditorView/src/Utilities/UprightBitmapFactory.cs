using System.IO;
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using SkiaSharp;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Editor.View.Utilities;

/// <summary>
/// Decodes image bytes to an EXIF-upright Avalonia <see cref="Bitmap"/>, independent of how each UI
/// framework handles JPEG EXIF orientation.
/// </summary>
public static class UprightBitmapFactory
{
    /// <summary>
    /// Fixed logical DPI, so one image pixel maps to one device-independent unit.
    /// </summary>
    private const double Dpi = 96d;

    /// <summary>
    /// The pixels are handed to the Bitmap constructor while the Skia copy is still alive, and the
    /// copy is disposed on return.
    /// </summary>
    public static Bitmap Create(byte[] imageContent)
    {
        using SKBitmap uprightCopy = DecodeUprightBgra(imageContent);
        // Skia alpha types map onto Avalonia ones; any other value, including unknown, is treated
        // as premultiplied.
        return new Bitmap(
            PixelFormat.Bgra8888,
            uprightCopy.AlphaType switch
            {
                SKAlphaType.Opaque => AlphaFormat.Opaque,
                SKAlphaType.Unpremul => AlphaFormat.Unpremul,
                _ => AlphaFormat.Premul,
            },
            uprightCopy.GetPixels(),
            new PixelSize(uprightCopy.Width, uprightCopy.Height),
            new Vector(Dpi, Dpi),
            uprightCopy.RowBytes);
    }

    /// <summary>
    /// Decodes, EXIF-rotates, and copies into a baked (non-YCbCr) Bgra8888 <see cref="SKBitmap"/> the caller owns.
    /// </summary>
    public static SKBitmap DecodeUprightBgra(byte[] imageContent)
    {
        using SKBitmap oriented = ImageOrientationHelper.DecodeUpright(imageContent)
                                  ?? throw new InvalidDataException("Data is not a decodable image.");
        // Copying to Bgra8888 gives the plain pixel layout the Bitmap constructor is told to
        // expect; the oriented source is disposed after the copy.
        return oriented.Copy(SKColorType.Bgra8888);
    }
}
