/*
 * Adds paged Division lookups by sport id, by a single league id and by a set of league ids to the
 * read-write Division commands.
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
	/// Divisions commands
	/// </summary>
	/// <seealso cref="Synergy.Api.Commands.IReadWriteCommands&lt;Division&gt;" />
	public interface IDivisionsCommands : IReadWriteCommands<Division>
	{
		Task<PagedResponse<Division>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<Division>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// GetByLeagues and GetPublicByLeagueList both take an IEnumerable of league ids, and every
		/// skip and take defaults to null.
		/// </summary>
		Task<PagedResponse<Division>> GetByLeagues(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<Division>> GetPublicByLeagueList(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
	}
}
