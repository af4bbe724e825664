/*
 * Builds the expandable row list of a pitch summary report from the model's flat result set and
 * keeps its expansion state in the model between loads. A model change rebuilds Results either as
 * the top-level Total rows or from the saved snapshot. Expanding a row inserts its child rows
 * directly below it, and collapsing removes them. Each change to a row's IsExpanded or
 * IsSubExpanded flag goes through the ItemChanged subscription, which adjusts the rows and then
 * rewrites the snapshot, so InitResults and SaveResults share Model.SavedResults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public sealed class PitchSummaryReportViewModel : ReportViewModel<PitchSummaryReport>
{
    /// <summary>
    /// Supplies IsBaseball, which picks the pitch type sort order for inserted child rows.
    /// </summary>
    private readonly IConfigurationProvider _configurationProvider;

    public PitchSummaryReportViewModel(
        IDataService dataProvider,
        INavigationStateProvider navigationStateProvider,
        INotificationService notificationService,
        IDataPanelStateProvider dataPanelState,
        IDataFilterStateProvider dataFilterState,
        IConfigurationProvider configurationProvider)
        : base(
            dataProvider,
            navigationStateProvider,
            notificationService,
            dataPanelState,
            dataFilterState)
    {
        _configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
        // Rows are added or removed only when a row goes from no flag set to one, or back to none.
        // Flipping the second flag while the first is set only saves. Example: IsExpanded turns
        // true while IsSubExpanded is false, so children are inserted; if IsSubExpanded then turns
        // true, the other flag is already set and the list is left alone. The snapshot is saved on
        // every flag change.
        Results.ItemChanged
            .Where(e => e.PropertyName == nameof(e.Sender.IsExpanded) || e.PropertyName == nameof(e.Sender.IsSubExpanded))
            .Subscribe(e =>
            {
                var otherFlagSet = e.PropertyName == nameof(e.Sender.IsExpanded) ? e.Sender.IsSubExpanded : e.Sender.IsExpanded;
                if (!otherFlagSet)
                    OnExpanded(e.Sender, e.Sender.IsExpanded || e.Sender.IsSubExpanded);
                SaveResults();
            });
    }

    /// <summary>
    /// Change tracking makes ItemChanged report property changes of lines in the list, which drives
    /// the expansion logic.
    /// </summary>
    public IReactiveList<PitchSummaryReportLineViewModel> Results { get; } = new ReactiveList<PitchSummaryReportLineViewModel> { ChangeTrackingEnabled = true };

    private bool _isGroupedCounts = true;
    public bool IsGroupedCounts { get => _isGroupedCounts; set => this.RaiseAndSetIfChanged(ref _isGroupedCounts, value); }
    private bool _isAllCount;
    public bool IsAllCount { get => _isAllCount; set => this.RaiseAndSetIfChanged(ref _isAllCount, value); }

    public override void SetModel(object model)
    {
        // Models of other types are ignored, so the base class is only handed a
        // PitchSummaryReport.
        if (!(model is PitchSummaryReport))
            return;
        base.SetModel(model);
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        // A null model leaves the current rows in place.
        if (Model == null)
            return;
        InitResults();
    }

    /// <summary>
    /// With a snapshot, each saved entry is matched to results with equal report id, player, pitch
    /// type, row level, hand, result type and pitch result. The matches are added in saved order
    /// with the saved flags. The flags are set before a line joins the list, so change tracking
    /// does not see them and child rows already in the snapshot are not inserted again.
    /// </summary>
    private void InitResults()
    {
        Results.Clear();
        // Without a snapshot, only the Total rows are shown, ordered by OverallAndHand and
        // collapsed.
        if (!Model.SavedResults.Any())
            Results.AddRange(Model.Results
                .Where(r => IsTotalRow(r.MyResultType))
                .OrderBy(r => r.OverallAndHand).Select(r => new PitchSummaryReportLineViewModel(this, r)));
        else
            using (Results.SuppressChangeNotifications())
                Model.SavedResults.DoNow(d =>
                    Model.Results.Where(w =>
                        w.PitchReportId == d.PitchReportId &&
                        w.Player == d.Player &&
                        w.PitchType == d.PitchType &&
                        w.MyResultType == d.MyResultType &&
                        w.OverallAndHand == d.OverallAndHand &&
                        w.ResultType == d.ResultType &&
                        w.PitchResult == d.PitchResult).DoNow(dd =>
                        Results.Add(new PitchSummaryReportLineViewModel(this, dd)
                        {
                            IsExpanded = d.IsExpanded,
                            IsSubExpanded = d.IsSubExpanded
                        })));
    }

    /// <summary>
    /// Copies each line's flags onto its result, then replaces the snapshot with the results of all
    /// displayed lines in display order, children included.
    /// </summary>
    private void SaveResults()
    {
        Results.DoNow(s =>
        {
            s.Model.IsExpanded = s.IsExpanded;
            s.Model.IsSubExpanded = s.IsSubExpanded;
        });
        Model.SavedResults.Clear();
        Model.SavedResults.AddRange(Results.Select(s => s.Model));
    }

    #region Row display logic

    // The model builds three levels: Total (overall and hand), Major_FirstRow (pitch type) and
    // Major_SecondRow (pitch type and pitch result).
    private static bool IsTotalRow(MajorRowAndSubRow row) =>
        row == MajorRowAndSubRow.Total;

    private static bool IsFirstSubRow(MajorRowAndSubRow row) =>
        row == MajorRowAndSubRow.Total;

    private static bool IsMajorFirstSubRow(MajorRowAndSubRow row) =>
        row == MajorRowAndSubRow.Major_FirstRow;

    private static bool IsMajorSecondSubRow(MajorRowAndSubRow row) =>
        row == MajorRowAndSubRow.Major_SecondRow;

    /// <summary>
    /// The second-level sub-rows: pitch type and pitch result.
    /// </summary>
    private static bool IsLongerSecondSubRowRow(MajorRowAndSubRow row) =>
        row == MajorRowAndSubRow.Major_SecondRow;

    /// <summary>
    /// Compares against the pitch type of the given line's result.
    /// </summary>
    private static bool IsEqualsPitchTypeRow(PitchSummaryReportLineViewModel viewModel, PitchSummaryReportResult r) =>
        viewModel.Model.PitchType.Equals(r.PitchType);

    private static bool IsEqualsOverallAndHandRow(PitchSummaryReportRow.OverallAndHand? overallAndHand, PitchSummaryReportResult r) =>
        r.OverallAndHand.Equals(overallAndHand);

    #endregion

    #region Dynamic row management

    /// <summary>
    /// A line reporting both IsSecondSubRow and IsFirstSubRow is left untouched.
    /// </summary>
    private void OnExpanded(PitchSummaryReportLineViewModel viewModel, bool expanded)
    {
        if (viewModel.IsSecondSubRow && viewModel.IsFirstSubRow)
            return;
        RowsOperations(viewModel, Results);
    }

    /// <summary>
    /// On expand, a Total row gets the Major_FirstRow rows of its OverallAndHand. Any other row
    /// gets the Major_SecondRow rows that share its OverallAndHand and pitch type. Both sets are
    /// ordered by the pitch type sort index and inserted right after the row.
    /// </summary>
    private void RowsOperations(PitchSummaryReportLineViewModel viewModel, IReactiveList<PitchSummaryReportLineViewModel> row)
    {
        var index = row.IndexOf(viewModel);
        if (viewModel.IsExpanded || viewModel.IsSubExpanded)
        {
            if (IsTotalRow(viewModel.Model.MyResultType) || IsFirstSubRow(viewModel.Model.MyResultType))
            {
                row.InsertRange(index + 1, Model.Results
                    .Where(r => IsEqualsOverallAndHandRow(viewModel.Model.OverallAndHand, r) && IsMajorFirstSubRow(r.MyResultType))
                    .OrderBy(r => r.PitchType.GetTypeSortIndex(_configurationProvider.IsBaseball))
                    .Select(r => new PitchSummaryReportLineViewModel(this, r)));
            }
            else
            {
                row.InsertRange(index + 1, Model.Results
                    .Where(r => IsEqualsOverallAndHandRow(viewModel.Model.OverallAndHand, r) && IsEqualsPitchTypeRow(viewModel, r) && IsLongerSecondSubRowRow(r.MyResultType))
                    .OrderBy(r => r.PitchType.GetTypeSortIndex(_configurationProvider.IsBaseball))
                    .Select(r => new PitchSummaryReportLineViewModel(this, r)));
            }
            return;
        }

        // Collapsing counts matching rows across the whole list and removes that many directly
        // below the row, so it relies on all of them sitting there. Example: a Total row at index
        // 0 with three pitch type rows, one of them expanded to two result rows, gives a count of
        // five and removes indices 1 to 5.
        if (IsTotalRow(viewModel.Model.MyResultType) || IsFirstSubRow(viewModel.Model.MyResultType))
        {
            var count = row.Count(vm =>
                IsEqualsOverallAndHandRow(viewModel.Model.OverallAndHand, vm.Model) &&
                (IsMajorSecondSubRow(vm.Model.MyResultType) || IsMajorFirstSubRow(vm.Model.MyResultType)));
            row.RemoveRange(index + 1, count);
        }
        else
        {
            var count = row.Count(vm =>
                IsEqualsOverallAndHandRow(viewModel.Model.OverallAndHand, vm.Model) &&
                IsEqualsPitchTypeRow(viewModel, vm.Model) &&
                IsLongerSecondSubRowRow(vm.Model.MyResultType));
            row.RemoveRange(index + 1, count);
        }
    }

    #endregion
}
