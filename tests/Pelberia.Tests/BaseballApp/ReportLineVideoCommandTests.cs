using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Common.Services;
using Pelberia.Tests.Baseball;
using ReactiveUI;

namespace Pelberia.Tests.BaseballApp;

// A report row offers video only for a column of its own report that holds at least one event.
public class ReportLineVideoCommandTests
{
    [Fact]
    public void A_baserunning_row_plays_video_only_for_a_column_with_events()
    {
        var report = new BaserunningReportViewModel(FakeOf.Create<IDataService>(), FakeOf.Create<INavigationStateProvider>(),
            FakeOf.Create<INotificationService>(), FakeOf.Create<IDataPanelStateProvider>(),
            new MessageBusDataFilterStateProvider(new MessageBus()));
        var result = new BaserunningReportResult(BaserunningReportGeneral.BaserunningReportRow.OVERALL, "report");
        result[BaserunningReportColumn.OverallSB].Count = 2;

        var line = new BaserunningReportLineViewModel(report, result);

        Assert.True(line.VideoCommand.CanExecute(BaserunningReportColumn.OverallSB));
        Assert.False(line.VideoCommand.CanExecute(BaserunningReportColumn.OverallCS));
        Assert.False(line.VideoCommand.CanExecute(CountReportColumn.Total));
    }
}

// The Left/Right Splits rows under a split (a pitch type, then its pitch results) are its sub-rows, which the report's views
// name by IsFirstSubRow and IsSecondSubRow (no row was ever either, so the pitch types and results showed blank).
public class ReportLineSubRowTests
{
    [Fact]
    public void The_left_right_splits_pitch_type_and_result_rows_are_its_sub_rows()
    {
        var report = new PitchSummaryReportViewModel(FakeOf.Create<IDataService>(), FakeOf.Create<INavigationStateProvider>(),
            FakeOf.Create<INotificationService>(), FakeOf.Create<IDataPanelStateProvider>(),
            new MessageBusDataFilterStateProvider(new MessageBus()), FakeOf.Create<IConfigurationProvider>());
        var split = PitchSummaryReportRow.OverallAndHand.Overall;

        var pitchType = new PitchSummaryReportLineViewModel(report, new PitchSummaryReportResult(split, Pelberia.Baseball.Model.Games.PitchType.Curveball, "report"));
        var pitchResult = new PitchSummaryReportLineViewModel(report,
            new PitchSummaryReportResult(split, Pelberia.Baseball.Model.Games.PitchType.Curveball, PitchSummaryReportRow.PitchResult.Ball, "report"));

        Assert.True(pitchType.IsFirstSubRow);
        Assert.False(pitchType.IsSecondSubRow);
        Assert.True(pitchResult.IsSecondSubRow);
        Assert.False(new PitchSummaryReportLineViewModel(report, new PitchSummaryReportResult(split, "report")).IsFirstSubRow);
    }
}
