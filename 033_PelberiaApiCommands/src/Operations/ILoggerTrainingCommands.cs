/*
 * Declares one comparison of logger events between two games, each with its own event source,
 * optionally for a phase and a trainee.
 */
using LanvaLix;
using LanvaLix.Operations.LoggerTraining;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations;

public interface ILoggerTrainingCommands
{
    /// <summary>
    /// Each game has its own Source, so the comparison can run across sources as well as across
    /// games. phase and traineeId may be null.
    /// </summary>
    Task<Response<ComparisonResult>> CompareLoggerEvents(
            string sourceGameId,
            Source sourceEventSource,
            string targetGameId,
            Source targetEventSource,
            int? phase,
            string traineeId = null,
            CancellationToken ct = default
        );
}
