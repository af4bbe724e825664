/*
 * Clip shared in a playlist: its source event, title, description and play ids, optional start and
 * end times, and game context such as period, clock, player and home side.
 */
using System;

namespace LanvaLix.Editor.BasketballIntegration.PlaylistSharing {

    public class SharedPlaylistClip {

        public Sport.SportEventRef Source { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
        
        public uint[] PlaysIids { get; set; }

        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }


        public bool IsHome { get; set; }
        public int Period { get; set; }
        public Sport.PlayerRef Player { get; set; }
        public int Clock { get; set; }
        public Sport.GameRef Game { get; set; }

    }
}
