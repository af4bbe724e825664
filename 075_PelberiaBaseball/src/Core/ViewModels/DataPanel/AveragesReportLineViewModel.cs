/*
 * Represents one row of the averages report, binding an AveragesReportResult to its owning report
 * through the shared line view model base.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel
{
    public sealed class AveragesReportLineViewModel : ReportLineViewModel<AveragesReport, AveragesReportResult>
    {
        internal AveragesReportLineViewModel(ReportViewModel<AveragesReport> report, AveragesReportResult model)
            : base(report, model)
        {

        }

        /// <summary>
        /// Video is offered only when a result model exists, a column is given, and the result's
        /// entry for that column is non-empty. The column must be an AveragesReportColumn or the
        /// cast throws.
        /// </summary>
        protected override bool CanShowVideo(object column)
        {
            return Model != null && column != null && Model[(AveragesReportColumn)column].Count > 0;
        }

        protected override Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, object column)
        {
            return Task.FromResult<IEnumerable<VideoAsset>>(new List<VideoAsset>());
        }
    }
}
