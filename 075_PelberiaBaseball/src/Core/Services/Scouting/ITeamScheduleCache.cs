/*
 * Game lists keyed by user, team and season. GetOrAddAsync takes a factory that receives a
 * cancellation token and returns the games. ClearUser takes only a user id.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.Services.Scouting;

public interface ITeamScheduleCache
{
    Task<IReadOnlyList<Game>> GetOrAddAsync(
        string userId,
        string teamId,
        string seasonId,
        Func<CancellationToken, Task<IReadOnlyList<Game>>> factory,
        CancellationToken cancellationToken = default);

    void ClearUser(string userId);
}
