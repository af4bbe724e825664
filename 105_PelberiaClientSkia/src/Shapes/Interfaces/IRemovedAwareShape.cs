/*
 * Standalone contract with a parameterless OnShapeRemoved hook.
 */
namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IRemovedAwareShape
{
    void OnShapeRemoved();
}
