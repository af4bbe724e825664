/*
 * Keeps loaded team schedules in memory per user, team and season, so repeated filter preparation
 * reuses them. A miss runs the caller's factory and stores its result, and ClearUser drops every
 * entry of one user.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.Services.Scouting;

public sealed class TeamScheduleCache : ITeamScheduleCache
{
    private readonly ConcurrentDictionary<(string UserId, string TeamId, string SeasonId), IReadOnlyList<Game>> _cache = new();

    public async Task<IReadOnlyList<Game>> GetOrAddAsync(
        string userId,
        string teamId,
        string seasonId,
        Func<CancellationToken, Task<IReadOnlyList<Game>>> factory,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(factory);

        // A blank key part skips both the cache and the factory and gives an empty schedule.
        if (string.IsNullOrWhiteSpace(userId) ||
            string.IsNullOrWhiteSpace(teamId) ||
            string.IsNullOrWhiteSpace(seasonId))
        {
            return Array.Empty<Game>();
        }

        var cacheKey = (userId, teamId, seasonId);

        if (_cache.TryGetValue(cacheKey, out IReadOnlyList<Game>? cachedSchedule))
        {
            return cachedSchedule;
        }

        // There is no lock between the lookup and the store, so two concurrent misses for one key
        // can both run the factory, and the later result overwrites the earlier one.
        IReadOnlyList<Game> schedule;

        try
        {
            schedule = await factory(cancellationToken).ConfigureAwait(false);
        }
        catch when (!cancellationToken.IsCancellationRequested)
        {
            // Scouting must not break filter preparation; the caller's own cancellation still
            // reaches it. A failed load is not cached, so the next request for that key runs the
            // factory again.
            return Array.Empty<Game>();
        }

        _cache[cacheKey] = schedule;
        return schedule;
    }

    public void ClearUser(string userId)
    {
        if (string.IsNullOrWhiteSpace(userId))
        {
            return;
        }

        // Matching keys are collected into an array first and then removed one by one.
        foreach ((string UserId, string TeamId, string SeasonId) key in _cache.Keys.Where(key => key.UserId == userId).ToArray())
        {
            _cache.TryRemove(key, out _);
        }
    }
}
