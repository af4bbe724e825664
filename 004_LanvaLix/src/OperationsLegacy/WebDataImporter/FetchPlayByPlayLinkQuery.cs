/*
 * Same shape as FetchBoxScoreLinkQuery, with game id, source id and source league strings, here
 * for a play-by-play link query.
 */
namespace LanvaLix.OperationsLegacy.WebDataImporter
{
    public class FetchPlayByPlayLinkQuery
    {
        public string GameId { get; set; }

        public string SourceId { get; set; }

        public string SourceLeague { get; set; }
    }
}
