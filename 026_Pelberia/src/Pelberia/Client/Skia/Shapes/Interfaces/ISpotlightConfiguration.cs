using Pelberia.Client.Skia.Shapes.Abstraction;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// Defines the configuration interface for spotlight shapes.
/// Spotlights highlight a region by dimming everything outside the shape.
/// Supports FreeHand (path-based) and Rectangle variants.
/// </summary>
public interface ISpotlightConfiguration : ITextOverlayShapeConfiguration,
                                           IRotatableRectangleBaseConfiguration,
                                           IShapeConfigurationWithFill
{
    /// <summary>
    /// Gets or sets the spotlight type (FreeHand or Rectangle).
    /// </summary>
    SpotlightTypes SpotlightType { get; set; }
}
