/*
 * Builds a paged playlist of TEventEntity for the Bip report from a BipReportPlaylistDescriptor
 * and a Source.
 */
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;

namespace Pelberia.Api.Commands.Baseball;

public interface IBipPlaylistCommands<TEventEntity> where TEventEntity : BatballEventEntity
{
    Task<PagedResponse<TEventEntity>> GeneratePlaylist(
        BipReportPlaylistDescriptor descriptor,
        Source source,
        int? skip = null,
        int? take = null,
        CancellationToken cancellationToken = default);
}
