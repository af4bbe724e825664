/*
 * Contract for an operation on a selected shape driven by pointer input. It receives mouse moves
 * and mouse-up events, draws its own feedback on the canvas, supplies the cursor to show and may
 * handle key actions. Finish ends it, and ShouldFinishOnMouseUp tells the caller whether mouse-up
 * should finish it.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Client.Skia.Operations;
public interface IShapeOperation
{
    IShape SelectedShape { get; }
    bool IsAlignableToGrid { get; }
    bool IsAlignableToShapes { get; }
    SKSize CanvasSize { get; set; }
    SKImageInfo Info { get; set; }
    void MouseMove(SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys);
    void MouseUp(SKPoint location, MouseEventData eventData);
    void Finish(SKPoint? location = null);
    void Draw(SKCanvas canvas, SKImageInfo info);
    SkiaCursorType GetCursor();
    bool ShouldFinishOnMouseUp { get; }
    bool KeyDown(ActionKeys action, HotKey hotKey);
    /// <summary>
    /// Gets a value indicating whether the edit operation is finished.
    /// </summary>
    bool IsFinished { get; }
}
