/*
 * Gives shape states their defaults: a border rounding of 4, padding of 7 on each side, an enabled
 * flag, and empty drawing and command hooks that derived states override. The wrapped shape
 * supplies bounds and configuration and receives redraw requests.
 */
using System;
using Pelberia.Client.Skia.Animations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Abstraction;

public abstract class BaseShapeState : IShapeState
{
    protected IActionableShape Shape { get; }

    #region Constructors

    protected BaseShapeState(IActionableShape shape)
    {
        // A state cannot exist without its shape, because every property below reads through it.
        Shape = shape ?? throw new ArgumentNullException(nameof(shape));
    }

    #endregion

    #region Properties

    public virtual float BorderRounding => 4;
    public virtual Thickness Padding => new(7);
    public virtual bool IsEnabled { get; set; } = true;
    public virtual string CurrentRequestorId => "NONE";
    /// <summary>
    /// Stays null until a derived state records an execution.
    /// </summary>
    public DateTime? LastExecuteTime { get; protected set; }
    /// <summary>
    /// The cast throws if the shape's configuration does not implement the rectangle interface.
    /// </summary>
    public IRectangleBaseConfiguration Configuration => (IRectangleBaseConfiguration)Shape.Configuration;
    public SKRect Bounds => Shape.Bounds;

    #endregion

    public virtual void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
    {
    }

    public virtual void ExecuteCommand(ExecuteShapeCommandArgs executionArgs)
    {
    }

    public virtual void OnDrawingBackground(SKPath backgroundPath)
    {
        // By default, do nothing
    }

    protected void OnInvalidateVisual()
    {
        Shape?.OnInvalidateVisual();
    }
}
