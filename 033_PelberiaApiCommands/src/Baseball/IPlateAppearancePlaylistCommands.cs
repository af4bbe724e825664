/*
 * Playlist contract that yields paged rows of a BatballEventEntity subtype from a
 * PlateAppearancePlaylistDescriptor and a Source.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IPlateAppearancePlaylistCommands<TEventEntity> where TEventEntity : BatballEventEntity
    {
        /// <summary>
        /// Skip and take default to null when omitted.
        /// </summary>
        Task<PagedResponse<TEventEntity>> GeneratePlaylist(PlateAppearancePlaylistDescriptor descriptor, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
    }
}
