using LanvaLix;
using LanvaLix.Annotation;
using LanvaLix.Sport;
using System.Threading.Tasks;
using System.Threading;

namespace Pelberia.Api.Commands.Sport
{
	/// <summary>
	/// Positions commands
	/// </summary>
	/// <seealso cref="Synergy.Api.Commands.IReadOnlyCommands&lt;Position&gt;" />
	public interface IPositionsCommands : IReadOnlyCommands<Position>
	{
		/// <summary>
		/// Get Positions by league asynchronous.
		/// </summary>
		/// <param name="leagueId">The league identifier.</param>
		/// <param name="skip">The skip.</param>
		/// <param name="take">The take.</param>
		/// <returns>Response of paged Positions.</returns>
		Task<PagedResponse<Position>> GetByLeagueIdAsync(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		
		/// <summary>
		/// This is the sport-level counterpart of GetByLeagueIdAsync, with the same paging.
		/// </summary>
		Task<PagedResponse<Position>> GetBySportIdAsync(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    }
}
