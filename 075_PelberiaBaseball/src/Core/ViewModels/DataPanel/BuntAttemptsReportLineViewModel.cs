/*
 * Backs one row of the bunt-attempts report, deciding per column whether video exists and fetching
 * that column's pitch assets through the report's data provider.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

/// <summary>
/// The BuntAttemptsReportLineViewModel.
/// </summary>
public sealed class BuntAttemptsReportLineViewModel : ReportLineViewModel<BuntAttemptsReport, BuntAttemptsReportResult>
{
	public BuntAttemptsReportLineViewModel(
		ReportViewModel<BuntAttemptsReport> report,
		BuntAttemptsReportResult? model) :
		base(report, model)
	{
	}

	protected override bool CanShowVideo(object? column)
	{
		// Video is offered only when both a model and a column exist and that column's count is
		// above zero.
		if (Model is null || column == null)
		{
			return false;
		}
		return Model[(BuntAttemptsReportColumn)column].Count > 0;
	}

	protected override Task<IEnumerable<VideoAsset>> GetPitchAssets(
		DataFilter? filter,
		object? column)
	{
		// The column is unboxed to BuntAttemptsReportColumn, so a value of another type throws.
		return Report.DataProvider.Assets.GetPitchAssets(
			filter,
			DataPanelReports.BuntAttempts,
			Model,
			(BuntAttemptsReportColumn)column!);
	}
}
