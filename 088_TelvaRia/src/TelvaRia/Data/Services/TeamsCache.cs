/*
 * Caches teams by id, filled per league, from a list of ids, or one team at a time from the data
 * provider. Each load path checks the cache, waits on a semaphore, checks again and only then
 * fetches, so concurrent callers asking for the same data fetch it once. League loads and id-list
 * loads share one semaphore. Single-team loads use a separate one, so they can run alongside a
 * league load.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services
{
    public class TeamsCache : ITeamsCache
    {
        private readonly IDataProvider _dataProvider;

        private readonly Dictionary<string, Team> _allTeams = new Dictionary<string, Team>();
        /// <summary>
        /// League ids already loaded in full. A league in this set is not fetched again until
        /// ClearCache runs.
        /// </summary>
        private readonly HashSet<string> _cachedLeagues = new HashSet<string>();

        public TeamsCache(IDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        private readonly SemaphoreSlim _leagueSemaphore = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _teamSemaphore = new SemaphoreSlim(1, 1);

        public bool HasTeam(EntityId teamId)
        {
            return _allTeams.ContainsKey(teamId);
        }

        public async Task EnsureTeamsCached(EntityId leagueId, CancellationToken cancellationToken = default)
        {
            if (_cachedLeagues.Contains(leagueId))
            {
                return;
            }

            await _leagueSemaphore.WaitAsync(cancellationToken);
            try
            {
                if (_cachedLeagues.Contains(leagueId))
                {
                    return;
                }
                
                var teams = await _dataProvider.GetTeams(leagueId, true, cancellationToken);
                // Teams from several leagues share one dictionary, and a team returned again
                // overwrites its earlier entry.
                foreach (var team in teams) _allTeams[team.Id] = team;

                // Marked only after all teams are stored, so a failed fetch leaves the league
                // unmarked and it is tried again on the next call.
                _cachedLeagues.Add(leagueId);
            }
            finally
            {
                _leagueSemaphore.Release();
            }
        }

        public async Task EnsureTeamsCached(IReadOnlyCollection<EntityId> leaguesIds, CancellationToken cancellationToken = default)
        {
            // Starts one load per league, but they still run one at a time because each waits on
            // the league semaphore.
            await Task.WhenAll(leaguesIds.Select(leagueId => EnsureTeamsCached(leagueId, cancellationToken)));
        }

        public async Task EnsureTeamsCachedByIds(IReadOnlyCollection<EntityId> teamIds, CancellationToken cancellationToken = default)
        {
            var missingTeamIds = teamIds.Where(id => !_allTeams.ContainsKey(id));
            if (!missingTeamIds.Any())
            {
                return;
            }

            await _leagueSemaphore.WaitAsync(cancellationToken);
            try
            {
                // Rechecked under the semaphore, because an earlier holder may have added these
                // teams.
                missingTeamIds = teamIds.Where(id => !_allTeams.ContainsKey(id));
                if (!missingTeamIds.Any())
                {
                    return;
                }
                
                // The deferred filter is evaluated again here, so only ids that are still missing
                // are fetched.
                var teams = await _dataProvider.GetTeams(missingTeamIds.Select(entityId => entityId.Id), true, cancellationToken);
                foreach (var team in teams) _allTeams[team.Id] = team;
            }
            finally
            {
                _leagueSemaphore.Release();
            }
        }

        public async Task<Team> GetTeam(EntityId teamId, CancellationToken cancellationToken = default)
        {
            if (_allTeams.TryGetValue(teamId, out var team))
            {
                return team;
            }

            await _teamSemaphore.WaitAsync(cancellationToken);
            try
            {
                if (_allTeams.TryGetValue(teamId, out team))
                {
                    return team;
                }
                
                team = await _dataProvider.GetTeam(teamId, true, cancellationToken);

                _allTeams[teamId.Id] = team;
            }
            finally
            {
                _teamSemaphore.Release();
            }

            return team;
        }

        public void ClearCache()
        {
            // Both are cleared together, so leagues are fetched again instead of being reported as
            // cached with no teams.
            _allTeams.Clear();
            _cachedLeagues.Clear();
        }
    }
}
