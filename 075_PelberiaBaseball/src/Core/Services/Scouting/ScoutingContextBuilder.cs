/*
 * Gives each data filter a ScoutingType by comparing the filter's main player selection with the
 * current user's team. For each filter it first checks that a user team and a season are set.
 * Unless the mode is Teams, it then loads the user team's season schedule through the shared
 * schedule cache. Finally it wraps filter, user, user context and schedule in a ScoutingContext
 * and lets the mapper decide.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.Services.Scouting;

public sealed class ScoutingContextBuilder : IScoutingContextBuilder
{
    private readonly IDataService _dataService;
    private readonly IScoutingUserContext _userContext;
    private readonly IScoutingTypeMapper _mapper;
    private readonly ITeamScheduleCache _teamScheduleCache;

    public ScoutingContextBuilder(
        IDataService dataService,
        IScoutingUserContext userContext,
        IScoutingTypeMapper mapper,
        ITeamScheduleCache teamScheduleCache
        )
    {
        _dataService = dataService ?? throw new ArgumentNullException(nameof(dataService));
        _userContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _teamScheduleCache = teamScheduleCache ?? throw new ArgumentNullException(nameof(teamScheduleCache));
    }

    public async Task PrepareAsync(
        IReadOnlyList<DataFilter> filters,
        User? currentUser,
        DataFilterMode mode,
        CancellationToken cancellationToken = default
        )
    {
        // Null or empty filter lists are left untouched. Filters are handled one at a time in
        // order, and each one awaits its own schedule lookup.
        if (filters == null || filters.Count == 0)
        {
            return;
        }

        foreach (DataFilter filter in filters)
        {
            filter.ScoutingType = await PrepareFilterAsync(filter, currentUser, mode, cancellationToken);
        }
    }

    private async Task<ScoutingType> PrepareFilterAsync(
        DataFilter filter,
        User? currentUser,
        DataFilterMode mode,
        CancellationToken cancellationToken)
    {
        // The null-conditional comparison is true both when there is no user and when the user's
        // team id is empty, so both cases give None.
        if (filter.MainPlayerFilter.IsEmpty || currentUser?.TeamId.IsEmpty != false)
        {
            return ScoutingType.None;
        }

        EntityId seasonId = filter.MainPlayerFilter.SeasonId;
        if (seasonId.IsEmpty)
        {
            return ScoutingType.None;
        }

        IReadOnlyList<Game> schedule = Array.Empty<Game>();
        // In Teams mode no schedule is loaded, so the mapper sees an empty schedule and can only
        // return OwnGames or OpponentNotOnSchedule.
        if (mode != DataFilterMode.Teams)
        {
            schedule = await GetScheduleAsync(currentUser, seasonId, cancellationToken);
        }

        ScoutingContext context = ScoutingContext.Create(
            filter,
            currentUser,
            _userContext,
            schedule);

        return _mapper.Map(context);
    }

    private Task<IReadOnlyList<Game>> GetScheduleAsync(
        User currentUser,
        EntityId seasonId,
        CancellationToken cancellationToken)
    {
        // The cache key is made of the user, team and season ids. The data service is only called
        // on a cache miss, with the token the cache passes in.
        return _teamScheduleCache.GetOrAddAsync(
            currentUser.Id.Id,
            currentUser.TeamId.Id,
            seasonId.Id,
            ct => _dataService.Games.GetTeamSchedule(
                currentUser.TeamId,
                seasonId,
                ct),
            cancellationToken);
    }
}
