namespace LanvaLix.Basketball
{
    /// <summary>
    /// Search input. Sources picks which entity kinds are searched.
    /// </summary>
    public class SearchBasketballEntitiesRequest
    {
        /// <summary>
        /// enables to perform search with multiple search terms (AND operation).
        /// </summary>
        public string Term { get; set; }
        
        /// <summary>
        /// search entity types
        /// </summary>
        public BasketballSearchSource[] Sources { get; set; }
        /// <summary>
        /// League and competition ids to leave out of results.
        /// </summary>
        public string[] ExcludeLeagueIds { get; set; }
        public string[] ExcludeCompetitionIds { get; set; }
        /// <summary>
        /// League ids used to order results.
        /// </summary>
        public string[] SortLeagueIds { get; set; }
    }
}
