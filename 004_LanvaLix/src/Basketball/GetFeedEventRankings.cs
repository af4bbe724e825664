/*
 * Abstract base that holds the filters shared by every player and team ranking request.
 */
namespace LanvaLix.Basketball
{
    public abstract class GetFeedEventRankings
    {
        public string SeasonId { get; set; }
        public string CompetitionDefinitionKey { get; set; }
        public FeedEventReportType ReportType { get; set; }
        public string[] Situations { get; set; }
        /// <summary>
        /// Being nullable, the minimum can be left unset; as a uint it can never be negative.
        /// </summary>
        public uint? EventCountMinimumThreshold { get; set; }
        public bool PerGame { get; set; }
    }
}
