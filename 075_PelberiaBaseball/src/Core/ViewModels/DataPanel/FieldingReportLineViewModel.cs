/*
 * Backs one row of fielding report results: it offers video for a column only when that row counts
 * plays there, and loads pitch video for the row and column through the report's data provider.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public sealed class FieldingReportLineViewModel :
    ReportLineViewModel<FieldingReport, FieldingReportResult>
{
    public FieldingReportLineViewModel(ReportViewModel<FieldingReport> report, FieldingReportResult model) :
        base(report, model)
    {
    }

    protected override bool CanShowVideo(object column)
    {
        if (Model is null || column is null)
            return false;

        // The column is cast to FieldingReportColumn, so a value of another type throws; a count
        // of 0 turns video off.
        return Model[(FieldingReportColumn)column].Count > 0;
    }

    protected override Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, object column)
    {
        return Report.DataProvider.Assets.GetPitchAssets(
            filter, DataPanelReports.Fielding, Model!, (FieldingReportColumn)column);
    }
}
