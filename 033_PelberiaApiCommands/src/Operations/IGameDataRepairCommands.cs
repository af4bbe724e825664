/*
 * Declares the asynchronous game repair calls: swapping a game's teams, cloning a game into a
 * league and competition, and resetting a game.
 */
using LanvaLix;
using LanvaLix.Operations;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations
{
    /// <summary>
    /// The base interface uses GameTeamSwapStats, which is also the payload SwapGameTeams returns.
    /// </summary>
    public interface IGameDataRepairCommands : ICommandsBase<GameTeamSwapStats>
    {
        Task<Response<GameTeamSwapStats>> SwapGameTeams(string id, SwapTeamMode swapTeamMode, CancellationToken cancellationToken = default);
        /// <summary>
        /// Unlike SwapGameTeams, this takes no cancellation token, so the clone can't be cancelled
        /// through this call.
        /// </summary>
        Task<Response<string>> CloneGame(string id, GameCloneMode gameCloneMode, string leagueId, string competitionId, string gameName, bool paidGame);
        Task<Response<DocumentRef>> ResetGame(string id, bool deleteEventsOnly);
    }
}
