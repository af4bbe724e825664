using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Data;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.ViewModel.Playlist;
using ITagsInfoProvider = Pelberia.Editor.Model.Content.Interfaces.ITagsInfoProvider;

namespace Pelberia.Editor.ViewModel.Services;

/// <summary>
/// Shares one bulk text overlays provider per edit among the panels that show it; the provider is
/// dropped when the last one releases it.
/// </summary>
public class BulkTextOverlayService : IBulkTextOverlayService
{
    private readonly Dictionary<string, (EditBulkTextOverlaysProvider Provider, int Count)> _providers = new();
    private readonly IUserContext _userContext;
    private readonly IDataAggregator _dataAggregator;
    private readonly IBulkTextOverlayPersistence _persistence;
    private readonly ITextOverlayShapeFactory _shapeFactory;
    private readonly ITagsInfoProvider _tagsInfoProvider;

    public BulkTextOverlayService(IUserContext userContext, IDataAggregator dataAggregator,
        IBulkTextOverlayPersistence persistence, ITextOverlayShapeFactory shapeFactory, ITagsInfoProvider tagsInfoProvider)
    {
        _userContext = userContext;
        _dataAggregator = dataAggregator;
        _persistence = persistence;
        _shapeFactory = shapeFactory;
        _tagsInfoProvider = tagsInfoProvider;
    }

    /// <summary>
    /// Null when no panel has created the edit's provider.
    /// </summary>
    public EditBulkTextOverlaysProvider GetProviderAndIncrementCounter(string editId)
    {
        lock (_providers)
        {
            if (!_providers.TryGetValue(editId, out var entry))
            {
                return null!;
            }

            _providers[editId] = (entry.Provider, entry.Count + 1);
            return entry.Provider;
        }
    }

    public EditBulkTextOverlaysProvider GetOrCreateProviderAndIncrementCounter(CustomerEditState edit)
    {
        lock (_providers)
        {
            if (!_providers.TryGetValue(edit.Data.Id, out var entry))
            {
                entry = (new EditBulkTextOverlaysProvider(
                    edit,
                    PlaylistViewsProvider.GetColumns(_userContext, edit.Data.EditType),
                    _persistence,
                    _shapeFactory,
                    e => _dataAggregator.Edits.Update(new[] { e }),
                    category => new PlaylistUserTagCategoryViewColumn(category, _tagsInfoProvider)), 0);
            }

            _providers[edit.Data.Id] = (entry.Provider, entry.Count + 1);
            return entry.Provider;
        }
    }

    public void TryReleaseProvider(string editId)
    {
        lock (_providers)
        {
            if (!_providers.TryGetValue(editId, out var entry))
            {
                return;
            }

            if (entry.Count > 1)
            {
                _providers[editId] = (entry.Provider, entry.Count - 1);
                return;
            }

            _providers.Remove(editId);
            entry.Provider.Dispose();
        }
    }
}
