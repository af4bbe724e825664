/*
 * Returns either the default row factory or the games row factory.
 */
namespace TelvaRia.Core.ViewModels.ReportGrid
{
    public interface IReportLineViewModelFactoryProvider
    {
        IReportLineViewModelFactory GetDefaultFactory();

        IReportLineViewModelFactory GetGamesFactory();
    }
}
