namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// The configuration of an image shape: a bordered rectangle showing an image, fitted inside the
/// border and aligned as set.
/// </summary>
public interface IImageShapeConfiguration : IRotatableRectangleBaseConfiguration, IShapeImageBackgroundConfiguration,
    IShapeConfigurationWithBorderThickness
{
}
