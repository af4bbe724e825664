/*
 * Fetches the batball game logging configuration for one game id and returns it directly rather
 * than inside a Response.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix.Operations.WorkflowConfigurations;

namespace Pelberia.Api.Commands.Operations
{
    public interface IBatballLoggerConfigurationsCommands
    {
        Task<BatballLoggerGameLoggingConfiguration> GetConfiguration(string gameId, CancellationToken cancellationToken = default);
    }
}
