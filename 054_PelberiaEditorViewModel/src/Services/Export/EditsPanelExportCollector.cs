using Pelberia.Client.Media;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Services.Export;

/// <summary>
/// Edits Panel implementation of IExportCollector
/// </summary>
/// <seealso cref="IExportCollector" />
internal class EditsPanelExportCollector : IExportCollector
{
    private CustomerEdit _edit;
    private IEnumerable<IExportContent> _rows;
    private readonly IHyperManagerService _assetLocator;
    
    public EditsPanelExportCollector(CustomerEdit edit, IEnumerable<IExportContent> rows, IHyperManagerService assetLocator)
    {
        _edit = edit;
        _rows = rows;
        _assetLocator = assetLocator;
    }

    /// <summary>
    /// Get Export items from original source
    /// </summary>
    /// <param name="selectedOnly">set to true if only the selected items should be returned</param>
    /// <param name="fullMedia">bool to set if items are full media rather than duration - cannot be used with selectedOnly</param>
    /// <returns></returns>
    public async Task<IExportContent[]> GetItems(bool selectedOnly = false, bool fullMedia = false)
    {
        // Full-media export is used only when the edit can export segments. Otherwise it falls
        // back to the rows, and selectedOnly is not consulted on either path.
        if (fullMedia && CanExportVideoSegments)
        {
            var assets = _edit.GetAssets().ToArray<IAssetLookup>();
            // Asset info must be resolved before CreatePlaybackSource reads it from the
            // repository.
            await _assetLocator.ProcessAsync(assets).ConfigureAwait(false);
            IExportContent[] source = assets.Select(CreatePlaybackSource).ToArray();
            return source;
        }

        // XML edits keep the row order as given. Other edits keep only clip rows and sort them by
        // their position on the timeline, so other row types are left out.
        return _edit.EditType == LanvaLix.Editor.EditType.Xml
            ? _rows.ToArray()
            : _rows.OfType<CustomerClipRowBaseViewModel>()
                .OrderByTimeline(_edit.MediaSources)
                .OfType<IExportContent>()
                .ToArray();
    }

    private IExportContent CreatePlaybackSource(IAssetLookup assetLookup)
    {
        var assetInfo = _assetLocator.Repository.Get(assetLookup);
        // The playback spans the whole asset duration, cast to uint.
        Mp4SegmentSettings playbackSettings = new Mp4SegmentSettings { Duration = (uint)assetInfo.Duration };
        return new SegmentStreamMediaPlaybackSource(assetInfo, playbackSettings);
    }

    /// <summary>
    /// Determines if any clip item is selected
    /// </summary>
    public bool IsAnyClipSelected()
    {
        // The result counts every row, not only selected ones.
        return _rows.Any();
    }

    /// <summary>
    /// Gets a value indicating whether segments can be exported by the cloud for this edit
    /// </summary>
    public bool CanExportVideoSegments => _edit.CanExportVideoSegments(false);
}
