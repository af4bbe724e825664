/*
 * Declares one legacy game utility that marks a game as finalizing.
 */
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.OperationsLegacy
{
    public interface IGameUtilsCommands
    {
        /// <summary>
        /// Takes a numeric game id and returns a plain Task.
        /// </summary>
        Task SetGameFinalizing(uint gameId);
    }
}
