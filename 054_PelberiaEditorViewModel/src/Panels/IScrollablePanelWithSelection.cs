namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// A pane with selection that can scroll its selected item into view.
/// </summary>
public interface IScrollablePanelWithSelection : IPanelWithSelection
{
    /// <summary>
    /// Scrolls the current selection into view, if there is one.
    /// </summary>
    void ScrollSelectedItemIntoView();
}

/// <summary>
/// A pane with a typed selected item that can be scrolled into view.
/// </summary>
public interface IScrollablePanelWithSelection<out T> : IScrollablePanelWithSelection where T : class
{
    /// <summary>
    /// Currently selected item; T is covariant, so it can be read through a base type.
    /// </summary>
    T SelectedItem { get; }

    /// <summary>
    /// Raised with the item the view should scroll to.
    /// </summary>
    event Action<T> ScrollIntoView;
}
