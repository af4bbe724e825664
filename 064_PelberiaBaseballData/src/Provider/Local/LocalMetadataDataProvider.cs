/*
 * Serves countries and camera angles from two local permanent stores, each created once from the
 * injected factory.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Assets;
using LanvaLix.Config;
using System.Linq.Expressions;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalMetadataDataProvider : ILocalDataProvider, IMetadataDataProvider
{
    private readonly IPermanentStore<Country> _countryStore;
    private readonly IPermanentStore<Angle> _anglesStore;

    /// <summary>
    /// Both stores are created here, so every later query reuses the same two store instances.
    /// </summary>
    internal LocalMetadataDataProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        _countryStore = permanentStoreFactory.Create<Country>();
        _anglesStore = permanentStoreFactory.Create<Angle>();
    }

    public Task<IEnumerable<Country>> GetCountries(CancellationToken cancellation = default)
    {
        return _countryStore.QueryAsync(null, cancellation);
    }

    /// <summary>
    /// Only angles whose Sport id matches the given sportId are returned.
    /// </summary>
    public Task<IEnumerable<Angle>> GetAngles(string sportId, bool syncToOffline, CancellationToken cancellation = default) =>
        _anglesStore.QueryAsync(a => a.Sport.Id == sportId, cancellation);
}
