/*
 * Adds sport-scoped and league-scoped paged reads to the read-write Competition commands. Every
 * added method takes optional skip and take values and a cancellation token that defaults to none.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Annotation;
using LanvaLix.Sport;
using System.Threading;

namespace Pelberia.Api.Commands.Sport
{
	/// <summary>
	/// Competitions commands
	/// </summary>
	/// <seealso cref="Synergy.Api.Commands.IReadWriteCommands&lt;Competition&gt;" />
	public interface ICompetitionsCommands : IReadWriteCommands<Competition>
	{
		Task<PagedResponse<Competition>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<Competition>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// Three lookups accept several league ids: GetByLeagues, GetPublicByLeague and
		/// GetByLeagueList. GetPublicByLeague takes a collection despite its singular name, and
		/// GetByLeagueList takes the ids as a string array rather than an IEnumerable.
		/// </summary>
		Task<PagedResponse<Competition>> GetByLeagues(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<Competition>> GetPublicByLeague(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<Competition>> GetByLeagueList(string[] leagueIds, int? skip = null,  int? take = null, CancellationToken cancellationToken = default);
	}
}
