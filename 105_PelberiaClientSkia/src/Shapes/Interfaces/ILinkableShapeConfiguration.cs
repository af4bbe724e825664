namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// The settings of a shape that links can join: the ids of the links of each kind that touch it.
/// </summary>
public interface ILinkableShapeConfiguration : IShapeConfiguration
{
    string[] ActivationLinkIds { get; set; }
    string[] DeactivationLinkIds { get; set; }
}
