/*
 * Asynchronous leaderboard command that takes typed arguments and returns an awaitable task.
 */
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels.Leaderboards;

public interface ILeaderboardCommand<T>
{
    Task Execute(T args);
}
