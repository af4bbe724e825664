/*
 * Per-player statistic line for a game: playing time in seconds, made and attempted shooting
 * counts, rebounds, assists, blocks, fouls, steals and points.
 */
namespace LanvaLix.Basketball {

    public class BoxscoreData : ApiEntity {
        public int SecondsPlayed { get; set; }
        public int Turnovers { get; set; }
        public bool? IsHome { get; set; }
        public bool? HasStarted { get; set; }
        public int FieldGoalsMade { get; set; }
        public int FieldGoalsAttempted { get; set; }
        /// <summary>
        /// Made and attempted are separate ints with no check tying them, so a writer recording 2
        /// of 5 threes sets ThreePtsMade 2 and ThreePtsAttempted 5.
        /// </summary>
        public int ThreePtsMade { get; set; }
        public int ThreePtsAttempted { get; set; }
        public int FreeThrowsMade { get; set; }
        public int FreeThrowsAttempted { get; set; }
        public int OffReb { get; set; }
        public int DefReb { get; set; }
        public int Assists { get; set; }
        public int Blocks { get; set; }
        /// <summary>
        /// The nullable fields BlockedFGAs, Efficiency, Possessions and PPP may be absent, unlike
        /// the plain int counts, which default to zero.
        /// </summary>
        public int? BlockedFGAs { get; set; }
        public int Fouls { get; set; }
        public int Steals { get; set; }
        public float? Efficiency { get; set; }

        public int Points { get; set; }
        public int? Possessions { get; set; }
        public double? PPP { get; set; }
    }

}
