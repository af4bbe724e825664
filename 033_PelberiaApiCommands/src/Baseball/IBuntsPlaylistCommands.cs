/*
 * Builds two paged playlists from the same BuntsReportPlaylistDescriptor type and a Source: the
 * general bunts playlist and a fielder variant. The fielder variant's parameter is named
 * apiSource, which matters only to callers using named arguments.
 */
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;

namespace Pelberia.Api.Commands.Baseball;

public interface IBuntsPlaylistCommands<TEventEntity> where TEventEntity : BatballEventEntity
{
    Task<PagedResponse<TEventEntity>> GeneratePlaylist(
        BuntsReportPlaylistDescriptor descriptor,
        Source source,
        int? skip = null,
        int? take = null,
        CancellationToken cancellationToken = default);

    Task<PagedResponse<TEventEntity>> GenerateFielderBuntsPlaylist(
	    BuntsReportPlaylistDescriptor descriptor,
	    Source apiSource,
	    int? skip = null,
	    int? take = null,
        CancellationToken cancellationToken = default);
}
