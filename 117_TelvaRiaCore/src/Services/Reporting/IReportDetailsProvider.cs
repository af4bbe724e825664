/*
 * Loads details for one report row as a tagging report. The factory hands out one of three
 * providers: disabled, game or lineup.
 */
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Reporting;

public interface IReportDetailsProvider
{
    /// <summary>
    /// The token comes before the optional grouping, so a caller that passes a grouping must also
    /// pass a token.
    /// </summary>
    Task<TaggingReport> GetReportDetails(IReportRow reportRow, CancellationToken token, string additionalGrouping = null);
}

public interface IReportDetailsProviderFactory
{
    IReportDetailsProvider GetDisabledProvider();
    IReportDetailsProvider GetGameProvider();
    IReportDetailsProvider GetLineupProvider();
}
