/*
 * Playlist clip that also records its practice session and team.
 */
namespace LanvaLix.Editor {

    public class PracticeSessionPlaylistClip : PlaylistClip {
        public PracticeSessionRef Session { get; set; }
        public BasicMonikerRef Team { get; set; }
    }

}
