/*
 * Extends the shared competition with a public flag, an ordering number and a play-by-play
 * ordering type.
 */
using LanvaLix.Sport;

namespace LanvaLix.Basketball {

    public class BasketballCompetition : Competition {
        public bool IsPublic { get; set; }

        public int CompetitionOrderNo { get; set; }

        public int PBPOrderType { get; set; }

    }

}
