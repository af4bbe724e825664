/*
 * Declares the publish step of the game pipeline, for a whole game or only its events, attributed
 * to a user and an event source.
 */
using LanvaLix;
using LanvaLix.Operations;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations;

public interface IGamePipelineCommands
{
    /// <summary>
    /// If callers omit the optional arguments, completeQaJobs is true and the source is Source.PbP.
    /// </summary>
    Task<Response<PublishGameResult>> PublishGame(string gameId, string userId, bool completeQaJobs = true, Source source = Source.PbP, CancellationToken cancellationToken = default);
    /// <summary>
    /// Has no completeQaJobs flag, unlike PublishGame; it returns the same PublishGameResult.
    /// </summary>
    Task<Response<PublishGameResult>> PublishGameEvents(string gameId, string userId, Source source = Source.PbP, CancellationToken cancellationToken = default);
}
