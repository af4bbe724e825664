/*
 * Playlist contract that yields paged rows of a BatballEventEntity subtype from a
 * HittingReportPlaylistDescriptor and a Source.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;

namespace Pelberia.Api.Commands.Baseball
{

    public interface IHittingPlaylistCommands<TEventEntity> where TEventEntity : BatballEventEntity
    {
        /// <summary>
        /// Skip and take default to null when omitted.
        /// </summary>
        Task<PagedResponse<TEventEntity>> GeneratePlaylist(HittingReportPlaylistDescriptor descriptor, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
    }
}
