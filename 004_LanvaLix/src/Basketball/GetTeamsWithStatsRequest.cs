namespace LanvaLix.Basketball
{
    /// <summary>
    /// Only SeasonId is marked required. Everything else narrows the result when set.
    /// </summary>
    public class GetTeamsWithStatsRequest
    {
        /// <summary>
        /// Filter teams by sport (optional).
        /// </summary>
        public string SportId { get; set; }

        /// <summary>
        /// Filter teams by league (optional).
        /// </summary>
        public string LeagueId { get; set; }

        /// <summary>
        /// Filter teams by season (required).
        /// </summary>
        public string SeasonId { get; set; }

        /// <summary>
        /// Filter teams by competition (optional).
        /// </summary>
        [System.Obsolete("Use CompetitionDefinitionKey")]
        public string[] CompetitionIds { get; set; }

        /// <summary>
        /// Filter games by competition, using key built from division IDs
        /// </summary>
        public string CompetitionDefinitionKey { get; set; }

        /// <summary>
        /// Filter teams by division (optional).
        /// </summary>
        public string[] DivisionIds { get; set; }

        /// <summary>
        /// Filter teams by conference (optional).
        /// </summary>
        public string[] ConferenceIds { get; set; }

        /// <summary>
        /// Filter teams by IDs (optional).
        /// </summary>
        public string[] TeamIds { get; set; }

        /// <summary>
        /// Search term, optional.
        /// </summary>
        public string SearchTerm { get; set; }

        /// <summary>
        /// Sorting field,:stat or :-stat to order in reverse.
        /// (optional).
        /// </summary>
        public string Sort { get; set; }

        /// <summary>
        /// Pagination (optional).
        /// </summary>
        public int? Skip { get; set; }

        /// <summary>
        /// Pagination (optional).
        /// </summary>
        public int? Take { get; set; }

    }
}
