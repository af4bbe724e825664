/*
 * Represents one basic-stats report row. It re-announces MeasureVelocity whenever the velocity
 * unit changes, so bindings pick up the new unit. It records which distribution table is being
 * viewed for telemetry and fetches video clips for a column from the data service's asset store.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model;
using Pelberia.Common;
using Pelberia.Baseball.Core.Services.Telemetry;
using System;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel
{
	public sealed class BasicStatsReportLineViewModel : ReportLineViewModel<BasicStatsReport, BasicStatsReportResult>
	{
		private readonly ILocalizationStateProvider _localizationStateProvider;
		private readonly ILocalizationService _localization;

		public BasicStatsReportLineViewModel(ReportViewModel<BasicStatsReport> report, BasicStatsReportResult model,
			ILocalizationStateProvider localizationStateProvider,
			ILocalizationService localization)
			: base(report, model)
		{
			_localizationStateProvider = localizationStateProvider ?? throw new ArgumentNullException(nameof(localizationStateProvider));
			_localization = localization ?? throw new ArgumentNullException(nameof(localization));
			// Listening is tied to this row's disposables, so the subscription ends when the row
			// is disposed.
			_localizationStateProvider.CurrentMeasureVelocityChanged
				.Listen(this, () => { this.RaisePropertyChanged(nameof(MeasureVelocity)); })
				.DisposeWith(this);
		}

		public MeasureVelocity MeasureVelocity => _localization.MeasureVelocity;

		protected override void UpdateReportTabTelemetryForPlay(object column)
		{
			// The column is not used: telemetry is keyed only by the row's distribution table,
			// mapped to a name, and -1 is passed as the second argument.
			string distributionName =
				ReportsTelemetryHelper.MapBasicStatsDistributionTable(Model.DistributionTable);
			Report.DataPanelState.SetCurrentReportTabTelemetry(distributionName, -1);
		}

		/// <summary>
		/// Lets code outside the class hierarchy trigger the same telemetry update with a typed
		/// column.
		/// </summary>
		internal void TrackReportTabTelemetryForPlay(BasicStatsReportColumn? column)
		{
			UpdateReportTabTelemetryForPlay(column);
		}

		/// <summary>
		/// False when there is no model or no column; otherwise true only if the row has entries
		/// for that column (a count above zero).
		/// </summary>
		protected override bool CanShowVideo(object column)
		{
			if (Model is null || column is not BasicStatsReportColumn value)
			{
				return false;
			}

			return Model[value].Count > 0;
		}

		protected override async Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, object column)
		{
			// A null column unboxes to a null column value; any non-column object throws
			// InvalidCastException.
			return await Report.DataProvider.Assets.GetPitchAssets(filter, DataPanelReports.BasicStats, Model, (BasicStatsReportColumn?)column);
		}
	}
}
