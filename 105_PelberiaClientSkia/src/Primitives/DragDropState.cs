/*
 * States a shape passes through during drag and drop, including being hovered as an operation
 * target.
 */
namespace Pelberia.Client.Skia.Primitives;

public enum DragDropState
{
    None,
    Hovered,
    Initiated,
    Moving,
    HoveredAsOperationTarget
}
