/*
 * Per-event annotation on a baseball event holding a flag and notes, the count and outs after the
 * event, the outs before it, and the runners on each base after it. It also stores infield and
 * outfield alignment and depth for the pitch, and a game id string.
 */
using LanvaLix.Baseball;
using LanvaLix.Sport;

namespace LanvaLix.Annotation
{
    public class BaseballTeamLoggerTemporalEventAnnotation : BaseballAnnotation
    {
        public bool Flag { get; set; }
        public string Notes { get; set; }

        public int BallsAfter { get; set; }

        public int StrikesAfter { get; set; }
        /// <summary>
        /// Only outs are kept both before and after the event; balls and strikes are stored only as
        /// after-event values.
        /// </summary>
        public int OutsBefore { get; set; }

        public int OutsAfter { get; set; }

        public BaseballEventPlayer On1BAfter { get; set; }

        public BaseballEventPlayer On2BAfter { get; set; }

        public BaseballEventPlayer On3BAfter { get; set; }

        public PitchInfieldAlignment PitchInfieldAlignment { get; set; }

        public PitchOutfieldAlignment PitchOutfieldAlignment { get; set; }
        public PitchInfieldDepth PitchInfieldDepth { get; set; }

        public PitchOutfieldDepth PitchOutfieldDepth { get; set; }

        public string GameId { get; set; }
    }
}
