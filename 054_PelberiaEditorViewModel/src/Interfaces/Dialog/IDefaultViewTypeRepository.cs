using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Interfaces.Dialog;

/// <summary>
/// Repository caching the presentation view types for different panes.
/// </summary>
public interface IDefaultViewTypeRepository
{
    /// <summary>
    /// Returns the default view type for the passed tagging pane.
    /// </summary>
    PresentationViewType LoadDefaultViewType(DynamicPaneViewModel pane);

    /// <summary>
    /// Saves the default view type of the passed tagging pane.
    /// </summary>
    void SaveDefaultViewType(DynamicPaneViewModel pane);
}
