using System.Collections.Concurrent;
using System.Threading.Channels;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using LanvaLix.Assets;

namespace Pelberia.SourceManager.VMS.Services;

using Asset = LanvaLix.Assets.Asset;

public sealed class AssetUpdaterService : IAssetUpdaterService, IDisposable
{
    /// <summary>
    /// Gets a value indicating whether this instance has work to process.
    /// </summary>
    /// <value><c>true</c> if this instance has work to process; otherwise, <c>false</c>.</value>
    public bool HasWorkToProcess => _assetsToUpdate.Reader.TryPeek(out _);

    /// <summary>
    /// Gets the data.
    /// </summary>
    /// <value>The data.</value>
    internal IEnumerable<AssetState> Data => _data.Values;

    public event Action<string, Action<Asset>>? OnAssetUpdate;

    private readonly IDataAssetsProvider _dataAssetsProvider;
    private readonly IDataAssetsCommands _dataAssetsCommands;
    private readonly ConcurrentDictionary<string, AssetState> _data = new();
    private readonly CancellationTokenSource _cts = new();

    /// <summary>
    /// Represents a channel of asset states that need to be updated. The channel is used to decouple the event-driven updates of assets from the asynchronous database updates, ensuring that updates are processed in a timely manner without blocking the main application flow. The channel is unbounded to accommodate bursts of updates, and it is configured with single reader and multiple writer settings to optimize performance for the update processing task.
    /// </summary>
    private readonly Channel<AssetState> _assetsToUpdate = Channel.CreateUnbounded<AssetState>(new UnboundedChannelOptions { SingleReader = true, SingleWriter = false });

    public AssetUpdaterService(IDataAssetsProvider dataAssetsProvider, IDataAssetsCommands dataAssetsCommands)
    {
        _dataAssetsProvider = dataAssetsProvider;
        _dataAssetsCommands = dataAssetsCommands;
    }

    #region Asset Tracker
    
    
    public async Task RegisterAsset(string assetId)
    {
        var assets = await _dataAssetsProvider.GetAll([assetId]).ToList();
        // An unknown id is ignored silently, and later UpdateAsset calls for it will only log a
        // warning.
        if (!assets.Any()) return;
        RegisterAsset(assets.FirstOrDefault()!);
    }
    
    /// <summary>
    /// Registers the asset.
    /// </summary>
    /// <param name="asset">The asset.</param>
    public void RegisterAsset(Asset asset)
    {
        // A registered asset is never replaced, so re-registering keeps the first instance and its
        // pending updates.
        if (asset == null || _data.ContainsKey(asset.AssetId))
            return;

        _data.TryAdd(asset.AssetId, new AssetState(asset));
    }

    public void Start()
    {
        //we will leave this running in the background until the service is disposed
        Task.Run(Processor, _cts.Token);
    }

    /// <summary>
    /// Processes the asset updates in the channel by applying the updates and writing the updated assets to the database. This method runs in a loop until the cancellation token is signaled, allowing for continuous processing of asset updates while the application is running.
    /// </summary>
    private async Task Processor()
    {
        // Each iteration handles one channel item; exceptions are swallowed inside ProcessorLoop
        // so the loop keeps running.
        var token = _cts.Token;
        while (!token.IsCancellationRequested)
        {
            await ProcessorLoop();
        }
    }

    /// <summary>
    /// Processes the asset updates in the loop.
    /// </summary>
    internal async Task ProcessorLoop()
    {
        try
        {
            // Throws OperationCanceledException once disposed, which ends the loop quietly.
            var asset = await _assetsToUpdate.Reader.ReadAsync(_cts.Token);
            var (assetToSave, hasUpdates) = asset.ApplyUpdates();
            // False also covers a deleted asset or a drain already in progress on another thread,
            // so nothing is written for it.
            if (!hasUpdates)
            {
                return;
            }
            // Saves the shared Asset instance, which later queued updates keep mutating.
            await _dataAssetsCommands.Update(assetToSave);
        }
        catch (OperationCanceledException) { }
        catch (Exception e)
        {
            Serilog.Log.Warning(e, "Error occurred while updating assets");
        }
    }

    /// <summary>
    /// Sends the asset progress.
    /// </summary>
    /// <param name="assetId">The asset identifier.</param>
    /// <param name="update"></param>
    /// <exception cref="ArgumentNullException"><paramref name="assetId" /> is <c>null</c>.</exception>
    public void UpdateAsset(string assetId, Action<Asset> update)
    {
        if (_data.TryGetValue(assetId, out var state))
        {
            if (state.IsDeleted)
            {
                return;
            }

            // Listeners are notified before the update is queued and saved, so they see the change
            // first.
            OnAssetUpdate?.Invoke(assetId, update);
            state.AddUpdate(update);
            // The same state may be queued many times; later reads find the queue already drained
            // and skip saving.
            _assetsToUpdate.Writer.TryWrite(state);
            return;
        }
        
        Serilog.Log.Warning("Something is wrong {Asset} is missing", assetId);
    }

    /// <summary>
    /// Marks the asset as deleted.
    /// </summary>
    /// <param name="assetId">The asset identifier.</param>
    public void DeleteAsset(string assetId)
    {
        if (_data.TryGetValue(assetId, out var state))
        {
            // Pending updates are dropped from then on, because ApplyUpdates checks this flag
            // first.
            state.IsDeleted = true;
        }
    }

    #endregion

    #region Lifecycle

    /// <summary>
    /// Closes this instance.
    /// </summary>
    public void Dispose()
    {
        // The writer is completed before cancelling so that no new writes are accepted once
        // processing stops.
        _assetsToUpdate.Writer.TryComplete();
        _cts.Cancel();
        _cts.Dispose();
    }

    #endregion

    /// <summary>
    /// Tracks per-asset state and applies batched metadata changes.
    /// This type is thread-safe: multiple threads may enqueue updates, while only one
    /// thread at a time consumes the queue to apply them.
    /// </summary>
    internal sealed class AssetState(Asset asset)
    {
        internal Asset Asset { get; } = asset;

        public bool IsDeleted { get; set; }

        private readonly object _locker = new();
        /// <summary>
        /// Guarded by _locker, so only one thread drains _updates at a time.
        /// </summary>
        private bool _inProgress;

        // Queue of pending mutations to the asset (e.g. state change, progress update, etc.)
        private readonly ConcurrentQueue<Action<Asset>> _updates = new();

        /// <summary>
        /// Enqueues an update to be applied later to the asset.
        /// </summary>
        public void AddUpdate(Action<Asset> update)
            => _updates.Enqueue(update);

        /// <summary>
        /// Applies all pending updates to this asset state, ensuring no concurrent
        /// consumption of the queue. Returns true if any updates were applied.
        /// </summary>
        public Tuple<Asset,bool> ApplyUpdates()
        {
            // Try to acquire exclusive access to the queue consumption.
            // If another thread is already consuming the updates, we exit early.
            lock (_locker)
            {
                if(IsDeleted) return new Tuple<Asset, bool>(Asset, false);
                
                if (_inProgress)
                    return new Tuple<Asset, bool>(Asset, false);

                // The flag is set under the lock, but the updates run outside it, so AddUpdate is
                // never blocked by a running update.
                _inProgress = true;
            }

            try
            {
                var wasUpdated = false;
                // Drain all queued updates in FIFO order.
                while (_updates.TryDequeue(out var update))
                {
                    wasUpdated = true;
                    // A throwing update ends the drain; the updates after it stay queued until the
                    // next ApplyUpdates.
                    update(Asset);
                }
                return new Tuple<Asset, bool>(Asset, wasUpdated);
            }
            finally
            {
                // Allow future consumption of updates.
                lock (_locker) _inProgress = false;
            }
        }
    }
}
