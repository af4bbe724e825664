/*
 * Layout contract that returns the size an element needs within the given available size.
 */
using SkiaSharp;

namespace Pelberia.Client.Skia.Layout.Interfaces;

public interface IMeasurable
{
    SKSize Measure(SKSize available);
}
