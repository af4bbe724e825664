/*
 * Adds paged Season reads by sport, by one league and by several leagues to the read-write Season
 * commands. It includes a user-scoped variant and a public variant.
 */
using System.Collections.Generic;
using LanvaLix;
using LanvaLix.Annotation;
using LanvaLix.Sport;
using System.Threading.Tasks;
using System.Threading;

namespace Pelberia.Api.Commands.Sport
{
	/// <summary>
	/// Seasons commands
	/// </summary>
	/// <seealso cref="Synergy.Api.Commands.IReadWriteCommands&lt;Season&gt;" />
	public interface ISeasonsCommands : IReadWriteCommands<Season>
	{
		Task<PagedResponse<Season>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
        Task<PagedResponse<Season>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// Has the same signature as GetByLeague; the two differ only by name here.
        /// </summary>
        Task<PagedResponse<Season>> GetByLeagueUserScoped(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
        Task<PagedResponse<Season>> GetByLeagues(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// Takes several league ids, like GetByLeagues, whereas GetByLeagueList takes them as a
		/// string array.
		/// </summary>
		Task<PagedResponse<Season>> GetPublicByLeague(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<Season>> GetByLeagueList(string[] leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
	}
}
