/*
 * Groups a game id with EuroId and EuroDisplayKey as string properties for a query.
 */
namespace LanvaLix.OperationsLegacy.WebDataImporter
{
    public class FetchEuroPbPQuery
    {
        public string GameId { get; set; }

        public string EuroId { get; set; }

        public string EuroDisplayKey { get; set; }
    }
}
