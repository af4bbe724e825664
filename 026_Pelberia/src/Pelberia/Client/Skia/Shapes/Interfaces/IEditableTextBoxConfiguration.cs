#pragma warning disable SA1600
namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// Adds wrapping, a 0..1 text alpha and a subtitle flag on top of ITextBoxConfiguration; values of
/// TextColorTransparency outside 0..1 fall outside its stated range.
/// </summary>
public interface IEditableTextBoxConfiguration : ITextBoxConfiguration,
                                                 ITextOverlayShapeConfiguration,
                                                 IRotatableRectangleBaseConfiguration,
                                                 IShapeConfigurationWithControlPoint
{
    /// <summary>
    /// Gets or sets a value indicating whether gets or sets wrapText.
    /// </summary>
    bool WrapText { get; set; }

    /// <summary>
    /// Gets or sets the property in the range 0..1 which is reflected in the shape's current TextColor.Alpha component
    /// </summary>
    float TextColorTransparency { get; set; }

    /// <summary>
    /// Indicates whether this text overlay is a subtitle.
    /// </summary>
    bool IsSubtitle { get; set; }
}
