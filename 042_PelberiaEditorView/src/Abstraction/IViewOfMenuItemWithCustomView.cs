namespace Pelberia.Editor.ViewModel.Interfaces;

/// <summary>
/// A view shown as a context menu item's custom popup content, resolved from the container under
/// the item's CustomPopupContentContract; the menu keeps its submenu open while the pointer is over it.
/// </summary>
public interface IViewOfMenuItemWithCustomView
{
}
