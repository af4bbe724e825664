/*
 * Defines the umpire commands for BaseballGameUmpire: generic read/write, a paged read per game
 * and a restore by a set of ids.
 */
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Api.Commands.Baseball;

public interface IBaseballGameUmpiresCommands : IReadWriteCommands<BaseballGameUmpire>
{
	Task<PagedResponse<BaseballGameUmpire>> GetByGame(string gameId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

	Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default);
}
