namespace LanvaLix.Basketball
{
    /// <summary>
    /// Generates a dynamic playlist based on a given filter.
    /// </summary>
    /// <seealso cref="LanvaLix.Basketball.PossessionReport"/>
    /// <seealso cref="LanvaLix.Basketball.PossessionReportPlaylistDescriptor"/>
    public class GeneratePossessionPlaylist
    {
        /// <summary>
        /// Statistics value for filtration
        /// </summary>
        public FiltrationStatistic Statistic { get; set; }

        /// <summary>
        /// Optional expression field
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        /// For internal use only. Whether to include games that aren't "filtration complete" 
        /// in the results. 
        /// </summary>
        public bool IncludePartiallyLoggedGames { get; set; }

        /// <summary>
        /// For internal use only. Whether to include videos of all untracked 
        /// footage for all selected games.
        /// </summary>
        public bool IncludeFullGameSegments { get; set; }

        /// <summary>
        /// Playlist filter by lineup (all, one, or none of the playerIds are in the Lineup
        /// that the segment belongs to).
        /// </summary>
        public string LineupPlayerId { get; set; }

        /// <summary>
        /// Sort criteria for playlist filtration.
        /// Each field specifies the first property to sort on, with optional "-" prefix to sort descending.
        /// 
        /// Possible values:
        /// <list type="bullet">
        /// <item>possessionCount (default): order by tagging order (fastest)</item>
        /// <item>eventTimestamp: chronological event order within games (fast)</item>
        /// <item>stat, -stat: order by filtered statistic</item>
        /// </list>
        /// 
        /// For use in PossessionReport.Sort
        /// </summary>
        public string[] Sort { get; set; }

        /// <summary>
        /// Skip specified number of PossessionReports
        /// The PossessionReports are sorted before this parameter is applied.
        /// </summary>
        /// <seealso cref="Sort"/>
        public int? Skip { get; set; }

        /// <summary>
        /// Take only specified number of PossessionReports.
        /// The PossessionReports are sorted and skipped before this parameter is applied.
        /// </summary>
        /// <seealso cref="Sort"/>
        /// <seealso cref="Skip"/>
        public int? Take { get; set; }
    }
}
