/*
 * Exposes the selected shape's X, Y, Width and Height as text properties. Each property reads one
 * value from the shape's Bounds and, on edit, writes a changed copy back through SetBounds. The
 * properties are editable only when exactly one shape is selected and it passes AllShapesMatch.
 */
using DynamicData;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;
using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public class ShapePropertiesViewModel : PropertyGroupViewModel<ITextBoxConfiguration>
{
    /// <summary>
    /// Whole numbers with group separators in the current culture, such as 1234.6 showing as
    /// "1,235". NumberStyles.Number parses that text back.
    /// </summary>
    private const string NumberFormat = "n0";

    public ConfigPropertyViewModel<string> X { get; }

    public ConfigPropertyViewModel<string> Y { get; }

    public ConfigPropertyViewModel<string> Width { get; }

    public ConfigPropertyViewModel<string> Height { get; }

    public ShapePropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
        IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder,
        ISchedulerProvider schedulerProvider)
        : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
    {
        // Each field shows one edge or size of the bounds; typing a number moves or resizes the
        // shape, anything else is ignored.
        X = CreateBoundsProperty(b => b.Left, (ref SKRect b, float v) => b.Offset(v - b.Left, 0), nameof(X));
        // X and Y shift both edges, keeping the size. Width and Height move only the right or
        // bottom edge: Left 10, Right 50 with Width typed as 100 gives Right 110.
        Y = CreateBoundsProperty(b => b.Top, (ref SKRect b, float v) => b.Offset(0, v - b.Top), nameof(Y));
        Width = CreateBoundsProperty(b => b.Width, (ref SKRect b, float v) => b.Right = b.Left + v, nameof(Width));
        Height = CreateBoundsProperty(b => b.Height, (ref SKRect b, float v) => b.Bottom = b.Top + v, nameof(Height));
    }

    protected override bool CanEditMultipleShapesProperties(IEnumerable<IShape> shapes, ShapeType newShapeType) =>
        shapes?.Count() == 1 && AllShapesMatch(shapes, newShapeType);

    /// <summary>
    /// Takes the rectangle by ref, so the lambdas can change the local copy read from shape.Bounds.
    /// </summary>
    private delegate void BoundsSetter(ref SKRect bounds, float value);

    private ConfigPropertyViewModel<string> CreateBoundsProperty(Func<SKRect, float> get, BoundsSetter set, string name) =>
        CreatePropertyViewModel<string>(CanEditMultipleShapesProperties,
            shape => get(shape.Bounds).ToString(NumberFormat),
            (shape, text) =>
            {
                // Uses the current culture, matching the "n0" display format.
                if (!float.TryParse(text, System.Globalization.NumberStyles.Number, null, out var value))
                    return;
                var bounds = shape.Bounds;
                set(ref bounds, value);
                shape.SetBounds(bounds);
            },
            shapePropertyChangedName: nameof(IShape.Bounds), description: name);
}
