/*
 * Creates possession playlists from a descriptor, reads a game's playlist, and generates a
 * playlist that is returned as a document reference.
 */
namespace Pelberia.Api.Commands.Basketball
{
	using LanvaLix;
	using LanvaLix.Assets;
	using LanvaLix.Basketball;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;

	public interface IPlaylistsCommands
	{
		/// <summary>
		/// The same signature as IPlaylistCommands.Create, with a cancellation token added.
		/// </summary>
		Task<IEnumerable<int>> Create(
			PossessionReportPlaylistDescriptor descriptor,
			int skip,
			int take,
			CancellationToken cancellationToken = default);

		Task<Response<Playlist>> GetPlaylistForGame(
			GetPlaylistForGameRequest request,
			int? skip = null,
			int? take = null,
			CancellationToken cancellationToken = default);

		/// <summary>
		/// Takes a GeneratePlaylist command object and returns a Response wrapping a DocumentRef.
		/// </summary>
		Task<Response<DocumentRef>> GeneratePlaylist(GeneratePlaylist command, CancellationToken cancellationToken = default);
	}
}
