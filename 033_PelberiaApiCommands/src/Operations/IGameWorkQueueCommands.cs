using LanvaLix;
using LanvaLix.Operations;
using LanvaLix.Operations.GameWorkQueue;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations;

/// <summary>
/// Work queue over games; the read/write base works on GameWorkQueueItem.
/// </summary>
public interface IGameWorkQueueCommands : IReadWriteCommands<GameWorkQueueItem>
{
    Task<PagedResponse<GameWorkQueueItem>> Search(GameWorkQueueQueryFilter filter);
    /// <summary>
    /// Returns the lighter GameWorkQueueSearchItem shape, using the same filter as Search.
    /// </summary>
    Task<PagedResponse<GameWorkQueueSearchItem>> SearchNew(GameWorkQueueQueryFilter filter);
    /// <summary>
    /// gameId may be either form of identifier; the filter is optional and defaults to null.
    /// </summary>
    Task<Response<GameWorkQueueItem>> SearchByIdOrIid(string gameId, GameWorkQueueQueryFilter filter = null);
    /// <summary>
    /// A null skip or take leaves paging to the server.
    /// </summary>
    Task<PagedResponse<PublishedGame>> GetPublishedGames(DateTime publishedSince, int? skip = null, int? take = null);
    /// <summary>
    /// loggingPhase is nullable, so a request can be made without naming a phase.
    /// </summary>
    Task<Response<JobRef>> RequestLoggingGame(string sportId, int? loggingPhase, CancellationToken ct = default);
    /// <summary>
    /// Replaced by UpdateJob(JobUpdateRequest jobUpdateRequest) to allow partial updates of the job.
    /// Clients should be updated to use the new complete method.
    /// </summary>
    [System.Obsolete]
    Task<Response> UpdateJob(Job job);
    /// <summary>
    /// Partial update; prefer this over the obsolete overload that takes a whole Job.
    /// </summary>
    Task<Response> UpdateJob(JobUpdateRequest jobUpdateRequest);
    Task<Response> OnLoggerTrackingCreated(GameWorkQueueLoggerTracking lt);
}
