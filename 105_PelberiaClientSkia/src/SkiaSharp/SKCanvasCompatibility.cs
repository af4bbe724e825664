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

    /// <summary>
    /// The horizontal scale of the canvas's current transform (1 when unscaled).
    /// </summary>
    public static float GetScale(this SKCanvas canvas)
    {
        var m = canvas.TotalMatrix;
        return (float)Math.Sqrt((m.ScaleX * m.ScaleX) + (m.SkewY * m.SkewY));
    }

    /// <summary>
    /// Fills the rectangle with the colours spread evenly from its left to its right edge.
    /// </summary>
    public static void DrawLinearGradient(this SKCanvas canvas, SKRect rect, SKColor[] colors)
    {
        using var paint = new SKPaint
        {
            IsAntialias = true,
            Shader = SKShader.CreateLinearGradient(new SKPoint(rect.Left, rect.Top), new SKPoint(rect.Right, rect.Top), colors, SKShaderTileMode.Clamp),
        };
        canvas.DrawRect(rect, paint);
    }
}
