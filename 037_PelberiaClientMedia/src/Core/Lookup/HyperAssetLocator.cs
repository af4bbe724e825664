/*
 * Keeps per-asset lookup state in a concurrent map from asset id to entry and broadcasts updated
 * entries to subscribers. Each entry has separate busy locks for remote, permanent-local and
 * cached-local refreshes, and its snapshot items use an equality that tolerates small Presence
 * changes. Locators create entries through HyperAssetMapEx.CreateInstance, take the matching lock
 * before probing, store the result and then notify AssetProcessed.
 */
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Primitives;
using System.Threading;

namespace Pelberia.Client.Media.Core.Lookup;

public abstract class HyperAssetLocatorBase<T> : IHyperAssetLocator where T : HyperAssetMap
{
    /// <summary>
    /// Subclasses push updated entries here; callers only see it through AssetProcessed, so they
    /// cannot emit on it themselves.
    /// </summary>
    protected readonly Subject<HyperAssetMap> AssetProcessedSubject = new();

    public HyperAssetLocatorBase(ConcurrentDictionary<string, T> hyperAssetsMap)
    {
        // A null argument gets a fresh empty map; otherwise the given dictionary is used as is, so
        // locators built on the same instance share entries and their locks.
        HyperAssetsMap = hyperAssetsMap ?? new ConcurrentDictionary<string, T>();
    }

    protected ConcurrentDictionary<string, T> HyperAssetsMap { get; }

    public IObservable<HyperAssetMap> AssetProcessed => AssetProcessedSubject.AsObservable();

    public abstract Task ProcessAsync(IEnumerable<IAssetLookup> assetsInfo, CancellationToken cancellationToken = default);

    public abstract Task<IReadOnlyList<HyperAssetMap>> ResolveAsync(IEnumerable<IAssetLookup> assetLocs, bool invalidate = false, CancellationToken token = default);
}

public class HyperAssetMapEx : HyperAssetMap
{
    /// <summary>
    /// Each new entry gets three distinct items: a non-permanent local cache item, a local item
    /// marked Permanent, and a remote item left with default values.
    /// </summary>
    public static HyperAssetMapEx CreateInstance(string assetId) => new(
        assetId,
        CreateDefaultLocalCacheItem(assetId),
        new HyperAssetMapItem(assetId)
        {
            Permanent = true
        },
        new HyperAssetMapItem(assetId));

    private static HyperAssetMapItem CreateDefaultLocalCacheItem(string assetId) => new(assetId)
    {
        Permanent = false
    };

    /// <summary>
    /// Remote, permanent and cache refreshes each take their own lock object, so holding one does
    /// not block the other two.
    /// </summary>
    private readonly BusyLock _remoteBusyLock = new(TimeSpan.FromSeconds(15));

    // As the local property is always refreshed in the same way we can sync it using locks
    private readonly BusyLock _localCacheBusyLock = new(TimeSpan.FromSeconds(1));
    private readonly BusyLock _localPermanentBusyLock = new(TimeSpan.FromSeconds(1));

    public HyperAssetMapEx(string assetId, IHyperAssetMapItem localCache, IHyperAssetMapItem localPermanent, IHyperAssetMapItem remote) :
        base(assetId, localCache, localPermanent, remote)
    {
    }

    public Task<bool> RemoteTryLock() => _remoteBusyLock.TryLock();

    public void RemoteUnlock() => _remoteBusyLock.Unlock();

    /// <summary>
    /// The permanent flag picks which local lock is tried; callers must pass the same flag to
    /// LocalUnlockAsync to release the lock they took.
    /// </summary>
    public Task<bool> LocalTryLockAsync(bool permanent)
    {
        return permanent ? _localPermanentBusyLock.TryLock() : _localCacheBusyLock.TryLock();
    }

    public void LocalUnlockAsync(bool permanent)
    {
        if (permanent)
        {
            _localPermanentBusyLock.Unlock();
        }
        else
        {
            _localCacheBusyLock.Unlock();
        }
    }

    /// <summary>
    /// The replacement item has no LastUpdated, which HyperAssetLocatorRefreshPolicy treats as due
    /// for refresh on the next check.
    /// </summary>
    public void InvalidateLocalCacheProbe() => SetLocal(CreateDefaultLocalCacheItem(AssetId));
}

public class HyperAssetMapItem(string assetId) : IHyperAssetMapItem
{
    public float Presence { get; set; }

    public bool IsComplete { get; set; }

    public bool HasInstance { get; set; }

    public bool IsFullInstance { get; set; }

    public bool IsOriginalVideoPresent => !string.IsNullOrEmpty(OriginalVideoPath);

    public string? OriginalVideoPath { get; set; }

    public string AssetId { get; } = assetId;

    public DateTime? LastUpdated { get; set; }

    public long SizeOnDisk { get; set; }

    public TimeSpan Length { get; set; }

    public bool Permanent { get; set; }

    /// <summary>
    /// LastUpdated, SizeOnDisk and Permanent are ignored, and Presence matches within 0.1, so 50.0
    /// and 50.05 compare equal while 50.0 and 50.2 do not.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        if (obj is not HyperAssetMapItem other) return false;

        return AssetId == other.AssetId
            && IsComplete == other.IsComplete
            && HasInstance == other.HasInstance
            && IsFullInstance == other.IsFullInstance
            && Length == other.Length
            && Math.Abs(Presence - other.Presence) < 0.1
            && OriginalVideoPath == other.OriginalVideoPath;
    }

    public override int GetHashCode()
    {
        // Only fields compared exactly by Equals take part in the hash.
        return HashCodeGenerator.CombineMany(
            IsComplete,
            HasInstance,
            IsFullInstance,
            AssetId,
            Length,
            OriginalVideoPath);
    }
}
