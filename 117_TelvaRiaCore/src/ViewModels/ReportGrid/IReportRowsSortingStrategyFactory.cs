/*
 * Returns either the default sorting strategy or the games sorting strategy.
 */
namespace TelvaRia.Core.ViewModels.ReportGrid
{
    public interface IReportRowsSortingStrategyFactory
    {
        IReportRowsSortingStrategy GetDefaultStrategy();

        IReportRowsSortingStrategy GetGamesStrategy();
    }
}
