/*
 * Resizable shape whose outline is a settable SKPath, with a read-only live flag.
 */
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IFreeHandDrawableShape : IResizableShape
{
    SKPath Path { get; set; }
    bool IsLive { get; }
}
