/*
 * Chooses which context menu view model to build for a set of clip rows. If every row is
 * ITaggableContent, it builds the hierarchy menu and passes on includeUserTagsInTitle; otherwise
 * it builds the no-tags menu. Either way the instance is created through the DI container with the
 * extra constructor arguments. Its InitializationTask is awaited before the menu is returned.
 */
using Pelberia.Editor.Model.Content.Interfaces;

using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Editor.Infrastructure.Composition;

namespace Pelberia.Editor.ViewModel.Panels;

public class ClipRowTagsContextMenuViewModelProvider(
ITagHierarchyRepository tagHierarchyRepository,
IDependencyInjectionContainer diContainer) : IClipRowTagsContextMenuViewModelProvider
{
    private readonly ITagHierarchyRepository _tagHierarchyRepository = tagHierarchyRepository;
    private readonly IDependencyInjectionContainer _diContainer = diContainer;

    public async Task<ClipBaseContextMenuViewModel> GetContextMenu(
        ContentPanelBaseViewModel panelContent,
        CustomerClipRowBaseViewModel[] parentClips,
        bool includeUserTagsInTitle)
    {
        // All returns true for an empty array, so no rows leads to the hierarchy menu. A single
        // non-taggable row among taggable ones is enough to choose the no-tags menu.
        if (parentClips.All(c => c is ITaggableContent) == false)
        {
            var contextMenuVM = _diContainer.CreateInstance<ClipNoTagsContextMenuViewModel>(panelContent, parentClips);
            // Awaiting here hands the caller a menu that has finished initializing, not one still
            // loading.
            await contextMenuVM.InitializationTask;
            return contextMenuVM;
        }
        else
        {
            var contextMenuVM = _diContainer.CreateInstance<ClipHierarchyContextMenuViewModel>(panelContent, parentClips, includeUserTagsInTitle);
            await contextMenuVM.InitializationTask;
            return contextMenuVM;
        }
    }
}
