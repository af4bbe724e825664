namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// Used for Shape , with properties exposed...
/// </summary>
public interface IWithShapeConfiguration
{
    /// <summary>
    /// This is the shape's settings object.
    /// </summary>
    IShapeConfiguration Configuration { get; }
}
