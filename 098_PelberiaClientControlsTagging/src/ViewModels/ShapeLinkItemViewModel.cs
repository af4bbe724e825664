namespace Pelberia.Client.Controls.Tagging.ViewModels;

using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

using ReactiveUI;

/// <summary>
/// One row in a checkable list of link targets. It pairs the shapes being edited with a single
/// candidate target shape.
/// </summary>
public class ShapeLinkItemViewModel : ReactiveObject
{
    private bool _isChecked;

    /// <param name="fromShapes">List of selected shapes which will be affected by change</param>
    /// <param name="toShape">Shape which will be used subject to operation on "fromShapes"</param>
    /// <param name="isChecked">Defines whether "toShape" can be applied to any of the "fromShapes" or not</param>
    public ShapeLinkItemViewModel(ILinkableShape[] fromShapes,
                                  ILinkableShape? toShape,
                                  bool isChecked)
    {
        FromShapes = fromShapes;
        ToShape    = toShape;
        // Set through the field so the initial state raises no change notification.
        _isChecked = isChecked;
    }

    public bool IsChecked
    {
        get => _isChecked;
        set => this.RaiseAndSetIfChanged(ref _isChecked, value);
    }

    public ILinkableShape[] FromShapes { get; }

    public ILinkableShape? ToShape { get; }

    /// <summary>
    /// Null when there is no target shape, so bindings get null rather than an exception.
    /// </summary>
    public IShapeTextConfiguration? ToShapeConfiguration => ToShape?.TextConfiguration();
}
