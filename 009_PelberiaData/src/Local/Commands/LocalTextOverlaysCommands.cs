/*
 * Writes text overlays and image overlays to two local permanent stores. Text overlay states are
 * stored by their Data, and batches are projected to an array and written in one Refresh call.
 * Image overlays arrive as entities and are written as given.
 */
using Pelberia.Api.Commands;
using Pelberia.Asset.ExternalAssetService.Client;
using Pelberia.Client.Web;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pelberia.Data.Local.Commands;

public class LocalTextOverlaysCommands : ITextOverlaysCommands
{
    private readonly IPermanentStore<TextOverlay> _textOverlayStore;
    private readonly IPermanentStore<ImageOverlayEntity> _imageOverlayStore;

    public LocalTextOverlaysCommands(IPermanentStoreFactory permanentStoreFactory)
    {
        _textOverlayStore = permanentStoreFactory.CreateTextOverlayStore();
        _imageOverlayStore = permanentStoreFactory.CreateImageOverlayStore();
    }

    public Task Create(TextOverlayState textOverlay)
    {
        return _textOverlayStore.Refresh(textOverlay.Data);
    }

    public Task Create(IEnumerable<TextOverlayState> textOverlays)
    {
        return _textOverlayStore.Refresh(textOverlays.Select(t => t.Data).ToArray());
    }

    public Task Update(TextOverlayState textOverlay)
    {
        return _textOverlayStore.Refresh(textOverlay.Data);
    }

    /// <summary>
    /// Only text overlays are deleted here, by removing a single id from the text overlay store;
    /// this class has no delete path for image overlays.
    /// </summary>
    public Task Delete(string id)
    {
        return _textOverlayStore.Remove([id]);
    }

    public Task AddImage(ImageOverlayEntity imageOverlay)
    {
        return _imageOverlayStore.Refresh(imageOverlay);
    }
}
