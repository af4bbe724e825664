/*
 * Fetches basketball players for a league, competition, team and season, either with stats or as
 * defensive players, and pages players by team.
 */
using System.Threading;
using System.Threading.Tasks;

using LanvaLix;
using LanvaLix.Basketball;

namespace Pelberia.Api.Commands.Basketball
{
	public interface IPlayersCommands
	{
		/// <summary>
		/// List is fully qualified because the file imports no System.Collections.Generic. Both
		/// filtered methods take the same offense flag and return a whole list with no paging.
		/// </summary>
		Task<System.Collections.Generic.List<BasketballPlayer>> GetPlayersWithStatsAsync(
			string leagueid,
			string competitionid,
			string teamid,
			string seasonid,
			bool offense,
			CancellationToken cancellationToken = default);

		Task<System.Collections.Generic.List<BasketballPlayer>> GetDefensivePlayersAsync(
			string leagueid,
			string competitionid,
			string teamid,
			string seasonid,
			bool offense,
			CancellationToken cancellationToken = default);

		/// <summary>
		/// The only paged method in this interface.
		/// </summary>
		Task<PagedResponse<BasketballPlayer>> GetByTeam(string teamid, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
	}
}
