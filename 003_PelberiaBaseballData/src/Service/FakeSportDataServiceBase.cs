/*
 * Sport-data service that answers every league, season and team query with an empty sequence,
 * whatever sport flag, league, season or id list is passed in. Nothing throws and no argument is
 * checked, so callers get empty results rather than errors, even for unknown ids.
 */
namespace Pelberia.Baseball.Data.Service
{
    public class FakeSportDataServiceBase : ISportDataServiceBase
    {
        /// <summary>
        /// Returns empty for both sports; the scoped and user-team variants below behave the same,
        /// so there is nothing to filter.
        /// </summary>
        public Task<IEnumerable<Model.Games.League>> GetLeagues(bool isBaseball, CancellationToken cancellationToken = default)
            => Task.FromResult(Enumerable.Empty<Model.Games.League>());

        public Task<IEnumerable<Model.Games.League>> GetScopedLeagues(bool isBaseball, CancellationToken cancellationToken = default)
            => Task.FromResult(Enumerable.Empty<Model.Games.League>());

        public Task<IEnumerable<Model.Games.League>> GetLeaguesForUserTeam(bool isBaseball, bool includeCopied, bool loadingGames, CancellationToken cancellationToken = default)
            => Task.FromResult(Enumerable.Empty<Model.Games.League>());

        /// <summary>
        /// Seasons are empty for any league, so chaining league to season to team lookups yields
        /// nothing at every step.
        /// </summary>
        public Task<IEnumerable<Model.Games.Season>> GetSeasons(Model.EntityId league, CancellationToken cancellationToken = default)
            => Task.FromResult(Enumerable.Empty<Model.Games.Season>());

        public Task<IEnumerable<Model.Games.Season>> GetScopedSeasons(Model.EntityId league, CancellationToken cancellationToken = default)
            => Task.FromResult(Enumerable.Empty<Model.Games.Season>());

        public Task<IEnumerable<Model.Games.Season>> GetSeasonsForUserTeam(Model.EntityId league, bool includeCopied, CancellationToken cancellationToken = default)
            => Task.FromResult(Enumerable.Empty<Model.Games.Season>());

        /// <summary>
        /// Returns empty for any league id, including one taken from a real source.
        /// </summary>
        public Task<IEnumerable<Model.Games.Team>> GetTeamsByLeague(Model.EntityId leagueId, CancellationToken cancellationToken = default)
            => Task.FromResult(Enumerable.Empty<Model.Games.Team>());

        public Task<IEnumerable<Model.Games.Team>> GetTeamsBySeason(bool isBaseball, Model.EntityId season, CancellationToken cancellationToken = default)
            => Task.FromResult(Enumerable.Empty<Model.Games.Team>());

        public Task<IEnumerable<Model.Games.Team>> GetScopedTeamsBySeason(bool isBaseball, Model.EntityId season, CancellationToken cancellationToken = default)
            => Task.FromResult(Enumerable.Empty<Model.Games.Team>());

        public Task<IEnumerable<Model.Games.Team>> GetTeamsBySeasonForUserTeam(Model.EntityId season, bool includeCopied, CancellationToken cancellationToken = default)
            => Task.FromResult(Enumerable.Empty<Model.Games.Team>());

        /// <summary>
        /// Overload that takes a list of season ids; an empty or null list gives the same empty
        /// result as any other, since the argument is never read.
        /// </summary>
        public Task<IEnumerable<Model.Games.Season>> GetSeasons(IEnumerable<string> seasonIds, CancellationToken cancellationToken = default)
            => Task.FromResult(Enumerable.Empty<Model.Games.Season>());
    }
}
