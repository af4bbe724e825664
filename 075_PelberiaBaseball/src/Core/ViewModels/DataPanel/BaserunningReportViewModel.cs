/*
 * Shows the baserunning report as a list of row view models that is rebuilt from the model every
 * time it changes; a null model leaves the current rows in place.
 */
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel
{
	public sealed class BaserunningReportViewModel: ReportViewModel<BaserunningReport>
	{
		public BaserunningReportViewModel(IDataService dataProvider,
			INavigationStateProvider navigationStateProvider,
			INotificationService notificationService,
			IDataPanelStateProvider dataPanelState,
			IDataFilterStateProvider dataFilterState)
			: base(dataProvider, navigationStateProvider, notificationService, dataPanelState, dataFilterState)
		{
		}

		public IReactiveList<BaserunningReportLineViewModel> Results { get; } =
			new ReactiveList<BaserunningReportLineViewModel> { ChangeTrackingEnabled = true };

		public override void SetModel(object model)
		{
			base.SetModel(model);
		}

		protected override void OnModelChanged()
		{
			base.OnModelChanged();

			if (Model is null)
			{
				return;
			}

			// The list is cleared and refilled rather than patched. Pitch-type breakdown rows are
			// left out, and the remaining rows appear in BaserunningReportRow order.
			Results.Clear();
			Results.AddRange(
				Model.Results
					.Where(r => r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType) is false)
					.OrderBy(r => r.BaserunningReportRow)
					.Select(r => new BaserunningReportLineViewModel(this, r)));
		}
	}
}
