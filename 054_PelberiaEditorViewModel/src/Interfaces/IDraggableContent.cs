namespace Pelberia.Editor.ViewModel.Interfaces;

public interface IDraggableContent
{
    /// <summary>
    /// Normal Title property is equal to DragTitle by default
    /// but can be overloaded to specific values when needed.
    /// </summary>
    string DragTitle { get; }

    string DragDescriptor { get; }

    /// <summary>
    /// May be null, so consumers must handle a drag without content.
    /// </summary>
    object? Content { get; }
}
