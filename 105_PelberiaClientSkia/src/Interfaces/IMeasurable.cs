using SkiaSharp;

namespace Pelberia.Client.Skia.Interfaces;

/// <summary>
/// Represents UI elements that can report their desired size based on available space.
/// </summary>
public interface IMeasurable
{
    /// <summary>
    /// Gets the preferred size of the element based on its content and constraints.
    /// </summary>
    SKSize DesiredSize { get; }
}
