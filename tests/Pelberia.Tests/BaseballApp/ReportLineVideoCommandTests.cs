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
