/*
 * Read and write commands for editor playlist entities.
 */
using LanvaLix.Editor;

namespace Pelberia.Api.Commands.Editor
{
    public interface IPlaylistsCommands : IReadWriteCommands<Playlist>
    {
    }
}
