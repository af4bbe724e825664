/*
 * Serves teams through an offline-aware base class that holds a web and a local ITeamDataProvider.
 * Reads go through Query with a lambda that calls the same method on a chosen provider. Some reads
 * also pass a callback that writes the returned teams into permanent stores, while others pass
 * null and write nothing from this class. Writes go through Execute, which pairs the provider call
 * with an add, update or delete registration in the change store. Two members depend on
 * connectivity: one may be called only offline, and UpdateExternalIds goes through
 * ExecuteOnlineOnly.
 */
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball;
using LanvaLix.Sport;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider
{
    internal sealed class TeamsDataProvider : OfflineSupportDataProviderBase<ITeamDataProvider>, ITeamDataProvider
    {
        /// <summary>
        /// Receives team lists from GetBySeason, GetById and GetByLeague.
        /// </summary>
        private readonly IPermanentStore<Team> _teamsStore;
        /// <summary>
        /// Holds one TeamsBySeasonEntity per season, built from a season id and its teams; only
        /// GetBySeason writes to it.
        /// </summary>
        private readonly IPermanentStore<TeamsBySeasonEntity> _teamsBySeasonStore;
        private readonly IChangesStore<Team> _changeStore;

        public TeamsDataProvider(IOfflineSupportDataProviderContext context, ITeamDataProvider webProvider, ITeamDataProvider localProvider, IPermanentStore<Team> teamsStore, IPermanentStore<TeamsBySeasonEntity> teamsBySeasonStore, IChangesStore<Team> changesStore)
           : base(context, webProvider, localProvider)
        {
            _teamsBySeasonStore = teamsBySeasonStore;
            _teamsStore =teamsStore;
            _changeStore = changesStore;
        }

        /// <summary>
        /// Exposes the base class's web provider through the interface, so callers can reach the
        /// web implementation directly.
        /// </summary>
        ITeamDataProvider ITeamDataProvider.Web => Web;

        public Task<IEnumerable<Team>> GetBySeason(string sportId, string seasonId, bool syncToOffline, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetBySeason(sportId, seasonId, syncToOffline, cancellation),
                () => true,
                webTeams =>
                {
                    // When syncToOffline is false, the callback writes nothing and only returns a
                    // completed task.
                    if (syncToOffline)
                    {
                        // The season entry is refreshed before the individual teams, and both
                        // calls receive the same team list. The callback then returns
                        // Task.CompletedTask without awaiting either call.
                        _teamsBySeasonStore.Refresh(new TeamsBySeasonEntity(seasonId, webTeams), cancellation);
                        _teamsStore.Refresh(webTeams, cancellation);
                    }

                    return Task.CompletedTask;
                },
                cancellation);

        /// <summary>
        /// Passing null as the callback means this class stores nothing from this read. The same
        /// holds for Search, GetByExternalIds, GetByOwnerTeam, GetByDivision and Suggest.
        /// </summary>
        public Task<IEnumerable<Team>> GetScopedBySeason(string sportId, string seasonId, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetScopedBySeason(sportId, seasonId, cancellation),
                () => true,
                null,
                cancellation);

        public Task<IEnumerable<Team>> Search(string sportId, string searchTerm, string leagueId = null, CancellationToken cancellation = default)
            => Query(
                provider => provider.Search(sportId, searchTerm, leagueId, cancellation),
                () => true,
                null,
                cancellation);

        /// <summary>
        /// This read returns teams grouped by key in a dictionary and passes () =&gt; false as the
        /// second argument, as GetByOwnerTeam and GetById do.
        /// </summary>
        public Task<Dictionary<string, IEnumerable<Team>>> GetByExternalIds(ExternalSourceType type, IEnumerable<string> ids, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetByExternalIds(type, ids, cancellation),
                () => false,
                null,
                cancellation);

        public Task<IEnumerable<Team>> GetByOwnerTeam(string sportId, string ownerTeamId, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetByOwnerTeam(sportId, ownerTeamId, cancellation),
                () => false,
                null,
                cancellation);

        /// <summary>
        /// syncToOffline reaches both the provider call and RefreshAsyncIf. Only the teams store is
        /// refreshed here, not the season store.
        /// </summary>
        public Task<IEnumerable<Team>> GetById(IEnumerable<string> teamIds, bool syncToOffline = false, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetById(teamIds, syncToOffline, cancellation),
                () => false,
                webTeams => _teamsStore.RefreshAsyncIf(syncToOffline, webTeams),
                cancellation);

        public Task<IEnumerable<Team>> GetByLeague(IEnumerable<string> leagueIds, bool syncToOffline, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetByLeague(leagueIds, syncToOffline, cancellation),
                () => true,
                webTeams => _teamsStore.RefreshAsyncIf(syncToOffline, webTeams),
                cancellation);

        public Task<IEnumerable<Team>> GetByDivision(string divisionId, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetByDivision(divisionId, cancellation),
                () => true,
                null,
                cancellation);

        /// <summary>
        /// All eight arguments, including take, are forwarded unchanged to the chosen provider, and
        /// no store is written.
        /// </summary>
        public Task<IEnumerable<TeamSearchResult>> Suggest(string sportId, Api.Commands.Baseball.SuggestPlayerType playerType, LanvaLix.Baseball.Consolidated.Source.Datasource dataSource, string leagueId, string seasonId, string searchText, int take, CancellationToken cancellation = default)
            => Query(
                provider => provider.Suggest(sportId, playerType, dataSource, leagueId, seasonId, searchText, take, cancellation),
                () => true,
                null,
                cancellation);

        public Task Insert(IEnumerable<Team> teams)
            => Execute(provider => provider.Insert(teams), () => _changeStore.RegisterAddAsync(teams));

        public Task Update(IEnumerable<Team> teams)
            => Execute(provider => provider.Update(teams), () => _changeStore.RegisterUpdateAsync(teams));

        public Task DeleteById(IEnumerable<string> teamIds)
            => Execute(provider => provider.DeleteById(teamIds), () => _changeStore.RegisterDeleteAsync<Team>(teamIds));

        /// <summary>
        /// Callers must first be sure the provider is offline, because calling this while online is
        /// an error rather than a false result.
        /// </summary>
        public bool IsCreatedOfflineInSameSession(string teamId)
        {
            // Offline, the answer comes from the local provider alone.
            if (IsOffline)
                return Local.IsCreatedOfflineInSameSession(teamId);

            // Reached whenever IsOffline is false.
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// The string passed to ExecuteOnlineOnly is the operation name. The web call is deferred
        /// in a lambda, so whether it runs is left to ExecuteOnlineOnly.
        /// </summary>
        public Task UpdateExternalIds(ExternalSourceType type, Dictionary<string, List<ExternalSourceId>> teamsToUpdate, CancellationToken cancellation = default)
            => ExecuteOnlineOnly(() => Web.UpdateExternalIds(type, teamsToUpdate, cancellation), "UpdateExternalIds");
    }
}
