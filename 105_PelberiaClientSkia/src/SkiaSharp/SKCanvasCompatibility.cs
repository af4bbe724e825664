using SkiaSharp;

namespace SkiaSharp;

/// <summary>
/// Extension overloads that draw an SKBitmap with explicit sampling by wrapping it in an SKImage
/// for the draw.
/// </summary>
public static class SKCanvasCompatibility
{
    public static void DrawBitmap(this SKCanvas canvas, SKBitmap bitmap, SKRect dest, SKSamplingOptions sampling, SKPaint paint)
    {
        // The image is disposed after the draw returns, so one is created per call.
        using var image = SKImage.FromBitmap(bitmap);
        // Do NOT dispose paint here - caller may cache and reuse it
        canvas.DrawImage(image, dest, sampling, paint);
    }

    public static void DrawBitmap(this SKCanvas canvas, SKBitmap bitmap, SKRect source, SKRect dest, SKSamplingOptions sampling, SKPaint paint)
    {
        using var image = SKImage.FromBitmap(bitmap);
        // Do NOT dispose paint here - caller may cache and reuse it
        canvas.DrawImage(image, source, dest, sampling, paint);
    }
}
