/*
 * Adds a per-instance cache in front of three inherited lookups: leagues, seasons by league and
 * teams by season. Each cached method builds a string key, returns the cached value when Get gives
 * one, and otherwise calls the base implementation and stores its result. Seasons by id and
 * divisions by league skip the cache; they query the data provider and map the results through
 * DataMapper and ModelBuilder. ClearCache empties every entry at once, so later calls fetch again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

using Model = Pelberia.Baseball.Model.Games;
using Api = LanvaLix.Sport;
using Pelberia.Baseball.Data.Provider;

namespace Pelberia.Baseball.Data.Service
{
    /// <summary>
    /// Gets common sport objects
    /// </summary>
    public class PelberiaSportDataService : SportDataServiceBase, ISportDataService, ISportDataServiceBase
    {
        /// <summary>
        /// Entries stay until ClearCache is called; nothing here expires them.
        /// </summary>
        private readonly DataProviderCache _cache = new DataProviderCache();

        /// <inheritdoc />
        public PelberiaSportDataService(IBaseballDataProvider dataProvider, ITimeZonesProvider timeZonesProvider)
            : base(dataProvider, timeZonesProvider)
        {
        }

        /// <inheritdoc />
        public override async Task<IEnumerable<League>> GetLeagues(bool isBaseball, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The key includes isBaseball, so each value keeps its own cached leagues until the
            // cache is cleared.
            var cacheKey = $"Leagues.{isBaseball}";
            var leagues = _cache.Get<IEnumerable<League>>(cacheKey);
            if (leagues is null)
            {
                leagues = await base.GetLeagues(isBaseball, cancellationToken);
                _cache.Set(cacheKey, leagues);
            }

            return leagues;
        }

        /// <inheritdoc />
        public override async Task<IEnumerable<Season>> GetSeasons(EntityId leagueId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The key uses the string form of leagueId, so two ids with the same string share one
            // entry.
            var cacheKey = $"League.{leagueId}.Seasons";
            var seasons = _cache.Get<IEnumerable<Model.Games.Season>>(cacheKey);
            if (seasons is null)
            {
                seasons = await base.GetSeasons(leagueId, cancellationToken);
                _cache.Set(cacheKey, seasons);
            }

            return seasons;
        }

        /// <inheritdoc />
        public async Task<IEnumerable<Season>> GetSeasons(IEnumerable<string> seasonIds,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (seasonIds is null)
                throw new ArgumentNullException(nameof(seasonIds));

            // An array is reused as it is; any other sequence is materialized once before the
            // provider call.
            var idsAray = seasonIds as string[] ?? seasonIds.ToArray();
            var models = await DataProvider.Seasons.GetById(idsAray, cancellationToken);
            // Provider records are mapped to season data contracts first, and then ModelBuilder
            // builds the model seasons from those.
            return ModelBuilder.BuildSeasons(models.Select(DataMapper.Map<DataContracts.Sport.Season>));
        }

        /// <inheritdoc />
        public override async Task<IEnumerable<Team>> GetTeamsBySeason(bool isBaseball, EntityId seasonId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The key holds only seasonId, so calls for the same season share one entry whatever
            // isBaseball is; the first call's teams are returned to later ones.
            var cacheKey = $"Season.{seasonId}.Teams";
            var teams = _cache.Get<IEnumerable<Model.Games.Team>>(cacheKey);
            if (teams is null)
            {
                teams = await base.GetTeamsBySeason(isBaseball, seasonId, cancellationToken);
                _cache.Set(cacheKey, teams);
            }

            return teams;
        }

        /// <inheritdoc />
        public async Task<IEnumerable<Division>> GetDivisions(League league, CancellationToken cancellationToken = default)
        {
            if (league is null)
                throw new ArgumentNullException(nameof(league));

            // Queries the league's divisions and is not cached.
            var divisions = await DataProvider.Sport.GetDivisionsByLeagues([league.Id.Id], cancellation: cancellationToken);
            // Maps provider divisions to division data contracts and then builds model divisions
            // from them.
            return ModelBuilder.BuildDivisions(divisions.Select(DataMapper.Map<DataContracts.Sport.Division>));
        }

        /// <summary>
        /// Clears the cache right away and returns a completed task, so awaiting it adds no delay.
        /// </summary>
        internal Task ClearCache()
        {
            _cache?.Clear();
            return Task.CompletedTask;
        }
    }
}
