/*
 * Adds game-tracker queries and targeted updates to the standard read and write commands for
 * GameTracker.
 */
using LanvaLix;
using LanvaLix.Operations;
using LanvaLix.Operations.GameTracking;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations;

/// <summary>
/// Each flag setter takes the tracker id and the new bool, so it changes one flag without sending
/// the whole tracker.
/// </summary>
public interface IGameTrackerCommands : IReadWriteCommands<GameTracker>
{
    Task<PagedResponse<GameTracker>> Search(SearchGameTrackerParams searchParams, CancellationToken cancellationToken = default);
    /// <summary>
    /// Looks a tracker up by its numeric uint iid instead of the string id the other methods take.
    /// </summary>
    Task<Response<GameTracker>> GetByIid(uint iid, CancellationToken cancellationToken = default);
    Task<Response> UpdateMetadata(GameTracker item);
    Task<Response> UpdateHasValidVideoFlag(string id, bool value);
    Task<Response> UpdateHaltNotificationsFlag(string id, bool value);

    /// <summary>
    /// The single-tracker form returns one set of flags; the plural form below pages them for a
    /// request.
    /// </summary>
    Task<Response<GameTrackerWorkflowFlags>> GetGameTrackerWorkflowFlags(string id);
    Task<PagedResponse<GameTrackerWorkflowFlags>> GetGameTrackersWorkflowFlags(GetGameTrackersWorkflowFlagsRequest request);
    /// <summary>
    /// The count arrives in a request object rather than as a bare number.
    /// </summary>
    Task<Response> UpdateLoggedEventsCount(string id, UpdateLoggedEventsCountRequest request);
    Task<Response> UpdateSimultaneousLoggingFlag(string id, bool value);
}
