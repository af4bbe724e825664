/*
 * Hands out sorting strategies: each call builds a new default or games strategy instance, so
 * callers never share one.
 */
namespace TelvaRia.Core.ViewModels.ReportGrid
{
    public class ReportRowsSortingStrategyFactory : IReportRowsSortingStrategyFactory
    {
        public IReportRowsSortingStrategy GetDefaultStrategy()
        {
            return new DefaultReportRowsSortingStrategy();
        }

        public IReportRowsSortingStrategy GetGamesStrategy()
        {
            return new GamesReportRowsSortingStrategy();
        }
    }
}
