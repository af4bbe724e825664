/*
 * Provides text overlays and image overlay bytes for offline use from two local permanent stores.
 */
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Queries;

public class LocalTextOverlayProvider : IDataTextOverlaysProvider
{
    private readonly IPermanentStore<TextOverlay> _textOverlays;
    private readonly IPermanentStore<Entities.ImageOverlayEntity> _imageOverlays;

    public LocalTextOverlayProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        _textOverlays = permanentStoreFactory.CreateTextOverlayStore();
        _imageOverlays = permanentStoreFactory.CreateImageOverlayStore();
    }

    public async Task<TextOverlay> Get(string textOverlayId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        
        // Text overlays are found by a query on Id rather than a key lookup. If several share the
        // id, the last one the query returns is used, and no match gives null.
        var queryBuilder = new ExpressionBuilder<TextOverlay>()
            .When(textOverlayId, to => to.Id == textOverlayId);
        
        var textOverlays = await _textOverlays.QueryAsync(queryBuilder.Build(), cancellation);
        
        return textOverlays.LastOrDefault();
    }

    public async Task<byte[]> GetImage(string imageId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();

        var overlay = await _imageOverlays.GetAsync<string>(imageId, cancellation).ConfigureAwait(false);
        
        // A missing image and one with null Data both come back as an empty array, never null.
        return overlay?.Data ?? [];
    }
}
