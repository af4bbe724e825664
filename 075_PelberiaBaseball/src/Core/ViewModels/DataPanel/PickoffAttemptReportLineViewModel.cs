/*
 * Connects one pickoff-attempt report row to its video clips. A column can show video only when
 * the row holds entries for it, and the clips are then loaded through the report's data provider.
 */
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public sealed class PickoffAttemptReportLineViewModel(
    ReportViewModel<PickoffAttemptReport> report, 
    PickoffAttemptReportResult model) : ReportLineViewModel<PickoffAttemptReport, PickoffAttemptReportResult>(report, model)
{
    protected override Boolean CanShowVideo(Object? column)
    {
        // The column must be a boxed PickoffAttemptReportColumn, or the cast throws; a null column
        // or model gives false first.
        return Model != null && column != null && Model[(PickoffAttemptReportColumn)column].Count > 0;
    }

    protected override Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, Object? column)
    {
        return Report.DataProvider.Assets.GetPitchAssets(filter, DataPanelReports.PickoffAttempt, Model, (PickoffAttemptReportColumn)column!);
    }
}
