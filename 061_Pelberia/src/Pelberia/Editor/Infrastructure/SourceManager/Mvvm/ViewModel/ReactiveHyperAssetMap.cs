/*
 * Wraps a HyperAssetMap so its three observable copy slots, local cache, local permanent and
 * remote, become properties that raise change notifications. Each helper is seeded with the map's
 * current value, so the properties hold data before the observables emit. Disposing ends the three
 * subscriptions but leaves the wrapped map alive.
 */
using Pelberia.Client.Media.Primitives;
using ReactiveUI;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;

/// <summary>
/// An asset's map of local cache, local permanent and remote copies, as bindable properties that
/// follow the map's changes.
/// </summary>
public sealed class ReactiveHyperAssetMap : ReactiveObject, IDisposable
{
    private readonly ObservableAsPropertyHelper<IHyperAssetMapItem> _localCache;
    private readonly ObservableAsPropertyHelper<IHyperAssetMapItem> _localPermanent;
    private readonly ObservableAsPropertyHelper<IHyperAssetMapItem> _remote;

    public ReactiveHyperAssetMap(HyperAssetMap map)
    {
        Map = map ?? throw new ArgumentNullException(nameof(map));
        // The third argument is the initial value, so LocalCache returns the map's current item
        // rather than null until the observable first emits.
        _localCache = map.LocalCache.ToProperty(this, x => x.LocalCache, map.LocalCacheValue);
        _localPermanent = map.LocalPermanent.ToProperty(this, x => x.LocalPermanent, map.LocalPermanentValue);
        _remote = map.Remote.ToProperty(this, x => x.Remote, map.RemoteValue);
    }

    public HyperAssetMap Map { get; }

    public IHyperAssetMapItem LocalCache => _localCache.Value;

    public IHyperAssetMapItem LocalPermanent => _localPermanent.Value;

    public IHyperAssetMapItem Remote => _remote.Value;

    public void Dispose()
    {
        _localCache.Dispose();
        _localPermanent.Dispose();
        _remote.Dispose();
    }
}
