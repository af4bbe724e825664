using Pelberia.Data.OfflineSupport;
using LanvaLix.Assets;
using LanvaLix.Config;

namespace Pelberia.Baseball.Data.Provider;

/// <summary>
/// IMetadataDataProvider implementation supporting offline.
/// </summary>
/// <remarks>
/// Internal class controlled by the offline module.
/// It serves as the offline mode's IMetadataDataProvider and
/// uses the web provider and local provider interfaces for backing logic.
/// </remarks>
internal sealed class MetadataDataProvider
  (IOfflineSupportDataProviderContext context, IMetadataDataProvider web, IMetadataDataProvider local, IPermanentStoreFactory permanentStoreFactory)
  : OfflineSupportDataProviderBase<IMetadataDataProvider>(context, web, local), IMetadataDataProvider
{
  /// <summary>
  /// Both stores are created once per provider instance and reused by every call.
  /// </summary>
  private readonly IPermanentStore<Country> _countriesStore = permanentStoreFactory.Create<Country>();
  private readonly IPermanentStore<Angle> _anglesStore = permanentStoreFactory.Create<Angle>();

  public Task<IEnumerable<Country>> GetCountries(CancellationToken cancellation = default)
  {
    // Countries from the web always replace the local copy, whatever the caller asks.
    return Query(p => p.GetCountries(cancellation), () => true, webCountries => _countriesStore.RefreshAsync(webCountries), cancellation);
  }

  /// <summary>
  /// Angles are stored locally only when syncToOffline is true, unlike countries, which are always
  /// refreshed.
  /// </summary>
  public Task<IEnumerable<Angle>> GetAngles(string sportId, bool syncToOffline, CancellationToken cancellation = default) => 
    Query(p => p.GetAngles(sportId, syncToOffline, cancellation), () => true, webAngles => _anglesStore.RefreshAsyncIf(syncToOffline, webAngles) , cancellation);
}
