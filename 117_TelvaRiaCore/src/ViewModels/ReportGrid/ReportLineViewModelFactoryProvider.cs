/*
 * Hands out report line factories: the default one builds multi-line rows, the games one builds
 * game rows, and each call returns a new instance.
 */
namespace TelvaRia.Core.ViewModels.ReportGrid
{
    public class ReportLineViewModelFactoryProvider : IReportLineViewModelFactoryProvider
    {
        public IReportLineViewModelFactory GetDefaultFactory()
        {
            return new ReportMultiLineViewModelFactory();
        }

        public IReportLineViewModelFactory GetGamesFactory()
        {
            return new GameReportLineViewModelFactory();
        }
    }
}
