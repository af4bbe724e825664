namespace TelvaRia.Core.ViewModels.ReportGrid;

/// <summary>
/// Each report set gets its own provider.
/// </summary>
public interface IReportSetDataProviderFactory
{
    IReportSetDataProvider GetDataProvider(ReportsSetViewModelBase parentSet);
}

/// <summary>
/// The data provider factory of the games report sets (games data providers).
/// </summary>
public interface IReportSetGamesDataProviderFactory : IReportSetDataProviderFactory
{
}
