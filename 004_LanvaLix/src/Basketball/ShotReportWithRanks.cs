namespace LanvaLix.Basketball
{
    /// <summary>
    /// Shared shot metrics. The top counts and ShotFoulPercent and AverageClosestDefenderDistance
    /// are unranked, while the later block is wrapped in RankingValues. Percent fields are nullable
    /// so a feed with zero attempts can report no value instead of dividing by zero.
    /// </summary>
    public abstract class ShotReportWithRanks : FeedReportWithRanks
    {
        /// <summary>
        /// Number of Points scored during feed.
        /// </summary>
        public uint PointsScored { get; set; }

        /// <summary>
        /// Number of made Field Goal Attempts during feed.
        /// </summary>
        public uint FgMade { get; set; }

        /// <summary>
        /// Number of missed Field Goal Attempts attempted during feed.
        /// </summary>
        public uint  FgMiss { get; set; }

        /// <summary>
        /// Number of 2-Point Attempts attempted during feed.
        /// </summary>
        public uint  Fg2Attempt { get; set; }


        /// <summary>
        /// Number of made 2-Point Attempts during feed.
        /// </summary>
        public uint  Fg2Made { get; set; }

        /// <summary>
        /// Number of missed 2-Point Attempts during feed.
        /// </summary>
        public uint  Fg2Miss { get; set; }

        /// <summary>
        /// Number of 3-Point Attempts attempted during feed.
        /// </summary>
        public uint  Fg3Attempt { get; set; }


        /// <summary>
        /// Number of made 3-Point Attempts during feed.
        /// </summary>
        public uint  Fg3Made { get; set; }

        /// <summary>
        /// Number of missed 3-Point Attempts during feed.
        /// </summary>
        public uint Fg3Miss { get; set; }

        /// <summary>
        /// Number of times fouled while shooting during feed.
        /// </summary>
        public uint ShotFoul { get; set; }

        /// <summary>
        /// Percentage of shots fouled during feed.
        /// </summary>
        public double? ShotFoulPercent { get; set; }

        /// <summary>
        /// Average of the average closest distance to defender across all shot events for the player.
        /// </summary>
        public double? AverageClosestDefenderDistance { get; set; }


        /// <summary>
        /// Total number of shot chance events for the player compared against all shot chance events by players that are on the court during the player's minutes played.
        /// </summary>
        public RankingValues<uint> TotalShots { get; set; }

        /// <summary>
        /// Number of field goal attempts (made or missed) compared to team shot attempts while player is on court during minutes played. 
        /// </summary>
        public RankingValues<uint> FgAttempt { get; set; }

        /// <summary>
        /// (On court) Percentage of time that the player is on the court out of total minutes played of the game.
        /// </summary>
        public RankingValues<double?> PercentTime { get; set; }

        /// <summary>
        /// Offensive: total points divided by the sum of total shot and foul events, when the player is on the court.
        /// </summary>
        public RankingValues<double?> PointsPerShot { get; set; }

        /// <summary>
        /// A player’s number of officially scored assists (according to the official scorer) that are directly related to made threes and twos compared to the  A player’s number of opportunities (A player’s count of made threes and twos) that an assist can be directly related to made threes and twos during minutes played.
        /// </summary>
        public RankingValues<uint> AssistOpportunity { get; set; }

        /// <summary>
        /// Offensive field goal percentage: the percentage of shot attempts that were made, when the player is on the court.
        /// </summary>
        public RankingValues<double?> FgPercentage { get; set; }

        /// <summary>
        /// Effective field goal percentage: the percentage of shot attempts that were made, while taking into consideration the added impact of three-point scoring, when the player is on the court.
        /// </summary>
        public RankingValues<double?> FgPercentageEffective { get; set; }

        /// <summary>
        /// Offensive 2-point field goal percentage: the percentage of two-point shot attempts that were made, when the player is on the court.
        /// </summary>
        public RankingValues<double?> Fg2Percentage { get; set; }


        /// <summary>
        /// Total two-point shot attempts against the team compared to the total shot attempts (two-point, three-point and free throws) against the team while the player is on the court during minutes played.
        /// </summary>
        public RankingValues<double?> Fg2Rate { get; set; }

        /// <summary>
        /// Offensive 3-point field goal percentage: the percentage of three-point shot attempts that were made, when the player is on the court.
        /// </summary>
        public RankingValues<double?> Fg3Percentage { get; set; }

        /// <summary>
        /// Total three-point shot attempts against the team compared to the total shot attempts (two-point, three-point and free throws) against the team while the player is on the court during minutes played.        
        /// </summary>
        public RankingValues<double?> Fg3Rate { get; set; }

        /// <summary>
        /// Total made shots where the player recorded the assist, divided by the total shot events during minutes played.
        /// </summary>
        public RankingValues<double?> AssistPercent { get; set; }

        /// <summary>
        /// Total number of player blocked shots compared to total number of player shot attempts while the player is on court during minutes played.
        /// </summary>
        public RankingValues<double?> BlockedShotPercent { get; set; }

    }
}
