/*
 * Pitch-count playlist contract whose two methods share one PitchReportPlaylistDescriptor-based
 * signature and return paged rows of a BatballEventEntity subtype.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IPitchCountPlaylistCommands<TEventEntity> where TEventEntity : BatballEventEntity
    {
        Task<PagedResponse<TEventEntity>> GeneratePlaylist(PitchReportPlaylistDescriptor descriptor, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
        /// <summary>
        /// Differs from GeneratePlaylist only by name; the descriptor, Source and paging arguments
        /// are the same.
        /// </summary>
        Task<PagedResponse<TEventEntity>> GenerateFielderCountPlaylist(PitchReportPlaylistDescriptor descriptor, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
    }
}
