/*
 * Generates a paged playlist of event entities that match a BaseRunningPlaylistDescriptor, drawn
 * from a given Source. The constraint limits results to BatballEventEntity subtypes, and skip and
 * take default to null.
 */
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;

using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IBaseRunningPlaylistCommands<TEventEntity>
        where TEventEntity : BatballEventEntity
    {
        Task<PagedResponse<TEventEntity>> GeneratePlaylist(
            BaseRunningPlaylistDescriptor descriptor,
            Source source,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default);
    }
}
