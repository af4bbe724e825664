/*
 * Reads a list of players for a player id, and updates that player with a list of deprecated
 * player ids, returning a Response.
 */
using LanvaLix;

namespace Pelberia.Api.Commands.Baseball;

public interface IDeprecatedPlayersCommands<TPlayer> where TPlayer : LanvaLix.Sport.BatballPlayer
{
	Task<List<TPlayer>> Get(string playerId, CancellationToken cancellationToken = default);

	Task<Response> Update(string playerId, List<string> deprecatedPlayerIds, CancellationToken cancellationToken = default);
}
