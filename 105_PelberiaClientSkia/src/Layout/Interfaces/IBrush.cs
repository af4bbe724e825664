using SkiaSharp;

namespace Pelberia.Client.Skia.Layout.Interfaces;

/// <summary>
/// Drawing contract. Every call draws with FillColor, and only Stroke takes line styling.
/// </summary>
public interface IBrush
{
    /// <summary>
    /// The primary fill color.
    /// </summary>
    SKColor FillColor { get; }

    /// <summary>
    /// Draw a text ignoring the line wrapping settings.
    /// </summary>
    /// <param name="canvas"></param>
    /// <param name="text"></param>
    /// <param name="frame"></param>
    /// <param name="typeface"></param>
    /// <param name="size"></param>
    /// <param name="decorations"></param>
    void Text(SKCanvas canvas, string text, SKRect frame, SKTypeface typeface, float size,
              TextDecoration decorations);

    /// <summary>
    /// Fill area inside the path with the current color.
    /// </summary>
    /// <param name="canvas"></param> 
    void Fill(SKCanvas canvas, SKPath path);

    /// <summary>
    /// Fill area inside the rect with the current color.
    /// </summary>
    /// <param name="canvas"></param> 
    void FillRect(SKCanvas canvas, SKRect rect);

    /// <summary>
    /// Stroke the outline of the path with the current color.
    /// </summary>
    /// <param name="canvas"></param> 
    void Stroke(SKCanvas canvas, SKPath path, float size, StrokeStyle style, SKStrokeCap cap, SKStrokeJoin join, bool isAntialias = true);
}
