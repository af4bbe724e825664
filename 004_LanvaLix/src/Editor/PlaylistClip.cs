/*
 * Document reference to a clip in a playlist, with a title, description, order, video angles,
 * game, player and highlight flag.
 */
using System.Collections.Generic;

namespace LanvaLix.Editor {

    public class PlaylistClip : DocumentRef {
        public string Title { get; set; }
        public string Description { get; set; }
        public int Order { get; set; }
        public List<Assets.VideoAngle> Angles { get; set; }
        public Sport.GameRef Game { get; set; }
        public PlayerInfo Player { get; set; }
        public bool IsHighlighted { get; set; }
    }

}
