namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// A shape that deactivation links can point at.
/// </summary>
public interface IDeactivationTargetableShape : ILinkableShape
{
}
