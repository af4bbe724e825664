/*
 * Connects one row of the hitting-approach report to its video clips. A column can show video only
 * when the row has pitches for it, and those pitches are then loaded through the report's data
 * provider.
 */
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public sealed class HittingApproachReportLineViewModel(
    ReportViewModel<DesiHittingReport> report, 
    HittingApproachReportResult model) : ReportLineViewModel<DesiHittingReport, HittingApproachReportResult>(report, model)
{
    protected override Boolean CanShowVideo(Object? column)
    {
        // The column arrives as an object and must be a boxed HittingApproachReportColumn, or the
        // cast throws; a null column or null Model returns false before the cast.
        return Model != null && column != null && Model[(HittingApproachReportColumn)column].Count > 0;
    }

    protected override Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, Object? column)
    {
        // The null-forgiving cast assumes a real column; a null would fail when it is unboxed.
        return Report.DataProvider.Assets.GetPitchAssets(filter, DataPanelReports.HittingApproach, Model, (HittingApproachReportColumn)column!);
    }
}
