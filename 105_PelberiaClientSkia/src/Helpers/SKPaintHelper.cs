using SkiaSharp;

namespace Pelberia.Client.Skia.Helpers;

/// <summary>
/// Contains helper functions for the SKPaint class.
/// </summary>
public static class SKPaintHelper
{
    /// <summary>
    /// Gets the <see cref="SKSamplingOptions"/> used for rendering <see cref="SKBitmap"/> objects.
    /// </summary>
    public static SKSamplingOptions BilinearBitmapSampling { get; } = new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None);

    /// <summary>
    /// Gets the <see cref="SKPaint"/> object used for drawing <see cref="SKBitmap"/> objects.
    /// </summary>
    public static SKPaint BilinearBitmapPaint { get; } = new SKPaint { IsAntialias = true };
}
