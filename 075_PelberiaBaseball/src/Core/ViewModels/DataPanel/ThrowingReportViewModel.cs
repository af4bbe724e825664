/*
 * Shows a throwing report as a flat, ordered list of line view models that acts like a collapsible
 * tree. Total rows open into subtotal, sub-subtotal, bip-type (Major_FirstRow) and detail
 * (Major_SecondRow) rows, and which levels exist and which keys link them depend on the row's
 * ThrowingRow. When a line's IsExpanded or IsSubExpanded flag changes, OnExpanded sends it to one
 * of five RowsOperations methods, which insert the child rows straight below the line or remove
 * the block beneath it. SaveResults then copies the visible rows into Model.SavedResults, and when
 * a model arrives InitResults replays that saved list to rebuild the same rows and flags.
 * Model.Results is the full pool of rows, while Results holds only what is on screen, in screen
 * order.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public sealed class ThrowingReportViewModel : ReportViewModel<ThrowingReport>
{
    /// <summary>
    /// Change tracking is turned on so that ItemChanged reports property changes of the contained
    /// line view models, which the constructor's subscription needs. Results is the display order,
    /// and the index arithmetic in every RowsOperations method assumes that a line's children sit
    /// in one block directly below it.
    /// </summary>
    public IReactiveList<ThrowingReportLineViewModel> Results { get; } =
        new ReactiveList<ThrowingReportLineViewModel>
        {
            ChangeTrackingEnabled = true
        };

    public ThrowingReportViewModel(
        IDataService dataProvider,
        INavigationStateProvider navigationStateProvider,
        INotificationService notificationService,
        IDataPanelStateProvider dataPanelState,
        IDataFilterStateProvider dataFilterState) :
        base(dataProvider, navigationStateProvider, notificationService, dataPanelState, dataFilterState)
    {
        // Only the two expansion flags start any work. Other property changes of a line pass
        // through the filter and do nothing.
        Results.ItemChanged.Where(e => e.PropertyName == nameof(e.Sender.IsExpanded) ||
                                       e.PropertyName == nameof(e.Sender.IsSubExpanded)).Subscribe(e =>
        {
            // The second argument is true while either flag is set. Each Rows method still reads
            // IsExpanded and IsSubExpanded itself to choose between inserting and removing.
            OnExpanded(e.Sender, e.Sender.IsExpanded || e.Sender.IsSubExpanded);
            // Runs after the rows have changed, so the saved list matches what is now on screen,
            // including the rows just inserted or removed.
            SaveResults();
        });
    }

    #region Public Methods

    public override void SetModel(object model)
    {
        // A model of any other type is dropped without an error, and the current model and rows
        // stay as they were.
        if (model is not ThrowingReport)
            return;

        base.SetModel(model);
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        // With a null model, Results is not rebuilt and keeps its current lines. Only a non-null
        // model rebuilds the list.
        if (Model == null)
            return;

        InitResults();
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Rebuilds Results from scratch for the current model. If nothing is saved, only the Total
    /// rows appear. Otherwise the saved rows are matched back to Model.Results and their open state
    /// is restored, so a report reopens in the shape it was left in.
    /// </summary>
    private void InitResults()
    {
        // Cleared first so that rows from a previous model never stay mixed in with the new one.
        Results.Clear();

        if (!Model.SavedResults.Any())
        {
            // Example: if Results holds Total rows for OVERALL and THROWTYPE, the list shows just
            // those two lines, ordered by ThrowingRow, both closed.
            Results.AddRange(Model.Results
                .Where(r => r.MyResultType == MajorRowAndSubRow.Total)
                .OrderBy(r => r.ThrowingRow)
                .Select(r => new ThrowingReportLineViewModel(this, r)));

            return;
        }

        // The row rebuild and the flag restore share one suppression block. The flags are set only
        // after every saved row is back in Results, because each restorer below searches Results
        // for the line it marks.
        using (Results.SuppressChangeNotifications())
        {
            // Each saved entry is matched to live rows that are equal on all ten key fields. The
            // rows therefore come back in saved order but carry the current model's figures. A
            // saved entry with no match adds nothing, and one that matches several live rows adds
            // each of them.
            Model.SavedResults.DoNow(d =>
            {
                Model.Results.Where(w => Equals(d.ThrowingRow, w.ThrowingRow) &&
                                         d.ThrowTypeRow == w.ThrowTypeRow &&
                                         d.ThrowPositionRow == w.ThrowPositionRow &&
                                         d.AsCutoffRow == w.AsCutoffRow &&
                                         d.AsCutoffYesRow == w.AsCutoffYesRow &&
                                         d.ThrowAccuracyRow == w.ThrowAccuracyRow &&
                                         d.OffTargetRow == w.OffTargetRow &&
                                         d.BipType == w.BipType &&
                                         d.AllBuntAndFlyBalls == w.AllBuntAndFlyBalls &&
                                         d.MyResultType == w.MyResultType).DoNow(dd =>
                    {
                        Results.Add(new ThrowingReportLineViewModel(this, dd));
                    });
            });

            // Second pass: every saved row is offered to all six restorer calls. Most of them
            // return at once unless the row's ThrowingRow and MyResultType fit the level they
            // handle, so each row normally affects only its own branch.
            foreach (var saveItem in Model.SavedResults)
            {
                // OVERALL and THROWNOUTBYFIELDER have no subtotal level, so Total opens straight
                // into bip-type rows. The filter f => true adds no extra key to the lookups.
                SetExpandedFirstRow(ThrowingRowGeneraL.ThrowingRow.OVERALL, saveItem,
                    MajorRowAndSubRow.Total, MajorRowAndSubRow.Major_FirstRow, f => true);

                SetExpandedFirstRow(ThrowingRowGeneraL.ThrowingRow.THROWNOUTBYFIELDER, saveItem,
                    MajorRowAndSubRow.Total, MajorRowAndSubRow.Major_FirstRow, f => true);

                // THROWTYPE: Total opens into one SubTotal per ThrowTypeRow, then into bip-type
                // rows. The filter keeps the subtotal-level and bip-type lookups within the saved
                // row's own ThrowTypeRow.
                SetExpandedSubTotal(ThrowingRowGeneraL.ThrowingRow.THROWTYPE, saveItem, MajorRowAndSubRow.Total,
                    MajorRowAndSubRow.SubTotal, MajorRowAndSubRow.SubTotal,
                    MajorRowAndSubRow.Major_FirstRow, f => f.ThrowTypeRow == saveItem.ThrowTypeRow);

                // THROWTOPOSITION follows the same shape as THROWTYPE, keyed by ThrowPositionRow.
                SetExpandedSubTotal(ThrowingRowGeneraL.ThrowingRow.THROWTOPOSITION, saveItem, MajorRowAndSubRow.Total,
                    MajorRowAndSubRow.SubTotal, MajorRowAndSubRow.SubTotal,
                    MajorRowAndSubRow.Major_FirstRow, f => f.ThrowPositionRow == saveItem.ThrowPositionRow);

                // AS CUTOFF can go up to four levels below Total. Here the Total line is always
                // handled, and the deeper levels are restored only for the Yes subtotal.
                SetExpandedSubTotalTwoRowsConst(
                    ThrowingRowGeneraL.ThrowingRow.ASCUTOFF,
                    saveItem,
                    f => f.AsCutoffRow == saveItem.AsCutoffRow,
                    f => saveItem.AsCutoffYesRow == f.AsCutoffYesRow,
                    f => f.AsCutoffYesRow != ThrowingRowGeneraL.AsCutoffYesRow.None);

                // THROWACCURACY has two shapes: OnTarget has one level fewer than OffTarget, and
                // the method branches on the saved row's ThrowAccuracyRow.
                SetExpandedSubTotalTwoRowsConst(
                    ThrowingRowGeneraL.ThrowingRow.THROWACCURACY,
                    saveItem,
                    f => f.ThrowAccuracyRow == saveItem.ThrowAccuracyRow,
                    f => saveItem.OffTargetRow == f.OffTargetRow,
                    f => f.OffTargetRow != ThrowingRowGeneraL.OffTargetRow.None,
                    true);
            }
        }
    }

    /// <summary>
    /// Restores a line that has one level of bip-type rows beneath it. The majorRow line is opened
    /// when any saved row of type subRow passes func. Each bip-type line is sub-opened when saved
    /// detail rows exist for its BipType. Example for OVERALL with the saved list [Total, FirstRow
    /// AllBunts, three SecondRow AllBunts]: the Total line becomes IsExpanded, the AllBunts line
    /// becomes IsSubExpanded, and the AllFlyBalls line is set to not sub-expanded.
    /// </summary>
    private void SetExpandedFirstRow(
        ThrowingRowGeneraL.ThrowingRow throwingRow,
        ThrowingReportResult saveItem,
        MajorRowAndSubRow majorRow,
        MajorRowAndSubRow subRow,
        Func<ThrowingReportResult, bool> func)
    {
        if (saveItem.ThrowingRow != throwingRow)
            return;

        SetExpandedTotalFirstRow(throwingRow, saveItem, majorRow, subRow, func);

        // Both bip types are checked on every call, whatever the saved row's own BipType. Each
        // value is computed from the whole saved list, so the result does not depend on which
        // saved row triggered it.
        SetExpandedSecondRowAllBuntAndFlyBalls(throwingRow, saveItem,
            ThrowingRowGeneraL.BipType.AllBunts, func);

        SetExpandedSecondRowAllBuntAndFlyBalls(throwingRow, saveItem,
            ThrowingRowGeneraL.BipType.AllFlyBalls, func);
    }

    /// <summary>
    /// Two-level restore. First the Total line is opened if any saved SubTotal exists for this
    /// ThrowingRow. Then SetExpandedFirstRow handles the subtotal line and its bip-type lines,
    /// narrowed by func to the saved row's own key.
    /// </summary>
    private void SetExpandedSubTotal(
        ThrowingRowGeneraL.ThrowingRow throwingRow,
        ThrowingReportResult saveItem,
        MajorRowAndSubRow majorRow,
        MajorRowAndSubRow subRow,
        MajorRowAndSubRow majorSubRow,
        MajorRowAndSubRow subSubRow,
        Func<ThrowingReportResult, bool> func)
    {
        if (saveItem.ThrowingRow != throwingRow)
            return;

        // At the Total level no subkey narrows the search, so the first Total line of this
        // ThrowingRow is the one marked.
        SetExpandedTotalFirstRow(throwingRow, saveItem, majorRow, subRow,
            f => true);

        // Here majorSubRow and subSubRow become the majorRow and subRow of SetExpandedFirstRow,
        // for example SubTotal and Major_FirstRow for THROWTYPE.
        SetExpandedFirstRow(throwingRow, saveItem, majorSubRow, subSubRow, func);
    }

    /// <summary>
    /// Sets IsExpanded on one line: the first line in Results with this ThrowingRow and type
    /// majorRow that passes func. The line is set open only when the saved list holds at least one
    /// row of type subrow, the next level down, that passes the same filter; otherwise it is set to
    /// false. Nothing happens unless the saved row itself has type majorRow.
    /// </summary>
    private void SetExpandedTotalFirstRow(
        ThrowingRowGeneraL.ThrowingRow throwingRow,
        ThrowingReportResult saveItem,
        MajorRowAndSubRow majorRow,
        MajorRowAndSubRow subrow,
        Func<ThrowingReportResult, bool> func)
    {
        if (saveItem.MyResultType != majorRow)
            return;

        var findVmSubRow =
            Results.FirstOrDefault(f => f.Model.ThrowingRow == throwingRow &&
                                        func(f.Model) &&
                                        f.Model.MyResultType == majorRow);

        // If no such line was rebuilt into Results, there is nothing to mark.
        if (findVmSubRow == null)
            return;

        // Example: a THROWTYPE Total line with saved SubTotal rows becomes expanded. If the saved
        // list holds only that Total row, the result is false and the line stays closed.
        findVmSubRow.IsExpanded = Model.SavedResults.Any(w => w.ThrowingRow == throwingRow &&
                                                              func(w) &&
                                                              w.MyResultType == subrow);
    }

    /// <summary>
    /// Bip-type lines are restored through IsSubExpanded. The Rows methods treat either flag as
    /// open, so this flag alone keeps their detail rows in place. The method returns unless the
    /// saved row is itself a bip-type row.
    /// </summary>
    private void SetExpandedSecondRowAllBuntAndFlyBalls(
        ThrowingRowGeneraL.ThrowingRow throwingRow,
        ThrowingReportResult saveItem,
        ThrowingRowGeneraL.BipType bipType,
        Func<ThrowingReportResult, bool> func)
    {
        if (saveItem.MyResultType != MajorRowAndSubRow.Major_FirstRow)
            return;

        var findVmSubRow = Results.FirstOrDefault(f => f.Model.ThrowingRow == throwingRow &&
                                                       func(f.Model) &&
                                                       f.Model.BipType == bipType &&
                                                       f.Model.MyResultType == MajorRowAndSubRow
                                                           .Major_FirstRow);

        if (findVmSubRow == null)
            return;

        // The ball-type rows (Major_SecondRow) are the detail rows under a bip-type row.
        findVmSubRow.IsSubExpanded = Model.SavedResults.Any(w =>
            w.ThrowingRow == throwingRow &&
            func(w) &&
            w.BipType == bipType &&
            w.MyResultType == MajorRowAndSubRow.Major_SecondRow);
    }

    /// <summary>
    /// Restores AS CUTOFF and THROWACCURACY, whose subtotals do not all have the same depth. The
    /// branches below build their own key filters from saveItem.
    /// </summary>
    private void SetExpandedSubTotalTwoRowsConst(
        ThrowingRowGeneraL.ThrowingRow throwingRow,
        ThrowingReportResult saveItem,
        Func<ThrowingReportResult, bool> func,
        Func<ThrowingReportResult, bool> funcForSubSection,
        Func<ThrowingReportResult, bool> funcForSubSectionNonNone,
        bool isTarget = false)
    {
        // This call does not check saveItem.ThrowingRow, so it acts on any saved Total row. Its
        // result depends only on throwingRow and the saved SubTotal rows, so repeated calls set
        // the same value.
        SetExpandedTotalFirstRow(throwingRow, saveItem, MajorRowAndSubRow.Total,
            MajorRowAndSubRow.SubTotal,
            f => true);

        // Only the Yes (as cutoff) subtotal has the extra cutoff-option level. Other cutoff subtotals
        // stop at the Total level here.
        if (throwingRow == ThrowingRowGeneraL.ThrowingRow.ASCUTOFF &&
            saveItem.AsCutoffRow == ThrowingRowGeneraL.AsCutoffRow.Yes)
            SetExpandedSubSubSubTotalRow(throwingRow, saveItem,
                MajorRowAndSubRow.SubTotal, MajorRowAndSubRow.Major_SubSubTotal,
                MajorRowAndSubRow.Major_SubSubTotal, MajorRowAndSubRow.Major_FirstRow,
                f => f.AsCutoffRow == saveItem.AsCutoffRow,
                f => Equals(f.AsCutoffRow, saveItem.AsCutoffRow) && Equals(f.AsCutoffYesRow, saveItem.AsCutoffYesRow),
                f => f.AsCutoffRow == saveItem.AsCutoffRow && f.AsCutoffYesRow == saveItem.AsCutoffYesRow &&
                     f.BipType == saveItem.BipType);

        // Accuracy rows are restored in one of two shapes depending on ThrowAccuracyRow. Any other
        // accuracy value gets only the Total line restored by the call above.
        if (throwingRow == ThrowingRowGeneraL.ThrowingRow.THROWACCURACY &&
            saveItem.ThrowingRow == throwingRow)
        {
            // OnTarget goes straight from subtotal to bip-type rows.
            // RowsOperationsAccuracy inserts it the same way.
            if (saveItem.ThrowAccuracyRow == ThrowingRowGeneraL.ThrowAccuracyRow.OnTarget)
                SetExpandedSubTotal(throwingRow, saveItem, MajorRowAndSubRow.Total,
                    MajorRowAndSubRow.SubTotal, MajorRowAndSubRow.SubTotal, MajorRowAndSubRow.Major_FirstRow,
                    f => f.ThrowAccuracyRow == saveItem.ThrowAccuracyRow);

            // OffTarget has an off-target level between the subtotal and the bip-type rows, so it is
            // restored through the three-level path.
            if (saveItem.ThrowAccuracyRow == ThrowingRowGeneraL.ThrowAccuracyRow.OffTarget)
                SetExpandedSubSubSubTotalRow(throwingRow, saveItem,
                    MajorRowAndSubRow.SubTotal, MajorRowAndSubRow.Major_SubSubTotal,
                    MajorRowAndSubRow.Major_SubSubTotal, MajorRowAndSubRow.Major_FirstRow,
                    f => f.ThrowAccuracyRow == saveItem.ThrowAccuracyRow,
                    f => f.ThrowAccuracyRow == saveItem.ThrowAccuracyRow && f.OffTargetRow == saveItem.OffTargetRow,
                    f => f.ThrowAccuracyRow == saveItem.ThrowAccuracyRow && f.OffTargetRow == saveItem.OffTargetRow &&
                         f.BipType == saveItem.BipType);
        }
    }

    /// <summary>
    /// Three-level restore below Total. The majorRow line (SubTotal) opens when saved rows of type
    /// subRow (Major_SubSubTotal) pass func. The sub-subtotal line and its bip-type lines then
    /// follow through SetExpandedFirstRowOfSubSubTotal, using secondFunc and thirdFunc. The Total
    /// line itself is handled by the caller.
    /// </summary>
    private void SetExpandedSubSubSubTotalRow(
        ThrowingRowGeneraL.ThrowingRow throwingRow,
        ThrowingReportResult saveItem,
        MajorRowAndSubRow majorRow,
        MajorRowAndSubRow subRow,
        MajorRowAndSubRow majorSubRow,
        MajorRowAndSubRow subSubRow,
        Func<ThrowingReportResult, bool> func,
        Func<ThrowingReportResult, bool> secondFunc,
        Func<ThrowingReportResult, bool> thirdFunc)
    {
        if (saveItem.ThrowingRow != throwingRow)
            return;

        SetExpandedTotalFirstRow(throwingRow, saveItem, majorRow, subRow,
            func);

        // Example: for AS CUTOFF Yes with saved SubTotal(Yes), SubSubTotal(Yes, option) and
        // FirstRow(Yes, option, AllBunts), the SubTotal and SubSubTotal lines are opened. The
        // AllBunts line is sub-opened only if saved detail rows with the same keys exist.
        SetExpandedFirstRowOfSubSubTotal(throwingRow, saveItem, majorSubRow, subSubRow,
            secondFunc, thirdFunc);
    }

    /// <summary>
    /// thirdFunc also requires the saved row's BipType. Of the two bip-type calls below, only the
    /// one whose bipType equals saveItem.BipType can find a line.
    /// </summary>
    private void SetExpandedFirstRowOfSubSubTotal(
        ThrowingRowGeneraL.ThrowingRow throwingRow,
        ThrowingReportResult saveItem,
        MajorRowAndSubRow majorRow,
        MajorRowAndSubRow subRow,
        Func<ThrowingReportResult, bool> secondFunc,
        Func<ThrowingReportResult, bool> thirdFunc)
    {
        if (saveItem.ThrowingRow != throwingRow)
            return;

        SetExpandedTotalFirstRow(throwingRow, saveItem, majorRow, subRow,
            secondFunc);

        SetExpandedSecondRowAllBuntAndFlyBalls(throwingRow, saveItem,
            ThrowingRowGeneraL.BipType.AllBunts, thirdFunc);

        SetExpandedSecondRowAllBuntAndFlyBalls(throwingRow, saveItem,
            ThrowingRowGeneraL.BipType.AllFlyBalls, thirdFunc);
    }

    /// <summary>
    /// Routes a flag change to the Rows method for the line's ThrowingRow. Each handler finds the
    /// line's position itself and edits Results in place.
    /// </summary>
    private void OnExpanded(ThrowingReportLineViewModel viewModel, bool expanded)
    {
        // A line with both IsSecondSubRow and IsFirstSubRow set is left alone: no rows are added
        // or removed for it.
        if (viewModel.IsSecondSubRow && viewModel.IsFirstSubRow)
            return;

        switch (viewModel.Model.ThrowingRow)
        {
            case ThrowingRowGeneraL.ThrowingRow.THROWTYPE:
                RowsOperationsThrowType(viewModel, Results);
                break;
            case ThrowingRowGeneraL.ThrowingRow.THROWTOPOSITION:
                RowsOperationsThrowPosition(viewModel, Results);
                break;
            case ThrowingRowGeneraL.ThrowingRow.ASCUTOFF:
                RowsOperationsAsCutoff(viewModel, Results);
                break;
            case ThrowingRowGeneraL.ThrowingRow.THROWACCURACY:
                RowsOperationsAccuracy(viewModel, Results);
                break;
            // ThrowingRow values without their own case, such as OVERALL and THROWNOUTBYFIELDER,
            // use the two-level layout.
            default:
                RowsOperations(viewModel, Results);
                break;
        }
    }

    /// <summary>
    /// Stores the visible rows' models, in screen order, as the model's saved list, which
    /// InitResults replays to rebuild the same view. The list is cleared first so entries from an
    /// earlier state cannot linger.
    /// </summary>
    private void SaveResults()
    {
        Model.SavedResults.Clear();

        Model.SavedResults.AddRange(Results.Select(s => s.Model));
    }

    #endregion

    #region Operations

    /// <summary>
    /// Two-level handler: a Total line toggles its bip-type rows, and a bip-type line toggles its
    /// detail rows. Opening inserts the children right after the line. Closing counts matching rows
    /// across the whole list and removes that many from just below the line.
    /// </summary>
    private void RowsOperations(ThrowingReportLineViewModel viewModel, IReactiveList<ThrowingReportLineViewModel> row)
    {
        var index = row.IndexOf(viewModel);

        // A line that is not in Results leaves the list unchanged.
        if (index == -1)
            return;

        // A line counts as open while either flag is set. The removal path below runs only when
        // both are clear.
        if (viewModel.IsExpanded || viewModel.IsSubExpanded)
        {
            // Bip-type rows are inserted in BipType order.
            if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
                row.InsertRange(index + 1,
                    Model.Results.Where(r => Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                                             r.MyResultType == MajorRowAndSubRow.Major_FirstRow)
                        .OrderBy(r => r.BipType)
                        .Select(r => new ThrowingReportLineViewModel(this, r)));

            // Detail rows are ordered by AllBuntAndFlyBalls.GetTypeSortIndex(), not by the raw
            // field value.
            if (viewModel.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow)
                row.InsertRange(index + 1,
                    Model.Results.Where(r =>
                            Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                            Equals(r.BipType, viewModel.Model.BipType) &&
                            r.MyResultType == MajorRowAndSubRow.Major_SecondRow)
                        .OrderBy(r => r.AllBuntAndFlyBalls.GetTypeSortIndex())
                        .Select(r => new ThrowingReportLineViewModel(this, r)));
            // Returning here leaves the removal code below for the closed case only.
            return;
        }

        // Total and SubTotal rows drop their bip-type rows and the detail rows below
        // them. Any other row drops only the detail rows that share its BipType.
        var vmCount = viewModel.Model.MyResultType == MajorRowAndSubRow.Total ||
                      viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal
            ? row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                (vm.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow))
            : row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                Equals(vm.Model.BipType, viewModel.Model.BipType) &&
                vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow);


        // Example: a Total line at index 0 has AllBunts at 1, its three detail rows at 2 to 4, and
        // AllFlyBalls at 5. Closing it counts 2 bip-type rows plus 3 detail rows, 5 in all, and
        // removes indexes 1 to 5. Because the count covers the whole list, all such rows must sit
        // in this block.
        row.RemoveRange(index + 1, vmCount);
    }

    /// <summary>
    /// Three-level handler for THROWTYPE. Total opens one SubTotal per ThrowTypeRow, a SubTotal
    /// opens the bip-type rows of that throw type, and a bip-type line opens its detail rows. Each
    /// collapse uses the same keys as the matching insert and takes in every deeper level.
    /// </summary>
    private void RowsOperationsThrowType(ThrowingReportLineViewModel viewModel,
        IReactiveList<ThrowingReportLineViewModel> row)
    {
        var index = row.IndexOf(viewModel);

        if (index == -1)
            return;

        if (viewModel.IsExpanded || viewModel.IsSubExpanded)
        {
            // Subtotals are ordered by ThrowTypeRow.GetTypeSortIndex().
            if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
                row.InsertRange(index + 1,
                    Model.Results.Where(r => Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                                             r.MyResultType == MajorRowAndSubRow.SubTotal)
                        .OrderBy(r => r.ThrowTypeRow.GetTypeSortIndex())
                        .Select(r => new ThrowingReportLineViewModel(this, r)));

            // These bip-type rows keep Model.Results order, since there is no OrderBy here.
            if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
                row.InsertRange(index + 1,
                    Model.Results.Where(r => Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                                             Equals(r.ThrowTypeRow, viewModel.Model.ThrowTypeRow) &&
                                             r.MyResultType == MajorRowAndSubRow.Major_FirstRow)
                        .Select(r => new ThrowingReportLineViewModel(this, r)));

            if (viewModel.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow)
                row.InsertRange(index + 1,
                    Model.Results.Where(r =>
                            Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                            Equals(r.ThrowTypeRow, viewModel.Model.ThrowTypeRow) &&
                            Equals(r.BipType, viewModel.Model.BipType) &&
                            r.MyResultType == MajorRowAndSubRow.Major_SecondRow)
                        .OrderBy(r => r.AllBuntAndFlyBalls.GetTypeSortIndex())
                        .Select(r => new ThrowingReportLineViewModel(this, r)));
            return;
        }

        // The collapse uses separate checks for each row type. Only one of them can match, because
        // a line has a single MyResultType.
        if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
        {
            // Closing Total removes every subtotal, bip-type and detail row of this ThrowingRow,
            // whichever subtotal they sit under.
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                (vm.Model.MyResultType == MajorRowAndSubRow.SubTotal ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow));
            row.RemoveRange(index + 1, vmCount);
        }

        if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
        {
            // Only rows with this subtotal's ThrowTypeRow are counted, so other open subtotals
            // keep their children.
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                Equals(vm.Model.ThrowTypeRow, viewModel.Model.ThrowTypeRow) &&
                (vm.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow));
            row.RemoveRange(index + 1, vmCount);
        }

        if (viewModel.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow)
        {
            // Only the detail rows of this throw type and BipType are counted.
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                Equals(vm.Model.ThrowTypeRow, viewModel.Model.ThrowTypeRow) &&
                Equals(vm.Model.BipType, viewModel.Model.BipType) &&
                vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow);
            row.RemoveRange(index + 1, vmCount);
        }
    }

    /// <summary>
    /// Same three-level shape as RowsOperationsThrowType, keyed by ThrowPositionRow instead of
    /// ThrowTypeRow.
    /// </summary>
    private void RowsOperationsThrowPosition(ThrowingReportLineViewModel viewModel,
        IReactiveList<ThrowingReportLineViewModel> row)
    {
        var index = row.IndexOf(viewModel);

        if (index == -1)
            return;

        if (viewModel.IsExpanded || viewModel.IsSubExpanded)
        {
            if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
                row.InsertRange(index + 1,
                    Model.Results.Where(r => Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                                             r.MyResultType == MajorRowAndSubRow.SubTotal)
                        .OrderBy(r => r.ThrowPositionRow.GetTypeSortIndex())
                        .Select(r => new ThrowingReportLineViewModel(this, r)));

            // All selected rows share the line's ThrowPositionRow. Because LINQ OrderBy is stable,
            // this ordering leaves them in Model.Results order.
            if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
                row.InsertRange(index + 1,
                    Model.Results.Where(r => Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                                             Equals(r.ThrowPositionRow, viewModel.Model.ThrowPositionRow) &&
                                             r.MyResultType == MajorRowAndSubRow.Major_FirstRow)
                        .OrderBy(r => r.ThrowPositionRow.GetTypeSortIndex())
                        .Select(r => new ThrowingReportLineViewModel(this, r)));

            if (viewModel.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow)
                row.InsertRange(index + 1,
                    Model.Results.Where(r =>
                            Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                            Equals(r.ThrowPositionRow, viewModel.Model.ThrowPositionRow) &&
                            Equals(r.BipType, viewModel.Model.BipType) &&
                            r.MyResultType == MajorRowAndSubRow.Major_SecondRow)
                        .OrderBy(r => r.AllBuntAndFlyBalls.GetTypeSortIndex())
                        .Select(r => new ThrowingReportLineViewModel(this, r)));
            return;
        }

        if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
        {
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                (vm.Model.MyResultType == MajorRowAndSubRow.SubTotal ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow));
            row.RemoveRange(index + 1, vmCount);
        }

        if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
        {
            // Only rows with this subtotal's ThrowPositionRow are counted, so sibling subtotals
            // keep their children.
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                Equals(vm.Model.ThrowPositionRow, viewModel.Model.ThrowPositionRow) &&
                (vm.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow));
            row.RemoveRange(index + 1, vmCount);
        }

        if (viewModel.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow)
        {
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                Equals(vm.Model.ThrowPositionRow, viewModel.Model.ThrowPositionRow) &&
                Equals(vm.Model.BipType, viewModel.Model.BipType) &&
                vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow);

            row.RemoveRange(index + 1, vmCount);
        }
    }

    /// <summary>
    /// Four-level handler for AS CUTOFF. Total opens the subtotals in Model.Results order. A
    /// subtotal opens the sub-subtotals with the same AsCutoffRow, ordered by the AsCutoffYesRow
    /// sort index. A sub-subtotal opens its bip-type rows, and a bip-type line opens its detail
    /// rows. A subtotal with no matching Major_SubSubTotal rows in Model.Results opens without
    /// adding any rows.
    /// </summary>
    private void RowsOperationsAsCutoff(ThrowingReportLineViewModel viewModel,
        IReactiveList<ThrowingReportLineViewModel> row)
    {
        var index = row.IndexOf(viewModel);

        if (index == -1)
            return;

        if (viewModel.IsExpanded || viewModel.IsSubExpanded)
        {
            if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
                row.InsertRange(index + 1,
                    Model.Results.Where(r => Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                                             r.MyResultType == MajorRowAndSubRow.SubTotal)
                        .Select(r => new ThrowingReportLineViewModel(this, r)));

            if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
                row.InsertRange(index + 1,
                    Model.Results.Where(r => Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                                             Equals(r.AsCutoffRow, viewModel.Model.AsCutoffRow) &&
                                             r.MyResultType == MajorRowAndSubRow.Major_SubSubTotal)
                        .OrderBy(r => r.AsCutoffYesRow.GetTypeSortIndex())
                        .Select(r => new ThrowingReportLineViewModel(this, r)));

            if (viewModel.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal)
                row.InsertRange(index + 1,
                    Model.Results.Where(r =>
                            Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                            Equals(r.AsCutoffRow, viewModel.Model.AsCutoffRow) &&
                            Equals(r.AsCutoffYesRow, viewModel.Model.AsCutoffYesRow) &&
                            r.MyResultType == MajorRowAndSubRow.Major_FirstRow)
                        .Select(r => new ThrowingReportLineViewModel(this, r)));

            if (viewModel.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow)
                row.InsertRange(index + 1,
                    Model.Results.Where(r =>
                            Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                            Equals(r.AsCutoffRow, viewModel.Model.AsCutoffRow) &&
                            Equals(r.AsCutoffYesRow, viewModel.Model.AsCutoffYesRow) &&
                            Equals(r.BipType, viewModel.Model.BipType) &&
                            r.MyResultType == MajorRowAndSubRow.Major_SecondRow)
                        .OrderBy(r => r.AllBuntAndFlyBalls.GetTypeSortIndex())
                        .Select(r => new ThrowingReportLineViewModel(this, r)));
            return;
        }

        // Each collapse removes every deeper row type that shares the closed line's keys. Example:
        // closing the Yes subtotal removes its sub-subtotals and all bip-type and detail rows
        // whose AsCutoffRow is Yes.
        if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
        {
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                (vm.Model.MyResultType == MajorRowAndSubRow.SubTotal ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow));
            row.RemoveRange(index + 1, vmCount);
        }

        if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
        {
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                Equals(vm.Model.AsCutoffRow, viewModel.Model.AsCutoffRow) &&
                (vm.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow));
            row.RemoveRange(index + 1, vmCount);
        }

        if (viewModel.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal)
        {
            // The key is AsCutoffRow plus AsCutoffYesRow, so sibling sub-subtotals under the same
            // subtotal keep their rows.
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                Equals(vm.Model.AsCutoffRow, viewModel.Model.AsCutoffRow) &&
                Equals(vm.Model.AsCutoffYesRow, viewModel.Model.AsCutoffYesRow) &&
                (vm.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow));
            row.RemoveRange(index + 1, vmCount);
        }

        if (viewModel.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow)
        {
            // Detail rows are matched on all four keys of the bip-type line, AsCutoffRow,
            // AsCutoffYesRow, BipType and ThrowingRow.
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                Equals(vm.Model.AsCutoffRow, viewModel.Model.AsCutoffRow) &&
                Equals(vm.Model.AsCutoffYesRow, viewModel.Model.AsCutoffYesRow) &&
                Equals(vm.Model.BipType, viewModel.Model.BipType) &&
                vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow);
            row.RemoveRange(index + 1, vmCount);
        }
    }

    /// <summary>
    /// Accuracy handler with the same four levels as AS CUTOFF, keyed by ThrowAccuracyRow and
    /// OffTargetRow. The exception is that OnTarget subtotals skip the sub-subtotal level.
    /// </summary>
    private void RowsOperationsAccuracy(ThrowingReportLineViewModel viewModel,
        IReactiveList<ThrowingReportLineViewModel> row)
    {
        var index = row.IndexOf(viewModel);

        if (index == -1)
            return;

        if (viewModel.IsExpanded || viewModel.IsSubExpanded)
        {
            // Subtotals are inserted in Model.Results order.
            if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
                row.InsertRange(index + 1,
                    Model.Results.Where(r => Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                                             r.MyResultType == MajorRowAndSubRow.SubTotal)
                        .Select(r => new ThrowingReportLineViewModel(this, r)));

            if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
            {
                // OnTarget skips the off-target level. Every other accuracy subtotal
                // expands into off-target option rows first.
                if (viewModel.Model.ThrowAccuracyRow == ThrowingRowGeneraL.ThrowAccuracyRow.OnTarget)
                    row.InsertRange(index + 1,
                        Model.Results.Where(r => Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                                                 Equals(r.ThrowAccuracyRow, viewModel.Model.ThrowAccuracyRow) &&
                                                 r.MyResultType == MajorRowAndSubRow.Major_FirstRow)
                            .Select(r => new ThrowingReportLineViewModel(this, r)));
                else
                    row.InsertRange(index + 1,
                        Model.Results.Where(r => Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                                                 Equals(r.ThrowAccuracyRow, viewModel.Model.ThrowAccuracyRow) &&
                                                 r.MyResultType == MajorRowAndSubRow
                                                     .Major_SubSubTotal)
                            .Select(r => new ThrowingReportLineViewModel(this, r)));
            }

            // Bip-type rows under a sub-subtotal are matched on OffTargetRow as well as
            // ThrowAccuracyRow.
            if (viewModel.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal)
                row.InsertRange(index + 1,
                    Model.Results.Where(r =>
                            Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                            Equals(r.ThrowAccuracyRow, viewModel.Model.ThrowAccuracyRow) &&
                            Equals(r.OffTargetRow, viewModel.Model.OffTargetRow) &&
                            r.MyResultType == MajorRowAndSubRow.Major_FirstRow)
                        .Select(r => new ThrowingReportLineViewModel(this, r)));

            // OffTargetRow is part of the key at every level below the subtotal, so bip-type rows
            // under OnTarget match on the OffTargetRow value their own model row carries.
            if (viewModel.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow)
                row.InsertRange(index + 1,
                    Model.Results.Where(r =>
                            Equals(r.ThrowingRow, viewModel.Model.ThrowingRow) &&
                            Equals(r.ThrowAccuracyRow, viewModel.Model.ThrowAccuracyRow) &&
                            Equals(r.OffTargetRow, viewModel.Model.OffTargetRow) &&
                            Equals(r.BipType, viewModel.Model.BipType) &&
                            r.MyResultType == MajorRowAndSubRow.Major_SecondRow)
                        .OrderBy(r => r.AllBuntAndFlyBalls.GetTypeSortIndex())
                        .Select(r => new ThrowingReportLineViewModel(this, r)));
            return;
        }

        if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
        {
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                (vm.Model.MyResultType == MajorRowAndSubRow.SubTotal ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow));
            row.RemoveRange(index + 1, vmCount);
        }

        if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
        {
            // The subtotal collapse needs no OnTarget branch. Counting sub-subtotal, bip-type and
            // detail rows with this ThrowAccuracyRow covers both shapes, because an OnTarget block
            // shown on screen has no sub-subtotal rows.
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                Equals(vm.Model.ThrowAccuracyRow, viewModel.Model.ThrowAccuracyRow) &&
                (vm.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow));
            row.RemoveRange(index + 1, vmCount);
        }

        if (viewModel.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal)
        {
            // Only rows with this sub-subtotal's OffTargetRow are counted, so sibling off-target
            // blocks stay in place.
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                Equals(vm.Model.ThrowAccuracyRow, viewModel.Model.ThrowAccuracyRow) &&
                Equals(vm.Model.OffTargetRow, viewModel.Model.OffTargetRow) &&
                (vm.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow ||
                 vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow));
            row.RemoveRange(index + 1, vmCount);
        }

        if (viewModel.Model.MyResultType == MajorRowAndSubRow.Major_FirstRow)
        {
            // Detail rows are matched on ThrowAccuracyRow, OffTargetRow and BipType, the same keys
            // the insert used.
            var vmCount = row.Count(vm =>
                Equals(vm.Model.ThrowingRow, viewModel.Model.ThrowingRow) &&
                Equals(vm.Model.ThrowAccuracyRow, viewModel.Model.ThrowAccuracyRow) &&
                Equals(vm.Model.OffTargetRow, viewModel.Model.OffTargetRow) &&
                Equals(vm.Model.BipType, viewModel.Model.BipType) &&
                vm.Model.MyResultType == MajorRowAndSubRow.Major_SecondRow);

            row.RemoveRange(index + 1, vmCount);
        }
    }

    #endregion
}
