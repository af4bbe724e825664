/*
 * Playlist contract that returns paged rows of a caller-chosen BatballEventEntity subtype from a
 * FieldingReportPlaylistDescriptor and a Source; its four methods share one signature and differ
 * only by name, so the variant is picked by which method is called.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IFieldingPlaylistCommands<TEventEntity> where TEventEntity : BatballEventEntity
    {
        /// <summary>
        /// Skip and take default to null, and the result holds event entities rather than report
        /// rows.
        /// </summary>
        Task<PagedResponse<TEventEntity>> GeneratePlaylist(FieldingReportPlaylistDescriptor descriptor, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
        /// <summary>
        /// Same descriptor, Source and paging arguments as GeneratePlaylist; only the name sets it
        /// apart.
        /// </summary>
        Task<PagedResponse<TEventEntity>> GenerateFielderPlaylist(FieldingReportPlaylistDescriptor descriptor, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
        Task<PagedResponse<TEventEntity>> GenerateFielderDirectionPlaylist(FieldingReportPlaylistDescriptor descriptor, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
        Task<PagedResponse<TEventEntity>> GenerateFielderExtraEffortPlaylist(FieldingReportPlaylistDescriptor descriptor, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
    }
}
