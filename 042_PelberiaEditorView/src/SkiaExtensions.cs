/*
 * Maps a Skia color type to an Avalonia pixel format: Rgba8888 maps to Rgba8888, and every other
 * type, Bgra8888 included, maps to Bgra8888.
 */
using Avalonia.Platform;
using SkiaSharp;

namespace Pelberia.Editor.View;

public static class SkiaExtensions
{
    public static PixelFormat ToAvaloniaPixelFormat(this SKColorType colorType)
    {
        switch (colorType)
        {
            case SKColorType.Rgba8888:
                return PixelFormat.Rgba8888;
            case SKColorType.Bgra8888:
                return PixelFormat.Bgra8888;
            default:
                return PixelFormat.Bgra8888;
        }
    }
}
