namespace Pelberia.Editor.ViewModel.Interfaces;

/// <summary>
/// Lets an object hand out a separate object to act as its drop target.
/// </summary>
public interface IDragDropTargetProvider
{
    /// <summary>
    /// Expectation is that the target will also implement IDragDropTarget interface.
    /// </summary>
    object GetDragDropTarget();    
}
