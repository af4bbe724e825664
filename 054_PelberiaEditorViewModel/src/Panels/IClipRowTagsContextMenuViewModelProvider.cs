namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Provides <see cref="ClipRowBaseViewModel"/> tags context menu for a given panel context.
/// </summary>
public interface IClipRowTagsContextMenuViewModelProvider
{
    /// <summary>
    /// Builds a tag context menu for the given clips; includeUserTagsInTitle adds user tags to the
    /// menu title.
    /// </summary>
    Task<ClipBaseContextMenuViewModel> GetContextMenu(ContentPanelBaseViewModel panelContent, CustomerClipRowBaseViewModel[] parentClips, bool includeUserTagsInTitle);
}
