namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// A shape configuration that an activation link may point at.
/// </summary>
public interface IActivationTargetShapeConfiguration : ILinkableShapeConfiguration
{
}
