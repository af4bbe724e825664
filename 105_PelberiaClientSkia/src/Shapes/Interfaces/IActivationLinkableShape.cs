namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// A shape that activation links can join: it activates others through its activation link ids.
/// </summary>
public interface IActivationLinkableShape : ILinkableShape
{
}
