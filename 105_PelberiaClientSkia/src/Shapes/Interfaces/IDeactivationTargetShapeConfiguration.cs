namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// The settings of a shape that a deactivation link may end at.
/// </summary>
public interface IDeactivationTargetShapeConfiguration : ILinkableShapeConfiguration
{
}
