/*
 * Serves as a base for interactive operations on one shape, held with its concrete type T and
 * exposed to interface callers as IShape. Mouse, key and draw hooks do nothing by default, and
 * Finish completes the operation once through the OnFinish hook.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Client.Skia.Operations;

public abstract class ShapeOperation<T> : IShapeOperation where T : IShape
{
    protected T SelectedShape { get; init; } = default!;

    protected ShapeOperation(T selectedShape)
    {
        SelectedShape = selectedShape;
    }
    /// <summary>
    /// The explicit implementation hands the typed shape to callers that only hold IShapeOperation.
    /// </summary>
    IShape IShapeOperation.SelectedShape => SelectedShape;
    public SKSize CanvasSize { get; set; }
    public SKImageInfo Info { get; set; }
    public bool IsFinished { get; protected set; } = false;

    public virtual bool IsAlignableToGrid => true;

    public virtual bool IsAlignableToShapes => true;

    /// <summary>
    /// Finish is not virtual, so derived operations put completion work in OnFinish; a second call
    /// skips it and only keeps IsFinished true.
    /// </summary>
    public void Finish(SKPoint? location)
    {
        if (IsFinished is false)
        {
            OnFinish(location);
        }
        IsFinished = true;
    }

    public virtual void Draw(SKCanvas canvas, SKImageInfo info)
    {
    }

    protected virtual void OnFinish(SKPoint? location)
    {
    }

    public virtual void MouseMove(SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys)
    {

    }

    public virtual void MouseUp(SKPoint location, MouseEventData eventData)
    {
    }

    public virtual SkiaCursorType GetCursor() => SkiaCursorType.Arrow;

    public virtual bool ShouldFinishOnMouseUp => true;

    /// <summary>
    /// Returns false for every key unless a derived operation overrides it.
    /// </summary>
    public virtual bool KeyDown(ActionKeys action, HotKey hotKey)
    {
        return false;
    }

}
