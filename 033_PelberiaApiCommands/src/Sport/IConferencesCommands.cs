/*
 * Extends the read-write Conference commands with paged reads by sport, by one league or by
 * several leagues. Each read has optional skip and take values and a cancellation token.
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
	/// Conferences commands
	/// </summary>
	/// <seealso cref="Synergy.Api.Commands.IReadWriteCommands&lt;Conference&gt;" />
	public interface IConferencesCommands : IReadWriteCommands<Conference>
	{
		Task<PagedResponse<Conference>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<Conference>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// GetByLeagues and GetPublicByLeagueList share a signature; the two differ only by name
		/// here.
		/// </summary>
		Task<PagedResponse<Conference>> GetByLeagues(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<Conference>> GetPublicByLeagueList(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
	}
}
