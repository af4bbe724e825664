/*
 * Fetches chart data for one game as a string inside a Response.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;

using LanvaLix.Operations;

namespace Pelberia.Api.Commands.Operations
{
    public interface IBatballGameDataCommands
    {
        Task<Response<string>> Get643ChartsData(string gameId, CancellationToken cancellationToken = default);
    }
 }
