using DynamicData;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Services.Export;

/// <summary>
/// Timeline implementation of IExportCollector
/// </summary>
/// <seealso cref="IExportCollector" />
internal class TimelineExportCollector<TTimelineItem> : IExportCollector
{
    private ITimelineContentBridge<TTimelineItem> _content;
    private bool _canExportSegments;
    
    public TimelineExportCollector(ITimelineContentBridge<TTimelineItem> timelineBridge, bool canExportSegments)
    {
        _content = timelineBridge;
        _canExportSegments = canExportSegments;
    }

    /// <summary>
    /// Get Export items from original source
    /// </summary>
    /// <param name="selectedOnly">set to true if only the selected items should be returned</param>
    /// <param name="fullMedia">bool to set if items are full media rather than duration - cannot be used with selectedOnly</param>
    /// <returns></returns>
    public Task<IExportContent[]> GetItems(bool selectedOnly = false, bool fullMedia = false)
    {
        // The Ids are taken once in chronological order and used as the sort key for the export
        // items.
        var clipIdsChronologically = _content
            .GetDataItems(SortMode.Chronologically)
            .Select(x => x.Data.CustomerClip.Id)
            .ToArray();

        // An item whose Id is not among the data items gets index -1, so it sorts before all the
        // others.
        return Task.FromResult(
            _content.GetExportContent(selectedOnly, fullMedia)
                .OrderBy(
                    x => clipIdsChronologically.IndexOf(x.Id))
                .ToArray());
    }

    /// <summary>
    /// Determines if any clip item is selected
    /// </summary>
    public bool IsAnyClipSelected()
    {
        return _content.GetSelectedItems().Any();
    }

    /// <summary>
    /// Gets a value indicating whether segments can be exported by the cloud for this edit
    /// </summary>
    public bool CanExportVideoSegments => _canExportSegments;
}
