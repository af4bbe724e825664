/*
 * Creates a new LeaderboardReportProvider for each report row, passing every one the same data
 * provider and expressions factory this factory was given.
 */
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.Services.Reporting;

public class LeaderboardReportProviderFactory : ILeaderboardReportProviderFactory
{
    private readonly IDataProvider _dataProvider;
    private readonly ILeaderboardsExpressionsFactory _expressionsFactory;

    public LeaderboardReportProviderFactory(IDataProvider dataProvider, ILeaderboardsExpressionsFactory expressionsFactory)
    {
        _dataProvider = dataProvider;
        _expressionsFactory = expressionsFactory;
    }

    public ILeaderboardReportProvider GetReportProvider(IReportRow reportRow) =>
        new LeaderboardReportProvider(reportRow, _dataProvider, _expressionsFactory);
}
