/*
 * Draws a sequence of shapes onto an offscreen Skia surface of the given size, after filling it
 * with the background colour, and returns the result as PNG bytes.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Services.Skia;

public class SkiaShapesRenderer : ISkiaShapesRenderer
{
    public byte[] RenderPng(
        IEnumerable<IShape> shapes,
        SKColor backgroundColor,
        SKSize imageSize,
        int quality = 100)
    {
        var info = new SKImageInfo((int)imageSize.Width, (int)imageSize.Height);
        using var surface = SKSurface.Create(info);
        var canvas = surface.Canvas;

        canvas.Clear(backgroundColor);

        // Shapes paint in enumeration order, so later shapes cover earlier ones.
        foreach (var shape in shapes)
        {
            shape.Draw(canvas, info, false);
        }

        using var snapshot = surface.Snapshot();
        using var data = snapshot.Encode(SKEncodedImageFormat.Png, quality);

        return data.ToArray();
    }
}
