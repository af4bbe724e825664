/*
 * Builds the rows of the hitting-approach report, where each approach row can open to show one
 * child row per pitch type. The rows are rebuilt whenever a new report model is set. They come
 * from the saved layout if there is one, otherwise from the top-level results. Each expand or
 * collapse, seen through ItemChanged, inserts or removes child rows and then copies the shown rows
 * back into the model's SavedResults.
 */
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Common.Services;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using System.Reactive.Linq;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public sealed class HittingApproachReportViewModel : ReportViewModel<DesiHittingReport>
{
    /// <summary>
    /// Change tracking must stay on, or ItemChanged never reports the IsExpanded changes the
    /// constructor listens for.
    /// </summary>
    public IReactiveList<HittingApproachReportLineViewModel> Results { get; } = new ReactiveList<HittingApproachReportLineViewModel>
    {
        ChangeTrackingEnabled = true
    };

    public HittingApproachReportViewModel(
        IDataService dataProvider,
        INavigationStateProvider navigationStateProvider,
        INotificationService notificationService,
        IDataPanelStateProvider dataPanelState,
        IDataFilterStateProvider dataFilterState)
        : base(dataProvider, navigationStateProvider, notificationService, dataPanelState, dataFilterState)
    {
        Results.ItemChanged.Where(e => e.PropertyName == nameof(HittingApproachReportLineViewModel.IsExpanded))
            .Subscribe(e =>
            {
                OnExpanded(e.Sender, e.Sender.IsExpanded);
                // Runs after OnExpanded, so the saved layout already includes the child rows just
                // added or removed.
                SaveResults();
            });
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        if (Model == null)
        {
            // A null model leaves the current rows as they are.
            return;
        }

        InitResults();
    }

    public override void SetModel(Object? model)
    {
        if (!(model is DesiHittingReport))
        {
            // Any other model type is ignored and the previous model stays in place.
            return;
        }
        base.SetModel(model);
    }

    private void InitResults()
    {
        Results.Clear();

        if (!Model.SavedResults.Any())
        {
            // With no saved layout, only rows without the PitchType flag are shown, ordered by
            // HittingApproachRow, all closed.
            Results.AddRange(Model.Results
                .Where(r => !r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType))
                .OrderBy(r => r.HittingApproachRow)
                .Select(r => new HittingApproachReportLineViewModel(this, r)));
            return;
        }

        // Each saved entry is matched against Model.Results on seven fields, and every match is
        // added, so rows come back in saved order with their child rows.
        using (Results.SuppressChangeNotifications())
        {
            Model.SavedResults.DoNow(d =>
            {
                Model.Results
                    .Where(w => w.PitchReportId == d.PitchReportId && w.HittingApproachRow == d.HittingApproachRow && w.HandPosition == d.HandPosition &&
                                w.Stride == d.Stride && w.BatterLegKick == d.BatterLegKick && w.SwingType == d.SwingType && w.PitchType == d.PitchType)
                    .DoNow(dd => { Results.Add(new HittingApproachReportLineViewModel(this, dd)); });
            });
            Results.DoNow(d =>
            {
                // Child rows already came back from the saved list, so only the flag is restored:
                // a row opens if any saved pitch-type entry shares its HittingApproachRow.
                d.IsExpanded = Model?.SavedResults.Where(r => Equals(r.HittingApproachRow, d.Model.HittingApproachRow) && r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType)).Any() ?? false;
            });
        }
    }

    private void SaveResults()
    {
        // Replaces the saved layout with the models of all shown rows, parents and children, in
        // display order.
        Model.SavedResults.Clear();
        Model.SavedResults.AddRange(Results.Select(s => s.Model));
    }

    private void OnExpanded(HittingApproachReportLineViewModel viewModel, Boolean expanded)
    {
        if (viewModel.IsPitchType)
        {
            // Pitch-type child rows cannot open or close further rows.
            return;
        }

        var index = Results.IndexOf(viewModel);

        if (index == -1)
        {
            return;
        }

        if (viewModel.IsExpanded)
        {
            // Children go straight after their parent, ordered by PitchType; a parent at index 2
            // with three pitch types gets rows 3, 4 and 5.
            Results.InsertRange(index + 1, Model.Results
                .Where(r => Equals(r.HittingApproachRow, viewModel.Model.HittingApproachRow) &&
                            r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType))
                .OrderBy(r => r.PitchType)
                .Select(r =>
                       new HittingApproachReportLineViewModel(this, r)));
        }
        else
        {
            // Counts the shown pitch-type rows with the parent's HittingApproachRow and removes
            // that many after it; index 2 with three children removes rows 3 to 5.
            var reportsCount = Results.Count(vm => Equals(vm.Model.HittingApproachRow, viewModel.Model.HittingApproachRow)
                                                   && vm.Model.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType));
            Results.RemoveRange(index + 1, reportsCount);
        }
    }
}
