/*
 * Groups a game id, a source id and a source league as string properties for a box score link
 * query.
 */
namespace LanvaLix.OperationsLegacy.WebDataImporter
{
    public class FetchBoxScoreLinkQuery
    {
        public string GameId { get; set; }

        public string SourceId { get; set; }

        public string SourceLeague { get; set; }
    }
}
