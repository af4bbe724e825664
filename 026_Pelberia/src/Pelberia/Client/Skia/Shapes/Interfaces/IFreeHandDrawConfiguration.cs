using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// Defines configuration settings for free-hand drawing shapes in the text overlay system.
/// Provides properties for path data, border styling, and rotation support
/// for creating hand-drawn annotations and marks.
/// </summary>
public interface IFreeHandDrawConfiguration : ITextOverlayShapeConfiguration,
                                              IRotatableRectangleBaseConfiguration,
                                              IShapeConfigurationWithBorder,
                                              IShapeConfigurationWithBorderThickness
{
    /// <summary>
    /// Gets or sets the SKPath representing the free-hand path.
    /// </summary>
    SKPath? Path { get; set; }
}
