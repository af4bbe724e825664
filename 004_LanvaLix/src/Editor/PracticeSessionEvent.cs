/*
 * One tagged moment from a practice session: the player, event segment, team, session, description
 * and video span, plus one flag for each statistic it records.
 */
namespace LanvaLix.Editor {

    public sealed class PracticeSessionEvent : ApiEntity {
        public PracticeSessionEventPlayer Player { get; set; }
        public PracticeSessionEventSegment EventSegment { get; set; }
        public BasicMonikerRef Team { get; set; }
        public PracticeSessionRef Session { get; set; }
        public string Description { get; set; }
        public PracticeSessionEventVideo Video { get; set; }

        /// <summary>
        /// The flags are independent booleans, so one event can set several at once, such as
        /// Shot2Attempt and Shot2Made; PracticeSessionReport has uint counters with the same names.
        /// </summary>
        public bool Shot2Attempt { get; set; }
        public bool Shot2Made { get; set; }
        public bool Shot3Attempt { get; set; }
        public bool Shot3Made { get; set; }
        public bool FreeThrowAttempt { get; set; }
        public bool FreeThrowMade { get; set; }
        public bool Turnover { get; set; }
        public bool Assist { get; set; }
        public bool Block { get; set; }
        public bool Steal { get; set; }
        public bool Foul { get; set; }
        public bool OffensiveRebound { get; set; }
        public bool DefensiveRebound { get; set; }
    }

}
