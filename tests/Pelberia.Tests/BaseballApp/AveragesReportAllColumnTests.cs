/*
 * Builds a single averages report row through AveragesReportViewModel and checks the row's
 * VideoCommand. The Line helper wraps one result in a report, hands the report to the view model
 * with SetModel, and returns the one line view model made from it. Only the state provider and the
 * notification service differ between the two tests.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.Services;
using Pelberia.Tests.Baseball;
using ReactiveUI;

namespace Pelberia.Tests.BaseballApp;

// The averages report's "All" column passes AveragesReportColumn.Total, which reads the row's
// AllPitches: a row with pitches there plays their video, a column without events does not.
public class AveragesReportAllColumnTests
{
    [Fact]
    public void The_all_column_plays_video_of_the_rows_pitches()
    {
        var line = Line(FakeOf.Create<IDataPanelStateProvider>(), FakeOf.Create<INotificationService>());
        Assert.True(line.VideoCommand.CanExecute(AveragesReportColumn.Total));
        // Walks has nothing to play because Line sets only AllPitches.Count, so the same command
        // refuses it.
        Assert.False(line.VideoCommand.CanExecute(AveragesReportColumn.Walks));
    }

    // Playing a cell awaits the row's pitch assets: the fetch completes and loading ends.
    [Fact]
    public void Playing_a_cell_gets_its_pitch_assets_and_ends_loading()
    {
        // A MessageBus-backed provider is used so LoadingVideoAssets can be read back once the
        // command has run.
        var state = new MessageBusDataPanelStateProvider(new MessageBus());
        // ShowMessage answers with an already finished Task of true, so a prompt on the play path
        // cannot hold the command open.
        Line(state, FakeOf.Create<INotificationService>(("ShowMessage", Task.FromResult<bool?>(true))))
            .VideoCommand.Execute(AveragesReportColumn.Total);
        Assert.False(state.LoadingVideoAssets.GetCurrentOrDefault());
    }

    /// <summary>
    /// Assert.Single fails if SetModel produced no lines or more than one.
    /// </summary>
    private static AveragesReportLineViewModel Line(IDataPanelStateProvider state, INotificationService notifications)
    {
        // The eight division names become Division entries whose numeric ids run from i + 1, so
        // AmericanLeagueEast gets 1 and NpbPac gets 8; DataFilter is constructed from these
        // constants.
        var dbConstants = FakeOf.Create<IDbConstantsService>(
            new[] { "AmericanLeagueEast", "AmericanLeagueCentral", "AmericanLeagueWest", "NationalLeagueEast", "NationalLeagueCentral", "NationalLeagueWest", "NpbCnt", "NpbPac" }
                .Select((name, i) => (name, (object?)new Division(new EntityId($"64e7000000000000000001{i:00}", (uint)i + 1), name, name, null!)))
                .ToArray());
        var report = new AveragesReport(new DataFilter(dbConstants));
        var player = new Player(new EntityId("64e700000000000000000001", 1), new EntityId("570aaedc46c5d11de0f8c0bd", 2),
            "Sam", "Brook", Hand.Right, Hand.Left, null, null, null);
        var row = new AveragesReportResult(player, "averages");
        // A count of 3 is what lets the Total column play.
        row.AllPitches.Count = 3;
        report.Results.Add(row);

        var view = new AveragesReportViewModel(FakeOf.Create<IDataService>(), FakeOf.Create<INavigationStateProvider>(),
            notifications, state, new MessageBusDataFilterStateProvider(new MessageBus()), FakeOf.Create<IConfigurationProvider>());
        view.SetModel(report);
        return Assert.Single(view.Results);
    }
}
