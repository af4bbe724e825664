/*
 * Runs LoadLeaderboardReports over 23 teams against a proxy data server and a stub expressions
 * factory. The stub writes each request's team ids into the expression string. The proxy records
 * that string and answers with one empty report per id. The recorded strings therefore show how
 * the provider split the teams, and the report count shows that the batches' rows were joined.
 */
using System.Reflection;
using System.Threading;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;
using EntityId = Pelberia.Baseball.Model.EntityId;

namespace Pelberia.Tests.TelvaRia;

// A leaderboard asks the data server for its teams a batch at a time: each request holds only its
// batch's teams, the progress is told after each batch, and the rows of all batches come back.
public class LeaderboardReportProviderTests
{
    private sealed class ExpressionsFactory : ILeaderboardsExpressionsFactory
    {
        /// <summary>
        /// The batch's team Iids are joined with commas, which lets the server proxy recover the
        /// batch. The first batch, for example, gives "1,2,...,10".
        /// </summary>
        public ReportExpressionDescriptor BuildMainExpressionDescriptor(IReportRow reportRow, ReportType reportType,
            ICompositeFilter compositeFilter, TeamFilter teamsFilter, bool withAdditionalStats) =>
            new(string.Join(",", teamsFilter.TeamsIds.Select(id => id.Iid)), null);

        public string BuildGamesPlayedExpression(IReportRow reportRow, ReportType reportType,
            ICompositeFilter compositeFilter, TeamFilter teamsFilter) => "played";
    }

    // The data server: one report row per team of the request.
    public class DataServer : DispatchProxy
    {
        public List<string> Requests { get; } = new();

        /// <summary>
        /// Every call made through the IDataProvider proxy lands here, and any method other than
        /// GenerateReportWithAdditionalStats fails the test. Single() also requires exactly one
        /// descriptor per request.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            Assert.Equal(nameof(IDataProvider.GenerateReportWithAdditionalStats), targetMethod!.Name);
            var teams = ((List<ReportExpressionDescriptor>)args![0]!).Single().EventsExpressionString;
            Requests.Add(teams);
            return Task.FromResult(teams.Split(',').Select(_ => new CustomReport()).ToList());
        }
    }

    [Fact]
    public async Task TheTeamsAreAskedForInBatchesOfTenWithTheProgressAfterEach()
    {
        var dataProvider = DispatchProxy.Create<IDataProvider, DataServer>();
        var provider = new LeaderboardReportProvider(null!, dataProvider, new ExpressionsFactory());
        var teamsFilter = new TeamFilter();
        teamsFilter.SetTeamsIds(Enumerable.Range(1, 23).Select(i => new EntityId(i.ToString(), (uint)i)).ToArray());
        var progress = new List<double>();

        var reports = await provider.LoadLeaderboardReports(ReportType.TeamOffensive, teamsFilter, null!, false, progress.Add, CancellationToken.None);

        Assert.Equal(23, reports.Count);
        Assert.Equal(new[] { "1,2,3,4,5,6,7,8,9,10", "11,12,13,14,15,16,17,18,19,20", "21,22,23" }, ((DataServer)(object)dataProvider).Requests);
        // After batch k of 3 the expected progress is 100·k/3: about 33.3, about 66.7, then 100.
        Assert.Equal(new[] { 100.0 / 3, 200.0 / 3, 100.0 }, progress);
    }
}
