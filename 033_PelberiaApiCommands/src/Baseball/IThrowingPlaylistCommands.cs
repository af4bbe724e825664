/*
 * Builds a paged list of events from a throwing report descriptor and a source.
 */
using System.Threading;
using System.Threading.Tasks;

using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;

namespace Pelberia.Api.Commands.Baseball
{
	/// <summary>
	/// The type parameter is restricted to BatballEventEntity or a type derived from it.
	/// </summary>
	public interface IThrowingPlaylistCommands<TEventEntity>
		where TEventEntity : BatballEventEntity
	{
		/// <summary>
		/// skip and take are optional and default to null.
		/// </summary>
		Task<PagedResponse<TEventEntity>> GeneratePlaylist(
			ThrowingReportPlaylistDescriptor descriptor,
			Source source,
			int? skip = default,
			int? take = default,
			CancellationToken cancellationToken = default);
	}
}
