/*
 * Wraps one pitch summary result as a report row whose cells can open video of the pitches behind
 * them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public class PitchSummaryReportLineViewModel : ReportLineViewModel<PitchSummaryReport, PitchSummaryReportResult>
{
    public PitchSummaryReportLineViewModel(ReportViewModel<PitchSummaryReport> report, PitchSummaryReportResult model) : base(report, model)
    {
    }

    /// <summary>
    /// Video is offered only when the model and column exist and the result's entry for that column
    /// is non-empty; the column object is cast to the pitch summary column enum.
    /// </summary>
    protected override bool CanShowVideo(object column) =>
        Model != null && column != null && Model[(PitchSummaryReportColumn)column].Count > 0;

    /// <summary>
    /// Hands the filter, the PitchSummary report kind, this row's result and the column to the
    /// asset service.
    /// </summary>
    protected override Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, object column) =>
        Report.DataProvider.Assets.GetPitchAssets(filter, DataPanelReports.PitchSummary, Model, (PitchSummaryReportColumn)column);
}
