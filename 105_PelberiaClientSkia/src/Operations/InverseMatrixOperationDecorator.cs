using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Client.Skia.Operations;

/// <summary>
/// Decorator class for shape operations that applies transformations using an inverse rotation matrix.
/// </summary>
public class InverseMatrixOperationDecorator : IShapeOperation
{
    // Private field that stores the operation being decorated (the wrapped operation)
    private readonly IShapeOperation _decoratedOperation;

    private readonly IResizableShape _selectedShape;
    private readonly float _rotationAngle;
    private readonly Action _onFinish;
    private readonly SKMatrix _inverseMatrix;

    public InverseMatrixOperationDecorator(IShapeOperation decoratedOperation, IResizableShape selectedShape, float rotationAngle, Action onFinish)
    {
        _decoratedOperation = decoratedOperation;
        _selectedShape = selectedShape;
        _rotationAngle = rotationAngle;
        _onFinish = onFinish;
        // Built once here as a rotation by rotationAngle degrees about the centre of the shape's
        // bounds at construction, so later changes to those bounds are not reflected. With 90
        // degrees and bounds (0,0,100,50), the centre is (50,25) and point (100,25) maps to
        // (50,75).
        _inverseMatrix = SKMatrix.CreateRotationDegrees(rotationAngle, selectedShape.Bounds.MidX, selectedShape.Bounds.MidY);
    }

    /// <summary>
    /// Gets a value indicating whether the shape is alignable to the grid.
    /// </summary>
    public bool IsAlignableToGrid => _decoratedOperation.IsAlignableToGrid;

    /// <summary>
    /// Gets or sets the image information for the shape operation.
    /// </summary>
    public SKImageInfo Info
    {
        get => _decoratedOperation.Info;
        // Writes through to the wrapped operation, so the wrapper and the wrapped operation always
        // report the same image info.
        set => _decoratedOperation.Info = value;
    }

    /// <summary>
    /// Gets the type of cursor used for the operation.
    /// </summary>
    /// <returns>The cursor type.</returns>
    public SkiaCursorType GetCursor() => _decoratedOperation.GetCursor();

    /// <summary>
    /// Draws the shape operation on the specified canvas using the specified image information.
    /// </summary>
    /// <param name="canvas">The SKCanvas on which to draw.</param>
    /// <param name="info">The image information.</param>
    public void Draw(SKCanvas canvas, SKImageInfo info) => _decoratedOperation.Draw(canvas, info);

    public IShape SelectedShape => _decoratedOperation.SelectedShape;

    public bool IsAlignableToShapes => _decoratedOperation.IsAlignableToShapes;

    public SKSize CanvasSize
    {
        get => _decoratedOperation.CanvasSize;
        set => _decoratedOperation.CanvasSize = value;
    }

    public bool ShouldFinishOnMouseUp => _decoratedOperation.ShouldFinishOnMouseUp;

    public bool IsFinished => _decoratedOperation.IsFinished;

    /// <summary>
    /// Pointer locations reach the wrapped operation in the shape's unrotated space.
    /// </summary>
    public void MouseMove(SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys) =>
        _decoratedOperation.MouseMove(_inverseMatrix.MapPoint(location), isWithinClickRange, modifierKeys);

    public void MouseUp(SKPoint location, MouseEventData eventData) =>
        _decoratedOperation.MouseUp(_inverseMatrix.MapPoint(location), eventData);

    public void Finish(SKPoint? location)
    {
        _decoratedOperation.Finish(location.HasValue ? _inverseMatrix.MapPoint(location.Value) : null);
        _onFinish?.Invoke();
    }

    public bool KeyDown(ActionKeys action, HotKey hotKey) => _decoratedOperation.KeyDown(action, hotKey);
}
