/*
 * Builds the rows of the pickoff-attempt report, one per player, each able to open pitch-type
 * child rows. A new model clears the list and adds the top-level rows. ItemChanged reports
 * IsExpanded changes, and these insert or remove that player's child rows directly below the
 * parent. Nothing is saved back to the model, so each new model starts with all rows closed.
 */
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Common.Services;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using System.Reactive.Linq;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public sealed class PickoffAttemptReportViewModel : ReportViewModel<PickoffAttemptReport>
{
    public IReactiveList<PickoffAttemptReportLineViewModel> Results { get; } = new ReactiveList<PickoffAttemptReportLineViewModel>
    {
        ChangeTrackingEnabled = true
    };

    public PickoffAttemptReportViewModel(
        IDataService dataProvider,
        INavigationStateProvider navigationStateProvider,
        INotificationService notificationService,
        IDataPanelStateProvider dataPanelState,
        IDataFilterStateProvider dataFilterState)
        : base(dataProvider, navigationStateProvider, notificationService, dataPanelState, dataFilterState)
    {
        // This relies on ChangeTrackingEnabled being set on Results.
        Results.ItemChanged.Where(e => e.PropertyName == nameof(PickoffAttemptReportLineViewModel.IsExpanded))
            .Subscribe(e => OnExpanded(e.Sender, e.Sender.IsExpanded));
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        if (Model == null)
        {
            return;
        }

        Results.Clear();

        // Top-level rows are the results without the PitchType flag, ordered by Player.
        Results.AddRange(Model.Results
            .Where(r => !r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType))
            .OrderBy(r => r.Player)
            .Select(r => new PickoffAttemptReportLineViewModel(this, r)));
    }

    public override void SetModel(Object? model)
    {
        if (!(model is PickoffAttemptReport))
        {
            return;
        }
        base.SetModel(model);
    }

    private void OnExpanded(PickoffAttemptReportLineViewModel viewModel, Boolean expanded)
    {
        if (viewModel.IsPitchType)
        {
            // Pitch-type child rows do not open further rows.
            return;
        }

        var index = Results.IndexOf(viewModel);

        if (viewModel.IsExpanded)
        {
            // Adds that player's pitch-type results right after the parent, ordered by PitchType.
            Results.InsertRange(index + 1, Model.Results
                .Where(r => Object.Equals(r.Player, viewModel.Model.Player) && r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType))
                .OrderBy(r => r.PitchType)
                .Select(r => new PickoffAttemptReportLineViewModel(this, r)));
        }
        else
        {
            // Removes as many rows after the parent as there are shown pitch-type rows for the
            // same player; a parent at index 0 with two children removes rows 1 and 2.
            var reportsCount = Results.Count(vm => Object.Equals(vm.Model.Player, viewModel.Model.Player)
                                                   && vm.Model.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType));
            Results.RemoveRange(index + 1, reportsCount);
        }
    }
}
