/*
 * Standalone contract, not derived from IShape, that holds a settable editing flag.
 */
namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IEditingStateAwareShape
{
    bool IsEditing { get; set; }
}
