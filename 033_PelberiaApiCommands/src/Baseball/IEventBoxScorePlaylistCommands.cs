/*
 * Builds a paged playlist of TEventEntity for the event box score from an
 * EventBoxscorePlaylistDescriptor and a Source.
 */
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;

namespace Pelberia.Api.Commands.Baseball;

public interface IEventBoxScorePlaylistCommands<TEventEntity> where TEventEntity : BatballEventEntity
{
    Task<PagedResponse<TEventEntity>> GeneratePlaylist(
        EventBoxscorePlaylistDescriptor descriptor,
        Source source,
        int? skip = null,
        int? take = null,
        CancellationToken cancellationToken = default);
}
