/*
 * Declares sport-specific logger report calls that are made when a game is published, one for
 * baseball and one for softball.
 */
using LanvaLix;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations;

public interface ILoggerReportCommands
{
    /// <summary>
    /// Takes only the game id; the call returns a status Response with no payload.
    /// </summary>
    Task<Response> SendBaseballReportOnGamePublish(string gameId, CancellationToken cancellationToken = default);
    Task<Response> SendSoftballReportOnGamePublish(string gameId, CancellationToken cancellationToken = default);
}
