using Pelberia.Client.Skia.Shapes.Enums;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// Defines configuration settings for arrow shapes in the text overlay system.
/// Provides properties for arrow direction, border styling, fill properties,
/// positioning, and rotation for creating visual directional indicators.
/// </summary>
public interface IArrowShapeConfiguration : ITextOverlayShapeConfiguration,
                                            IRotatableRectangleBaseConfiguration,
                                            IShapeConfigurationWithBorder,
                                            IShapeConfigurationWithFill,
                                            IShapeConfigurationWithBorderThickness,
                                            IShapeConfigurationWithFillStyle
{
    /// <summary>
    /// Gets or sets the direction the arrow points in (Left, Right, Up, Down, LeftRight, UpDown).
    /// </summary>
    ArrowDirection ArrowDirection { get; set; }
}
