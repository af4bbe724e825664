/*
 * A shape raises property-change notifications and, given a point, canvas view, hit part and
 * history, may begin its own default operation or return null.
 */
using Pelberia.Client.History;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using SkiaSharp;
using System.ComponentModel;

namespace Pelberia.Client.Skia.Shapes.Interfaces
{
    public interface ICustomOperationShape : IShape, INotifyPropertyChanged
    {
        IShapeOperation? BeginDefaultOperation(SKPoint location, ICanvasVisualControl canvasView, ShapePartHit partHit, IMultiLevelHistory history);
    }
}
