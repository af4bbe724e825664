/*
 * Competition reads go to the web provider when online and to the local provider otherwise. If an
 * online call fails after the context has switched to offline, the read falls back to the local
 * provider. Only league queries can copy web results into the permanent store, and inserts touch
 * only the local provider.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider;

internal sealed class CompetitionsDataProvider : OfflineSupportDataProviderBase<ICompetitionDataProvider>, ICompetitionDataProvider
{
    private readonly IPermanentStore<Competition> _store;

    internal CompetitionsDataProvider(
        IOfflineSupportDataProviderContext context,
        ICompetitionDataProvider web,
        ICompetitionDataProvider local,
        IPermanentStore<Competition> store
    ) : base(context, web, local)
    {
        _store = store;
    }

    public Task<Competition> GetById(
        string competitionId,
        CancellationToken cancellation = default)
        => Query(
            p => p.GetById(competitionId, cancellation), //Web or Local
            () => true, // Always retry online
            updateLocal: null, // no need to sync anything
            cancellation);
    
    /// <summary>
    /// updateLocal runs only after a successful online call, and RefreshAsyncIf is handed the
    /// caller's syncToOffline flag, so local reads are never written back to the store.
    /// </summary>
    public Task<IEnumerable<Competition>> GetByLeague(
        IEnumerable<string> leagueIds,
        bool syncToOffline,
        CancellationToken cancellation = default)
        => Query(
            p => p.GetByLeague(leagueIds, syncToOffline, cancellation), //Web or Local
            () => true, // Always retry online
            async webCompetitions => await _store.RefreshAsyncIf(syncToOffline, webCompetitions), // Only sync locally if requested
            cancellation);
    
    /// <summary>
    /// Runs only in Offline mode; online and in Local mode the call completes without inserting
    /// anything.
    /// </summary>
    public Task Insert(
        Competition competition)
        => ExecuteOfflineOnly(
                () => Local.Insert(competition)
            );
}
