/*
 * Asks for a game's live clips, optionally only those updated after a given time.
 */
using System;

namespace LanvaLix.Editor {

    public class LiveGameClipsRequest {

        public string GameId { get; set; }

        public DateTime? UpdatesAfter { get; set; }

    }

}
