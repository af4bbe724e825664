/*
 * Manages asset lookup for the signed-in user. It builds a shared asset-storage dictionary, one
 * remote locator and a combined local locator that wraps two local locators (proxy storage and
 * originals storage), and all of them write into that dictionary. User change and load events mark
 * the service dirty and rebuild it. Process and Resolve also rebuild first if the dirty flag is
 * still set, then run the locators at the same time and read the maps back from storage.
 * Rebuilding runs under a semaphore, disposes the old event subscriptions and subscribes new ones
 * that raise the repository's duration and size figures. When no user is authenticated, the
 * locators and storage stay null and the public calls return nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Primitives;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Services.Sports;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Media;

namespace Pelberia.Editor.Infrastructure.Services.Media.Lookup;

public class HyperManagerService : IHyperManagerService, IHyperAssetLocator, IDisposable
{
    private readonly IUserContext _userCtx;
    private readonly ILocalStoragePathBuilderFactory _localStoragePathBuilderFactory;
    private readonly IRemoteStoragePathBuilderFactory _remoteStoragePathBuilderFactory;
    private readonly IRemoteAssetsService _remoteAssetsService;
    private readonly IOriginalVideoLinkProvider _originalVideoLinkProvider;
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly TimeProvider _timeProvider;
    /// <summary>
    /// A value of 1 means the locators and storage must be rebuilt before use. It is a long so that
    /// Interlocked.Read can read it atomically.
    /// </summary>
    private long _dirty;
    /// <summary>
    /// Lets only one Initialize run at a time, so concurrent callers cannot build two sets of
    /// locators.
    /// </summary>
    private readonly SemaphoreSlim _lock = new(1, 1);
    /// <summary>
    /// Shared by all three locators as the place where results land. It is null while no user is
    /// authenticated.
    /// </summary>
    private ConcurrentDictionary<string, HyperAssetMapEx> _assetStorage;
    /// <summary>
    /// Holds the AssetProcessed subscriptions of the current locators and is replaced on each
    /// rebuild.
    /// </summary>
    private CompositeDisposable _disposables;

    public IHyperAssetLocator RemoteLocator { get; private set; }
    public IHyperAssetLocator LocalLocator { get; private set; }


    public IHyperManagerLocatorRepository Repository { get; }

    public HyperManagerService(IUserContext userCtx,
        ILocalStoragePathBuilderFactory localStoragePathBuilderFactory,
        IRemoteStoragePathBuilderFactory remoteStoragePathBuilderFactory,
        IRemoteAssetsService remoteAssetsService,
        IHyperManagerLocatorRepository hyperManagerLocatorRepository,
        IOriginalVideoLinkProvider originalVideoLinkProvider,
        IUserConfigurationService userConfigurationService,
        TimeProvider timeProvider)
    {
        _userCtx = userCtx;
        _localStoragePathBuilderFactory = localStoragePathBuilderFactory;
        _remoteStoragePathBuilderFactory = remoteStoragePathBuilderFactory;
        _remoteAssetsService = remoteAssetsService;
        _originalVideoLinkProvider = originalVideoLinkProvider;
        _userConfigurationService = userConfigurationService;
        _timeProvider = timeProvider;
        // Both events run the same rebuild, and the call below starts the first rebuild at once.
        // Because that handler is async void, the constructor returns before the rebuild finishes.
        _userCtx.Changed += OnUserChanged;
        _userCtx.Loaded += OnUserChanged;
        Repository = hyperManagerLocatorRepository;
        OnUserChanged();
    }

    public async Task ProcessAsync(IEnumerable<IAssetLookup> assetsInfo, CancellationToken cancellationToken = default)
    {
        if (IsDirty())
            await Initialize();

        // The properties are copied to locals so that a rebuild running at the same time, which
        // sets them to null, cannot change them partway through this call.
        var localLocator = LocalLocator;
        var remoteLocator = RemoteLocator;
        if (localLocator == null || remoteLocator == null)
            return;

        await Task.WhenAll(remoteLocator.ProcessAsync(assetsInfo, cancellationToken),
            localLocator.ProcessAsync(assetsInfo, cancellationToken));
    }

    public async Task<IReadOnlyList<HyperAssetMap>> ResolveAsync(
        IEnumerable<IAssetLookup> assetLocs,
        bool invalidate = false,
        CancellationToken token = default)
    {
        if (IsDirty())
            await Initialize();

        var localLocator = LocalLocator;
        var remoteLocator = RemoteLocator;
        if (localLocator == null || remoteLocator == null)
            return Array.Empty<HyperAssetMap>();

        var lookups = assetLocs?.Where(a => a != null).ToList() ?? new List<IAssetLookup>();
        if (lookups.Count == 0)
            return Array.Empty<HyperAssetMap>();

        // The locators' own results are ignored. They fill _assetStorage, which is read in the
        // next step.
        await Task.WhenAll(
            localLocator.ResolveAsync(lookups, invalidate, token),
            remoteLocator.ResolveAsync(lookups, invalidate, token)).ConfigureAwait(false);

        // IDs with no stored entry are skipped, so the result can be shorter than the input and
        // its positions may not match the input's.
        return lookups
            .Select(loc => TryBuildHyperAssetMap(loc.AssetID))
            .Where(m => m != null)
            .ToList();
    }

    /// <summary>
    /// Builds a new map from the stored local cache, local permanent and remote values. It returns
    /// null for an empty ID, for missing storage or for an unknown ID.
    /// </summary>
    public HyperAssetMap TryBuildHyperAssetMap(string assetId)
    {
        if (string.IsNullOrEmpty(assetId) || _assetStorage == null)
            return null;
        if (!_assetStorage.TryGetValue(assetId, out var hyperAssetMapEx))
            return null;
        return new HyperAssetMap(
            assetId,
            hyperAssetMapEx.LocalCacheValue,
            hyperAssetMapEx.LocalPermanentValue,
            hyperAssetMapEx.RemoteValue);
    }

    /// <summary>Returns the cached <see cref="HyperAssetMapEx"/> for diagnostics (local instance flags).</summary>
    public HyperAssetMapEx TryGetCachedHyperAssetMapEx(string assetId)
    {
        if (string.IsNullOrEmpty(assetId) || _assetStorage == null)
            return null;
        return _assetStorage.GetValueOrDefault(assetId);
    }

    /// <summary>
    /// Clears locator's cached local probe state so the next resolve reads the filesystem again.
    /// Use when the collection folder changed (options save, user switch) without full disk enumeration.
    /// </summary>
    public void InvalidateLocalCacheLocatorState()
    {
        // Does nothing when there is no storage, which is the case while no user is authenticated.
        if (_assetStorage == null)
            return;

        foreach (var hyperAssetMapEx in _assetStorage.Values)
            hyperAssetMapEx.InvalidateLocalCacheProbe();
    }

    /// <summary>
    /// The service raises no events itself; the inner locators' events are consumed in Initialize.
    /// </summary>
    public IObservable<HyperAssetMap> AssetProcessed => Observable.Empty<HyperAssetMap>();

    public async Task<IEnumerable<string>> RetrieveLocalAssetsAsync()
    {
        // Create(true) gives the same root that the originals locator is built on in Initialize.
        var localRootPath = _localStoragePathBuilderFactory.Create(true).GetRootPath();
        if (!Directory.Exists(localRootPath))
            return Array.Empty<string>();

        var localRootDic = new DirectoryInfo(localRootPath);
        var directories = localRootDic.GetDirectories().Select(dir => dir.Name.Trim());
        // Only subfolders whose trimmed name parses as a GUID count as asset IDs, so a folder
        // named "temp" is skipped.
        var directoriesGuids = directories.Where(dir => Guid.TryParse(dir, out _)).ToList();

        var lookups = directoriesGuids
            .Select(id => new HyperAssetLookup { AssetID = id })
            .ToList();

        // Probing goes through the combined locator, so both local stores update _assetStorage
        // before it is read below.
        await LocalLocator.ProcessAsync(lookups);

        // Keeps only assets whose permanent copy is a full instance or has the original video.
        // Assets that are only partly present are left out.
        return directoriesGuids
            .Select(TryBuildHyperAssetMap)
            .Where(m => m != null && (m.LocalPermanentValue.IsFullInstance || m.LocalPermanentValue.IsOriginalVideoPresent))
            .Select(m => m.AssetId)
            .ToList();

    }


    private async void OnUserChanged()
    {
        // The flag is set before waiting on the lock, so a rebuild already in progress is followed
        // by another one for the new user.
        Interlocked.Exchange(ref _dirty, 1);
        await Initialize();
    }

    private bool IsDirty()
    {
        return Interlocked.Read(ref _dirty) == 1;
    }

    private void ResetDirty()
    {
        Interlocked.Exchange(ref _dirty, 0);
    }


    private async Task Initialize()
    {
        await _lock.WaitAsync();
        try
        {
            // A caller that waited on the lock finds the flag cleared when an earlier holder has
            // already rebuilt.
            if (!IsDirty())
                return;  //already initialized, by another thread

            _disposables?.Dispose();
            _disposables = new CompositeDisposable();

            // These are cleared before the authentication check, so after a sign-out all three
            // stay null.
            RemoteLocator = null;
            LocalLocator = null;
            _assetStorage = null;

            // This return happens before ResetDirty, so the flag stays set and every later Process
            // or Resolve call tries Initialize again.
            if (!_userCtx.IsAuthenticated)
                return;

            _assetStorage = new ConcurrentDictionary<string, HyperAssetMapEx>();
            // The local function is passed as a delegate and reads the options each time it is
            // called, so a change in video quality takes effect without a rebuild.
            int GetDownloadQuality() => (int)_userConfigurationService.Options.Current.PlaybackOptions.VideoQuality.GetDownloadVideoQuality();
            // One refresh policy instance is shared by the remote locator and both local locators.
            var locatorRefreshPolicy = new HyperAssetLocatorRefreshPolicy(_timeProvider);

            RemoteLocator = new RemoteHyperAssetLocator(_assetStorage,
                _remoteAssetsService,
                locatorRefreshPolicy);

            LocalLocator = new CombinedHyperAssetLocalLocator(new List<IHyperAssetLocator>
            {
                //proxy files have no remote api 
                new LocalHyperAssetLocator(_assetStorage,
                    _localStoragePathBuilderFactory.Create(false),
                    null,
                    GetDownloadQuality,
                    false,
                    locatorRefreshPolicy),
                //originals storage, requires remote api to download 
                new LocalHyperAssetLocator(_assetStorage,
                    _localStoragePathBuilderFactory.Create(true),
                    _originalVideoLinkProvider,
                    GetDownloadQuality,
                    true,
                    locatorRefreshPolicy)

            });


            // The values only ever grow. For example, a stored Duration of 0 and a remote length
            // of 90 s become 90000 ms, and a smaller remote size leaves SizeOnDisk as it is.
            RemoteLocator.AssetProcessed.Subscribe(asset =>
            {
                if (Repository.Get(new HyperAssetLookup { AssetID = asset.AssetId }) is MediaAssetInfo info)
                {
                    if (info.Duration < asset.RemoteValue.Length.TotalMilliseconds)
                        info.Duration = asset.RemoteValue.Length.TotalMilliseconds;
                    if (info.SizeOnDisk < asset.RemoteValue.SizeOnDisk)
                        info.SizeOnDisk = asset.RemoteValue.SizeOnDisk;
                }

            }).DisposeWith(_disposables);
            // Duration takes the larger of the cache and permanent lengths. Size takes the larger
            // of the two disk sizes, so a cache of 500 and a permanent copy of 800 raise a smaller
            // SizeOnDisk to 800.
            LocalLocator.AssetProcessed.Subscribe(asset =>
            {
                if (Repository.Get(new HyperAssetLookup { AssetID = asset.AssetId }) is MediaAssetInfo info)
                {
                    if (info.Duration < asset.LocalCacheValue.Length.TotalMilliseconds)
                        info.Duration = asset.LocalCacheValue.Length.TotalMilliseconds;
                    if (info.Duration < asset.LocalPermanentValue.Length.TotalMilliseconds)
                        info.Duration = asset.LocalPermanentValue.Length.TotalMilliseconds;

                    var maxSize = Math.Max(asset.LocalPermanentValue.SizeOnDisk, asset.LocalCacheValue.SizeOnDisk);
                    if (info.SizeOnDisk < maxSize)
                        info.SizeOnDisk = maxSize;
                }

            }).DisposeWith(_disposables);
            // The flag is cleared only after everything above succeeds. If an exception is thrown,
            // it stays set, and the finally block still releases the lock.
            ResetDirty();
        }
        finally
        {
            _lock.Release();
        }
    }

    public void Dispose()
    {
        // Removing both handlers stops user events from starting new rebuilds after disposal.
        _userCtx.Changed -= OnUserChanged;
        _userCtx.Loaded -= OnUserChanged;
        _disposables?.Dispose();
        _disposables = null;
        
    }
}
