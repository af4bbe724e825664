/*
 * Playlist of clips tied to a sport; three empty subclasses tell basketball, practice session and
 * Batball playlists apart by type alone.
 */
namespace LanvaLix.Editor {

    public class Playlist : ApiEntity {
        public BasicMonikerRef Sport { get; set; }
        public PlaylistClip[] Clips { get; set; }
    }

    public class BasketballPlaylist : Playlist {
    }

    public class PracticeSessionPlaylist : Playlist {
    }

    public class BatballPlaylist : Playlist {
    }

}
