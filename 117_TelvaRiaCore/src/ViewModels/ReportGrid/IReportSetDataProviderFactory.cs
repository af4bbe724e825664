namespace TelvaRia.Core.ViewModels.ReportGrid;

/// <summary>
/// Each report set gets its own provider.
/// </summary>
public interface IReportSetDataProviderFactory
{
    IReportSetDataProvider GetDataProvider(ReportsSetViewModelBase parentSet);
}
