/*
 * Connects one pitch report row to its video clips. A column can show video only when the row
 * holds pitches for it, and the clips are then loaded through the report's data provider for that
 * column.
 */
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public sealed class PitchReportLineViewModel(
    ReportViewModel<DesiPitchingReport> report, 
    PitchReportResult model) : ReportLineViewModel<DesiPitchingReport, PitchReportResult>(report, model)
{
    protected override Boolean CanShowVideo(Object? column)
    {
        // The column must be a boxed PitchReportColumn, or the cast throws; a null gives false
        // first.
        return Model != null && column != null && Model[(PitchReportColumn)column].Count > 0;
    }

    protected override Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, Object? column)
    {
        return Report.DataProvider.Assets.GetPitchAssets(filter, DataPanelReports.Pitch, Model, (PitchReportColumn)column!);
    }
}
