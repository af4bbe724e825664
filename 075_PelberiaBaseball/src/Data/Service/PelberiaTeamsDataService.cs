/*
 * Looks up teams by division or by a set of ids through the data provider and maps the results
 * into model teams. Also returns the active team users, which are fetched once and then served
 * from a per-instance cache under one fixed key until ClearCache empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Data.Mapper;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Api.Commands;
using LanvaLix.Security;
using Api = LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Service
{
    internal class PelberiaTeamsDataService : ITeamsDataService
    {
        private readonly DataMapper _dataMapper;
        private readonly IBaseballDataProvider _dataProvider;
        /// <summary>
        /// One fixed key, so every caller of LoadTeamUsers shares the same cached list.
        /// </summary>
        private const string CacheKey = "teamuserlist";
        private readonly DataProviderCache _cache = new DataProviderCache();

        public PelberiaTeamsDataService(IBaseballDataProvider dataProvider)
        {
            ArgumentNullException.ThrowIfNull(dataProvider, nameof(dataProvider));

            _dataProvider = dataProvider;
            // Uses the shared DataMapper instance, so mapping rules are the same as elsewhere that
            // uses it.
            _dataMapper = DataMapper.Instance;
        }

        /// <inheritdoc />
        public async Task<IEnumerable<Team>> GetTeams(Division division, CancellationToken cancellationToken = default)
        {
            if (division == null)
                throw new ArgumentNullException(nameof(division));

            // A division whose Id is null or empty gives an empty sequence without calling the
            // provider.
            if (!string.IsNullOrEmpty(division.Id.Id))
            {
                var result = await _dataProvider.Teams.GetByDivision(division.Id.Id, cancellationToken);
                return ModelBuilder.BuildTeams(result.Select(_dataMapper.Map<DataContracts.Sport.Team>));
            }

            return Enumerable.Empty<Team>();
        }

        /// <inheritdoc />
        public async Task<IEnumerable<Team>> GetTeams(IEnumerable<EntityId> ids, CancellationToken cancellationToken = default)
        {
            // The ids are not null-checked, so a null sequence throws from Select before any
            // provider call.
            var result = await _dataProvider.Teams.GetById(ids.Select(id => id.Id), cancellation: cancellationToken);
            return ModelBuilder.BuildTeams(result.Select(_dataMapper.Map<DataContracts.Sport.Team>));
        }

        /// <inheritdoc />
        public async Task<IEnumerable<UserRef>> LoadTeamUsers(CancellationToken cancellationToken = default)
        {
            var users = _cache.Get<IEnumerable<UserRef>>(CacheKey);
            if (users is null)
            {
                // Only users with Active status are fetched; the result stays cached even if user
                // statuses change later.
                users = await _dataProvider.Security.GetTeamUsers(UserStatus.Active, cancellationToken);
                _cache.Set(CacheKey, users);
            }

            return users;
        }

        internal Task ClearCache()
        {
            _cache?.Clear();
            return Task.CompletedTask;
        }
    }
}
