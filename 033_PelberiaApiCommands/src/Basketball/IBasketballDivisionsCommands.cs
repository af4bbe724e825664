/*
 * Adds paged division lookups to the read-write division commands: by sport, by one league, or by
 * an array of leagues.
 */
using System.Threading;
using System.Threading.Tasks;

using LanvaLix;
using LanvaLix.Basketball;

namespace Pelberia.Api.Commands.Basketball
{
	public interface IBasketballDivisionsCommands : IReadWriteCommands<BasketballDivision>
	{
		Task<PagedResponse<BasketballDivision>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<BasketballDivision>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// Covers several leagues in one request, where GetByLeague handles just one.
		/// </summary>
		Task<PagedResponse<BasketballDivision>> GetByLeagueList(string[] leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
	}
}
