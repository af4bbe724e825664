/*
 * Adds to the read-write HideGamePlayerFlag commands a lookup of a single flag by its player,
 * season and league ids.
 */
using LanvaLix;
using LanvaLix.Sport;
using System.Threading.Tasks;
using System.Threading;

namespace Pelberia.Api.Commands.Sport
{
	public interface IHideGamePlayerFlagsCommands : IReadWriteCommands<HideGamePlayerFlag>
	{
		Task<Response<HideGamePlayerFlag>> GetFlag(string playerId, string seasonId, string leagueId, CancellationToken cancellationToken = default);
	}
}
