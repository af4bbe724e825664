/*
 * Report line for a count report that decides, per column, whether video exists and fetches the
 * matching pitch clips.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel
{
    public sealed class CountReportLineViewModel : ReportLineViewModel<CountReport, CountReportResult>
    {
        internal CountReportLineViewModel(ReportViewModel<CountReport> report, CountReportResult model)
            : base(report, model)
        {
        }

        protected override bool CanShowVideo(object column)
        {
            // With no row model or no column there is nothing to look up, so no video is offered.
            if (Model is null || column is null)
            {
                return false;
            }

            // The column must be a CountReportColumn; any other type makes the cast throw.
            var count = Model[(CountReportColumn)column];
            return count.Count > 0;
        }

        /// <summary>
        /// Forwards the filter, the count report kind, this row's model and the column to the asset
        /// service.
        /// </summary>
        protected override Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, object column) => Report.DataProvider.Assets.GetPitchAssets(filter, DataPanelReports.Count, Model, (CountReportColumn)column);
    }
}
