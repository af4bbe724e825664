namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// A shape drawn in its border colour and fill colour alike.
/// </summary>
public interface IBorderWithAllColorsShapeConfiguration : IShapeConfigurationWithBorder, IShapeConfigurationWithFill
{
}
