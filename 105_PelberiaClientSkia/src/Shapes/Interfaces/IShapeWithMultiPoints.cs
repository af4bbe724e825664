/*
 * Shape that holds a list of nullable points. It offers indexed get and set, reattach checks and
 * actions, and a control point test by index.
 */
using SkiaSharp;
using System.Collections.Generic;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeWithMultiPoints : IShape
{
    List<SKPoint?> Points { get; }
    SKPoint GetPoint(int index);
    void SetPoint(int index, SKPoint value);
    void ReattachPoint(int index);
    bool CanReattachPoint(int index);
    bool IsControlPoint(int index);
}
