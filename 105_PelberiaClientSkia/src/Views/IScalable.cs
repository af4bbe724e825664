/*
 * Exposes a scale as a point and a method that scales to an integer size.
 */
using SkiaSharp;

namespace Pelberia.Client.Skia.Views;

public interface IScalable
{
    SKPoint Scale { get; }
    void ScaleToSize(SKSizeI size);
}
