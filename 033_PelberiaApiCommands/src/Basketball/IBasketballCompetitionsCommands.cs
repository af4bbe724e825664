/*
 * Adds paged competition lookups to the read-write competition commands: by sport, by one league,
 * or by several leagues.
 */
using System.Threading;
using System.Threading.Tasks;

using LanvaLix;
using LanvaLix.Basketball;

namespace Pelberia.Api.Commands.Basketball
{
	public interface IBasketballCompetitionsCommands : IReadWriteCommands<BasketballCompetition>
	{
		Task<PagedResponse<BasketballCompetition>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<BasketballCompetition>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// GetByLeagueList accepts an array of league ids, so one call replaces several GetByLeague
		/// calls.
		/// </summary>
		Task<PagedResponse<BasketballCompetition>> GetByLeagueList(string[] leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
	}
}
