namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// Defines the configuration interface for bulk text overlay shapes.
/// Bulk text overlays handle multiple lines of text as a single shape,
/// supporting both fixed position and adaptive/stacked modes.
/// </summary>
public interface IBulkTextOverlayConfiguration : IEditableTextBoxConfiguration,
    ITextOverlayShapeConfiguration,
    IRotatableRectangleBaseConfiguration,
    IShapeConfigurationWithControlPoint
{
    /// <summary>
    /// Gets the column identifier this bulk text overlay represents.
    /// </summary>
    string? ColumnId { get; }

    /// <summary>
    /// Gets or sets the header text displayed above the bulk text content.
    /// </summary>
    string? Header { get; set; }

    /// <summary>
    /// Gets or sets the prefix displayed before the header text.
    /// </summary>
    string? DisplayTextHeaderPrefix { get; set; }

    /// <summary>
    /// Gets or sets the placement order for adaptive/stacked mode positioning.
    /// Lower numbers appear first (higher on screen). Null for fixed position mode.
    /// </summary>
    uint? BulkTextOverlayPlacementOrder { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the overlay has been initialized with data.
    /// </summary>
    bool IsInitialized { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the overlay uses adaptive stacking mode.
    /// </summary>
    bool IsStacked { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the overlay should be visible when it has data.
    /// </summary>
    bool IsVisibleWhenHasData { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to ignore the header when calculating height.
    /// </summary>
    bool IsIgnoringHeader { get; set; }

    /// <summary>
    /// Gets or sets the logical width for scaled display on high-DPI screens.
    /// </summary>
    float LogicalWidth { get; set; }
}
