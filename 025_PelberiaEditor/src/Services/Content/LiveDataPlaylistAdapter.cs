using LanvaLix.Editor;
using Pelberia.Data;

namespace Pelberia.Editor.Services.Content;

/// <summary>
/// Turns a team-site (live data) playlist into editor clips with the parser of its sport.
/// </summary>
internal class LiveDataPlaylistAdapter
{
    public IEnumerable<EditorClip> HandlePlaylist(Playlist playlist, IUserProfile? user) => playlist switch
    {
        BatballPlaylist batball => DataParserBatball.HandlePlaylist(batball),
        BasketballPlaylist basketball => DataParserBasketball.HandlePlaylist(basketball),
        null => throw new ArgumentNullException(nameof(playlist)),
        _ => throw new NotSupportedException($"Playlists of type {playlist.GetType().Name} cannot be opened in the editor")
    };
}
