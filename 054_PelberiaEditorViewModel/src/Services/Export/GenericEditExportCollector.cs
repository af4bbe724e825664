using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Services.Export;

/// <summary>
/// Generic edit implementation of IExportCollector
/// </summary>
/// <seealso cref="IExportCollector" />
internal class GenericEditExportCollector : IExportCollector
{
    private ContentPanelBaseViewModel _content;
    
    public GenericEditExportCollector(ContentPanelBaseViewModel panelViewModel)
    {
        _content = panelViewModel;
    }

    /// <summary>
    /// Get Export items from original source
    /// </summary>
    /// <param name="selectedOnly">set to true if only the selected items should be returned</param>
    /// <param name="fullMedia">bool to set if items are full media rather than duration - cannot be used with selectedOnly</param>
    /// <returns></returns>
    public Task<IExportContent[]> GetItems(bool selectedOnly = false, bool fullMedia = false)
    {
        // Selected items follow their display order in ItemsProxy. Full export sorts all original
        // items with ItemsProxy as the comparer. Non-IExportContent items are removed after
        // sorting, and fullMedia is not consulted.
        return Task.FromResult(
            selectedOnly
                ? _content.SelectedItems.OrderBy(x => _content.ItemsProxy.IndexOf(x)).OfType<IExportContent>().ToArray()
                : _content.ItemsProxy.OriginalItems.OrderBy(x => x, _content.ItemsProxy)
                    .OfType<IExportContent>()
                    .ToArray());
    }

    /// <summary>
    /// Determines if any clip item is selected
    /// </summary>
    public bool IsAnyClipSelected()
    {
        return _content.SelectedItems.Any();
    }

    /// <summary>
    /// Gets a value indicating whether segments can be exported by the cloud for this edit
    /// </summary>
    public bool CanExportVideoSegments => _content.Edit.CanExportVideoSegments(true);
}
