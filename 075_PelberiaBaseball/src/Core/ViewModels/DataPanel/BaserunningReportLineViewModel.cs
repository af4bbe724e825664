/*
 * Connects one baserunning report row to video: it decides per column whether clips exist and
 * fetches them through the data service's asset store.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel
{
	public sealed class BaserunningReportLineViewModel: ReportLineViewModel<BaserunningReport, BaserunningReportResult>
	{
		public BaserunningReportLineViewModel(ReportViewModel<BaserunningReport> report, BaserunningReportResult model) : base(report, model)
		{
		}

		protected override bool CanShowVideo(object column)
		{
			// False when there is no model or the column is not a baserunning column; otherwise
			// true only if that column has entries.
			if (Model is null || column is not BaserunningReportColumn value)
			{
				return false;
			}

			return Model[value].Count > 0;
		}

		protected override async Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, object column)
		{
			// A null column unboxes to a null column value, while an object of any other type
			// throws InvalidCastException.
			return await Report.DataProvider.Assets.GetPitchAssets(filter, DataPanelReports.Baserunning, Model, (BaserunningReportColumn?)column);
		}
	}
}
