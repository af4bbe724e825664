/*
 * Declares the shared contracts for the media client: asset servers that report connection changes
 * through events and can be connected, checked or disconnected with a timeout; a chain of asset
 * descriptions from a bare ID lookup up to ranged items; a service that asks a remote store which
 * IDs it holds; and a locator that refreshes and returns per-asset maps, publishing each update
 * through an observable stream.
 */
using Pelberia.Client.Media.Primitives;

namespace Pelberia.Client.Media
{
  public enum HyperNodeConnectionStatus
  {
    Connecting,
    Connected,
    Disconnecting,
    Disconnected
  }

  public interface IConnectionNotifier
  {
    event Action<IConnectionNotifier, HyperStoreInfoArgs> OnConnected;
    event Action<IConnectionNotifier, HyperStoreInfoArgs> OnDisconnected;
  }

  public interface IAssetServer : IConnectionNotifier
  {
    string Name { get; }
    string StoreId { get; }
    bool SystemReserved { get; }
    HyperNodeConnectionStatus Status { get; }
    bool AllowMessaging { get; }
    List<string> AddressList { get; }

    Task<bool> EnsureConnectedAsync(int millisecondsTimeout, CancellationToken token = default);
    Task<bool> ConnectAsync(int millisecondsTimeout, CancellationToken token = default);

    void Disconnect();


    AssetServerSettings GetSettings();
  }

  /// <summary>
  /// Equality over lookups is part of the contract, so each implementer decides when two lookups
  /// name the same asset.
  /// </summary>
  public interface IAssetLookup : IEquatable<IAssetLookup>
  {
    string AssetID { get; }
  }

  public interface IAssetInfo : IAssetLookup
  {
    string Name { get; }
    DateTime LastModifiedDate { get; }
    bool IsLive { get; }
    double Duration { get; }
    bool Unresolved { get; set; }
    long SizeOnDisk { get; }
  }

  public interface IRangedAssetInfo : IAssetInfo
  {
    ulong Start { get; }
    ulong? End { get; }
  }

  public interface IRemoteAssetsService
  {
    Task<IEnumerable<Core.Lookup.HyperAssetMapItem>> GetAvailableAssets(IEnumerable<string> assetIds,
      CancellationToken token = default);
  }

  public interface IHyperAssetLocator
  {
    Task ProcessAsync(IEnumerable<IAssetLookup> assetsInfo, CancellationToken cancellationToken = default);
    Task<IReadOnlyList<HyperAssetMap>> ResolveAsync(IEnumerable<IAssetLookup>? assetLocs,
      bool invalidate = false, CancellationToken token = default);
    IObservable<HyperAssetMap> AssetProcessed { get; }
  }
}
