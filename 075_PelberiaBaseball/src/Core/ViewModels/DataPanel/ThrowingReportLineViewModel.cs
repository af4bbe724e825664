/*
 * Serves rows of the throwing report. It enables video for a column only when the row counts plays
 * there, and fetches those plays as Throwing report assets for the filter, row and column.
 */
using Pelberia.Baseball.Core.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Data.Service;
using static Pelberia.Helpers;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DataFilters;
using DataFilter = Pelberia.Baseball.Model.DataFilters.DataFilter;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public sealed class ThrowingReportLineViewModel : ReportLineViewModel<ThrowingReport, ThrowingReportResult>
{
	public ThrowingReportLineViewModel(ReportViewModel<ThrowingReport> report, ThrowingReportResult model) : base(report, model) { }

	protected override bool CanShowVideo(object column)
	{
		// A null model or column disables video; otherwise column must be a ThrowingReportColumn,
		// because it is cast before indexing the row.
		if (Model == null || column == null)
			return false;
		return Model[(ThrowingReportColumn)column].Count > 0;
	}
	protected override Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, object column)
	{
		return Report.DataProvider.Assets.GetPitchAssets(filter, Pelberia.Baseball.Model.DataPanel.DataPanelReports.Throwing, Model, (ThrowingReportColumn) column);
	}
}
