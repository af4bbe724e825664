/*
 * Reports whether the game was found, an optional logging-finished flag, the clips, and an
 * optional next update time.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Editor {

    public class LiveGameClipsResponse {

        public bool GameFound { get; set; }

        public bool? GameLoggingFinished { get; set; }

        public List<LiveGameClip> Clips { get; set; }

        public DateTime? NextUpdatesAfter { get; set; }

    }

}
