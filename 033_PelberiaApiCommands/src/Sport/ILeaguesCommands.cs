using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Annotation;
using LanvaLix.Sport;
using System.Threading;

namespace Pelberia.Api.Commands.Sport
{
	/// <summary>
	/// Leagues commands
	/// </summary>
	/// <seealso cref="Synergy.Api.Commands.IReadWriteCommands&lt;League&gt;" />
	public interface ILeaguesCommands : IReadWriteCommands<League>
	{
		/// <summary>
		/// Get all Leagues by sport identifier asynchronous.
		/// </summary>
		/// <param name="sportId">Id of the Sport.</param>
		/// <param name="skip">The skip.</param>
		/// <param name="take">The take.</param>
		/// <returns>Paged response with list of Leagues</returns>
		Task<PagedResponse<League>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// Same arguments as GetBySport; the name marks it as the variant scoped to the user.
		/// </summary>
		Task<PagedResponse<League>> GetBySportUserScoped(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// This is the public variant of GetBySport, with the same paging.
		/// </summary>
		Task<PagedResponse<League>> GetPublicBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
	}
}
