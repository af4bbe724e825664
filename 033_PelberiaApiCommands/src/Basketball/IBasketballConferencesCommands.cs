/*
 * Extends the read-write conference commands with paged queries by sport, by a single league id,
 * or by a list of league ids.
 */
using System.Threading;
using System.Threading.Tasks;

using LanvaLix;
using LanvaLix.Basketball;

namespace Pelberia.Api.Commands.Basketball
{
	public interface IBasketballConferencesCommands : IReadWriteCommands<BasketballConference>
	{
		Task<PagedResponse<BasketballConference>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<BasketballConference>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// Takes the league ids as an array and returns one paged result across all of them.
		/// </summary>
		Task<PagedResponse<BasketballConference>> GetByLeagueList(string[] leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
	}
}
