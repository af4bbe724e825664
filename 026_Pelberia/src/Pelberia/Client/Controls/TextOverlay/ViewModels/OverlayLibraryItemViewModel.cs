using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Client.Attributes;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
///  View model representing the configuration of the shape in the overlay library menu.
/// </summary>
public class OverlayLibraryItemViewModel : TextOverlayShapeMenuViewModel
{
    /// <summary>
    /// Init-only, so it is fixed when the item is created.
    /// </summary>
    public bool IsInitial { get; init; }

    /// <summary>
    /// Leaves the canvas, kind and shape type unset.
    /// </summary>
    [TestsDependencyConstructor]
    internal OverlayLibraryItemViewModel()
    { }
    
    /// <summary>
    /// The canvas may be null; the property groups are passed unchanged to the base.
    /// </summary>
    public OverlayLibraryItemViewModel(
        TextOverlayCanvasViewModel? canvas,
        MenuKind menuKind,
        ShapeType shapeType,
        params BasePropertyGroupViewModel[] shapeProperties)
        : base(canvas, menuKind, shapeType, shapeProperties)
    {
    }

    /// <summary>
    /// Whether the tool may be undocked from the library; a tool that opens a flyout may not.
    /// </summary>
    public bool CanUndock { get; init; } = true;
}
