/*
 * Defines the play-by-play commands: generic read/write plus a single, unpaged play-by-play per
 * game.
 */
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Api.Commands.Baseball;

public interface IBaseballPlayByPlayCommands : IReadWriteCommands<BaseballPlayByPlay>
{
	Task<Response<BaseballPlayByPlay>> GetByGame(string gameId, CancellationToken cancellationToken = default);
}
