/*
 * Keeps a flat, expandable list of fielding report rows that mirrors a FieldingReport model and
 * remembers which rows were open. When a line's IsExpanded changes, the matching RowsOperations
 * method inserts or removes its child rows directly below it. Afterwards, SaveResults copies the
 * visible row models into Model.SavedResults. When a new model arrives, InitResults rebuilds the
 * list from that saved snapshot and re-derives each header's expanded flag from which child rows
 * were saved. With no snapshot, it shows only the top-level Total rows. Model.Results is the full
 * set of rows at every level, while Results holds only the rows currently shown.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataPanel;
using static Pelberia.Baseball.Model.DataPanel.FieldingRowGeneral;
using Pelberia.Baseball.Core.Services;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel
{
    /// <summary>
    /// Rows are grouped by FieldingRow, and levels are told apart by MyResultType. The
    /// FieldingType, FieldingDirection and FieldingExtraEffort groups go two levels deep, and every
    /// other group goes one level deep.
    /// </summary>
    public sealed class FieldingReportViewModel : ReportViewModel<FieldingReport>
    {
        /// <summary>
        /// Every dependency is passed straight to the base report view model. The only work done
        /// here is wiring up expansion handling.
        /// </summary>
        public FieldingReportViewModel(IDataService dataProvider,
                                       INavigationStateProvider navigationStateProvider,
                                       INotificationService notificationService,
                                       IDataPanelStateProvider dataPanelState,
                                       IDataFilterStateProvider dataFilterState) : base(dataProvider,
                                                                                        navigationStateProvider,
                                                                                        notificationService,
                                                                                        dataPanelState,
                                                                                        dataFilterState)
        {
            // This only emits because the list below has ChangeTrackingEnabled set, which turns
            // each line's property changes into ItemChanged events. Only IsExpanded changes are
            // handled.
            Results.ItemChanged
                .Where(e => e.PropertyName == nameof(FieldingReportLineViewModel.IsExpanded))
                .Subscribe(e =>
                           {
                               // Rows are added or removed first, so the snapshot saved on the
                               // next line already reflects the new expansion state.
                               OnExpanded(e.Sender, e.Sender.IsExpanded);
                               SaveResults();
                           });
        }

        /// <summary>
        /// The visible rows in display order. A row's children always sit directly after it, and
        /// the expand and collapse logic relies on that.
        /// </summary>
        public IReactiveList<FieldingReportLineViewModel> Results { get; } = new ReactiveList<FieldingReportLineViewModel> {ChangeTrackingEnabled = true};

        /// <inheritdoc />
        public override void SetModel(object? model)
        {
            // Any other model type is ignored silently, so the base is never called and the
            // current model and rows stay as they are.
            if (model is not FieldingReport)
            {
                return;
            }

            base.SetModel(model);
        }

        /// <inheritdoc />
        protected override void OnModelChanged()
        {
            base.OnModelChanged();

            // With a null model the method returns before InitResults, so the previous rows stay
            // in Results rather than being cleared.
            if (Model is null)
            {
                return;
            }

            InitResults();
        }

        private void InitResults()
        {
            // Row levels as the comments name them: FT is the model's Total row, FTFD a SubTotal row and
            // BIPQ a Major_SubSubTotal row.
            // The list is rebuilt from scratch each time the model changes, so no rows from a
            // previous report survive.
            Results.Clear();

            // A non-empty snapshot means the user has expanded or collapsed rows before, so the
            // saved layout is restored instead of the default view.
            if (Model.SavedResults.Any())
            {
                // The whole rebuild is done inside one suppression scope, so bindings see the
                // finished list rather than every single insert.
                using (Results.SuppressChangeNotifications())
                {
                    // Every model result that matches a saved row on all six keys is wrapped and
                    // appended, so the rebuilt list follows the order in which the rows were
                    // saved.
                    Model.SavedResults.DoNow(d =>
                                             {
                                                 Model.Results.Where(w => w.FieldingRow        == d.FieldingRow &&
                                                                          w.FieldingTypeRow    == d.FieldingTypeRow &&
                                                                          w.FieldingDirectionRow == d.FieldingDirectionRow &&
                                                                          w.FieldingExtraEffortRow == d.FieldingExtraEffortRow &&
                                                                          w.BipQuality == d.BipQuality && w.MyResultType == d.MyResultType)
                                                      .DoNow(dd => Results.Add(new FieldingReportLineViewModel(this,
                                                                                                               dd)));
                                             });

                    // Expansion flags are set only after all rows exist, because each header
                    // lookup searches Results for the line to flag.
                    foreach (FieldingReportResult saveItem in Model.SavedResults)
                    {
                        // The OVERALL group has one level of children, so only its Total header
                        // can be flagged. It is flagged when any SubTotal row of that group was
                        // saved.
                        SetExpandedTotalRow(FieldingRow.OVERALL,
                                            saveItem,
                                            MajorRowAndSubRow.Total,
                                            MajorRowAndSubRow.SubTotal,
                                            f => true);
                        // Each of these calls does something only when the saved row belongs to
                        // the named group. For the other groups it does nothing.
                        SetExpandedRow(FieldingRow.FIELDINGTYPE,
                                       saveItem,
                                       f => f.FieldingTypeRow == saveItem.FieldingTypeRow);
                        SetExpandedRow(FieldingRow.FIELDINGDIRECTION,
                                       saveItem,
                                       f => f.FieldingDirectionRow == saveItem.FieldingDirectionRow);
                        SetExpandedRow(FieldingRow.FIELDINGEXTRAEFFORT,
                                       saveItem,
                                       f => f.FieldingExtraEffortRow == saveItem.FieldingExtraEffortRow);
                    }
                }
            }
            else
            {
                // The default view shows only the Total header of each group, collapsed and
                // ordered by GetTypeSortIndex.
                Results.AddRange(Model.Results.Where(r => r.MyResultType == MajorRowAndSubRow.Total)
                                      .OrderBy(r => r.GetTypeSortIndex())
                                      .Select(r => new FieldingReportLineViewModel(this, r)));
            }
        }

        /// <summary>
        /// Restores the expanded flags for a two-level group. For example, take a saved
        /// FIELDINGTYPE SubTotal row with FieldingTypeRow X. The first call does nothing, because
        /// the row is not a Total. The second call finds the visible SubTotal line for X and
        /// expands it only if some saved Major_SubSubTotal row is in FIELDINGTYPE with
        /// FieldingTypeRow X.
        /// </summary>
        private void SetExpandedRow(FieldingRow fieldingRow, FieldingReportResult saveItem, Func<FieldingReportResult, bool> func)
        {
            if (saveItem.FieldingRow == fieldingRow)
            {
                // The Total header's own children are any SubTotal rows of the group, so its
                // filter accepts every row.
                SetExpandedTotalRow(fieldingRow,
                                    saveItem,
                                    MajorRowAndSubRow.Total,
                                    MajorRowAndSubRow.SubTotal,
                                    f => true);
                SetExpandedTotalRow(fieldingRow,
                                    saveItem,
                                    MajorRowAndSubRow.SubTotal,
                                    MajorRowAndSubRow.Major_SubSubTotal,
                                    func);
            }
        }

        /// <summary>
        /// Finds the visible line at level majorRow in the given group that also passes func, then
        /// sets IsExpanded to whether the snapshot holds any row one level down, at subRow, that
        /// passes the same filter. A header with saved children is therefore shown open, and one
        /// without them is shown closed.
        /// </summary>
        private void SetExpandedTotalRow(FieldingRow                 fieldingRow,
                                         FieldingReportResult        saveItem,
                                         MajorRowAndSubRow           majorRow,
                                         MajorRowAndSubRow           subRow,
                                         Func<FieldingReportResult, bool> func)
        {
            // Only saved rows at the header level trigger a lookup. This keeps the check to one
            // per saved header.
            if (saveItem.MyResultType == majorRow)
            {
                FieldingReportLineViewModel? t = Results.FirstOrDefault(f => f.Model.FieldingRow == fieldingRow &&
                                                                             func(f.Model) &&
                                                                             f.Model.MyResultType == majorRow);

                // No visible line matches when the model no longer has that header, and in that
                // case nothing is changed.
                if (t is not null)
                {
                    t.IsExpanded = Model.SavedResults.Any(w => w.FieldingRow == fieldingRow && func(w) && w.MyResultType == subRow);
                }
            }
        }

        /// <summary>
        /// The snapshot is replaced in full on every expand or collapse, so it always equals the
        /// rows on screen, in order.
        /// </summary>
        private void SaveResults()
        {
            Model.SavedResults.Clear();

            Model.SavedResults.AddRange(Results.Select(s => s.Model));
        }

        /// <summary>
        /// Sends an expanded or collapsed line to the handler for its group. Each handler reads
        /// viewModel.IsExpanded itself, so the expanded argument is not used below.
        /// </summary>
        private void OnExpanded(FieldingReportLineViewModel viewModel, bool expanded)
        {
            // A line that reports itself as both first and second sub row is skipped, so its
            // expansion change adds or removes nothing. It is still saved.
            if (viewModel is { IsSecondSubRow: true, IsFirstSubRow: true })
            {
                return;
            }

            switch (viewModel.Model.FieldingRow)
            {
                case FieldingRow.FIELDINGTYPE:
                    RowsOperationsFieldingType(viewModel);

                    break;
                case FieldingRow.FIELDINGDIRECTION:
                    RowsOperationsFieldingDirection(viewModel);

                    break;
                case FieldingRow.FIELDINGEXTRAEFFORT:
                    RowsOperationsExtraEffort(viewModel);

                    break;
                // OVERALL and any other group not listed above have a single child level and go
                // through the generic handler.
                default:
                    RowsOperations(viewModel);

                    break;
            }
        }

        /// <summary>
        /// Handles one-level groups. Expanding inserts every SubTotal row of the group directly
        /// under the header, ordered by BipQuality. Collapsing removes as many lines as there are
        /// visible SubTotal rows of that group, starting just below the header.
        /// </summary>
        private void RowsOperations(FieldingReportLineViewModel viewModel)
        {
            int findIndex = Results.IndexOf(viewModel);

            if (viewModel.IsExpanded)
            {
                // Inserting at findIndex + 1 keeps the children right under their header, which is
                // what the later RemoveRange depends on.
                Results.InsertRange(findIndex + 1,
                                    Model.Results.Where(r => Equals(r.FieldingRow, viewModel.Model.FieldingRow) &&
                                                             r.MyResultType == MajorRowAndSubRow.SubTotal)
                                         .OrderBy(r => r.BipQuality.GetBipQualitySortOrder())
                                         .Select(r => new FieldingReportLineViewModel(this, r)));
            }
            else
            {
                // The count is taken from the visible rows rather than the model, so it matches
                // exactly what the earlier expand inserted.
                int removeCount = Results.Count(vm => Equals(vm.Model.FieldingRow, viewModel.Model.FieldingRow) &&
                                                      vm.Model.MyResultType == MajorRowAndSubRow.SubTotal);

                Results.RemoveRange(findIndex + 1,
                                    removeCount);
            }
        }

        /// <summary>
        /// Handles the FIELDINGTYPE group on two levels. The Total header opens to all SubTotal
        /// rows of the group. Each SubTotal opens to the Major_SubSubTotal rows that share its
        /// FieldingTypeRow. Children are ordered by GetTypeSortIndex, then BipQuality.
        /// </summary>
        private void RowsOperationsFieldingType(FieldingReportLineViewModel viewModel)
        {
            int findIndex = Results.IndexOf(viewModel);

            // A line no longer in Results, for example one removed by collapsing its parent, has
            // no position to insert at or remove from.
            if (findIndex == -1)
            {
                return;
            }

            if (viewModel.IsExpanded)
            {
                // Only the SubTotal level is inserted here. Each SubTotal line then starts
                // collapsed even if it was open before.
                if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
                {
                    Results.InsertRange(findIndex + 1,
                                        Model.Results.Where(r => Equals(r.FieldingRow, viewModel.Model.FieldingRow) &&
                                                                 r.MyResultType == MajorRowAndSubRow.SubTotal)
                                             .OrderBy(r => r.GetTypeSortIndex())
                                             .ThenBy(tb => tb.BipQuality.GetBipQualitySortOrder())
                                             .Select(r => new FieldingReportLineViewModel(this, r)));
                }

                if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
                {
                    Results.InsertRange(findIndex + 1,
                                        Model.Results.Where(r => Equals(r.FieldingRow, viewModel.Model.FieldingRow) &&
                                                                 Equals(r.FieldingTypeRow, viewModel.Model.FieldingTypeRow) &&
                                                                 r.MyResultType == MajorRowAndSubRow.Major_SubSubTotal)
                                             .OrderBy(r => r.GetTypeSortIndex())
                                             .ThenBy(tb => tb.BipQuality.GetBipQualitySortOrder())
                                             .Select(r => new FieldingReportLineViewModel(this, r)));
                }
            }
            else
            {
                // Collapsing the Total removes both child levels at once. For example, with 3
                // SubTotals shown and one of them open to 4 sub-subtotals, 7 lines below the
                // header are removed.
                if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
                {
                    // The count covers every visible SubTotal and Major_SubSubTotal row of the
                    // group. It assumes all of them sit in one block directly after the Total
                    // header.
                    int removeCount = Results.Count(vm => Equals(vm.Model.FieldingRow, viewModel.Model.FieldingRow) &&
                                                          (vm.Model.MyResultType == MajorRowAndSubRow.SubTotal ||
                                                           vm.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal));

                    Results.RemoveRange(findIndex + 1, removeCount);
                }

                if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
                {
                    // Only the sub-subtotals that share this SubTotal's FieldingTypeRow are
                    // counted, so sibling SubTotals and their open children are kept.
                    int removeCount = Results.Count(vm => Equals(vm.Model.FieldingRow, viewModel.Model.FieldingRow) &&
                                                          Equals(vm.Model.FieldingTypeRow, viewModel.Model.FieldingTypeRow) &&
                                                          vm.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal);

                    Results.RemoveRange(findIndex + 1, removeCount);
                }
            }
        }

        /// <summary>
        /// Does the same as the FIELDINGTYPE handler, but the second level is keyed on
        /// FieldingDirectionRow. Expanding a SubTotal shows only the Major_SubSubTotal rows of that
        /// direction, and collapsing it removes only those rows.
        /// </summary>
        private void RowsOperationsFieldingDirection(FieldingReportLineViewModel viewModel)
        {
            int findIndex = Results.IndexOf(viewModel);

            if (findIndex == -1)
            {
                return;
            }

            if (viewModel.IsExpanded)
            {
                if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
                {
                    Results.InsertRange(findIndex + 1,
                                        Model.Results.Where(r => Equals(r.FieldingRow, viewModel.Model.FieldingRow) &&
                                                                 r.MyResultType == MajorRowAndSubRow.SubTotal)
                                             .OrderBy(r => r.GetTypeSortIndex())
                                             .ThenBy(tb => tb.BipQuality.GetBipQualitySortOrder())
                                             .Select(r => new FieldingReportLineViewModel(this, r)));
                }

                if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
                {
                    Results.InsertRange(findIndex + 1,
                                        Model.Results.Where(r => Equals(r.FieldingRow, viewModel.Model.FieldingRow) &&
                                                                 Equals(r.FieldingDirectionRow, viewModel.Model.FieldingDirectionRow) &&
                                                                 r.MyResultType == MajorRowAndSubRow.Major_SubSubTotal)
                                             .OrderBy(r => r.GetTypeSortIndex())
                                             .ThenBy(tb => tb.BipQuality.GetBipQualitySortOrder())
                                             .Select(r => new FieldingReportLineViewModel(this, r)));
                }
            }
            else
            {
                if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
                {
                    int removeCount = Results.Count(vm => Equals(vm.Model.FieldingRow, viewModel.Model.FieldingRow) &&
                                                          (vm.Model.MyResultType == MajorRowAndSubRow.SubTotal ||
                                                           vm.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal));

                    Results.RemoveRange(findIndex + 1, removeCount);
                }

                if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
                {
                    int removeCount = Results.Count(vm => Equals(vm.Model.FieldingRow, viewModel.Model.FieldingRow) &&
                                                          Equals(vm.Model.FieldingDirectionRow, viewModel.Model.FieldingDirectionRow) &&
                                                          vm.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal);

                    Results.RemoveRange(findIndex + 1, removeCount);
                }
            }
        }

        /// <summary>
        /// Does the same as the FIELDINGTYPE handler, but the second level is keyed on
        /// FieldingExtraEffortRow. Collapsing the Total again removes both levels, counted over the
        /// whole group.
        /// </summary>
        private void RowsOperationsExtraEffort(FieldingReportLineViewModel viewModel)
        {
            int findIndex = Results.IndexOf(viewModel);

            if (findIndex == -1)
            {
                return;
            }

            if (viewModel.IsExpanded)
            {
                if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
                {
                    Results.InsertRange(findIndex + 1,
                                        Model.Results.Where(r => Equals(r.FieldingRow, viewModel.Model.FieldingRow) &&
                                                                 r.MyResultType == MajorRowAndSubRow.SubTotal)
                                             .OrderBy(r => r.GetTypeSortIndex())
                                             .ThenBy(tb => tb.BipQuality.GetBipQualitySortOrder())
                                             .Select(r => new FieldingReportLineViewModel(this, r)));
                }

                if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
                {
                    Results.InsertRange(findIndex + 1,
                                        Model.Results.Where(r => Equals(r.FieldingRow, viewModel.Model.FieldingRow) &&
                                                                 Equals(r.FieldingExtraEffortRow, viewModel.Model.FieldingExtraEffortRow) &&
                                                                 r.MyResultType == MajorRowAndSubRow.Major_SubSubTotal)
                                             .OrderBy(r => r.GetTypeSortIndex())
                                             .ThenBy(tb => tb.BipQuality.GetBipQualitySortOrder())
                                             .Select(r => new FieldingReportLineViewModel(this, r)));
                }
            }
            else
            {
                if (viewModel.Model.MyResultType == MajorRowAndSubRow.Total)
                {
                    int removeCount = Results.Count(vm => Equals(vm.Model.FieldingRow, viewModel.Model.FieldingRow) &&
                                                          (vm.Model.MyResultType == MajorRowAndSubRow.SubTotal ||
                                                           vm.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal));

                    Results.RemoveRange(findIndex + 1, removeCount);
                }

                if (viewModel.Model.MyResultType == MajorRowAndSubRow.SubTotal)
                {
                    int removeCount = Results.Count(vm => Equals(vm.Model.FieldingRow, viewModel.Model.FieldingRow) &&
                                                          Equals(vm.Model.FieldingExtraEffortRow, viewModel.Model.FieldingExtraEffortRow) &&
                                                          vm.Model.MyResultType == MajorRowAndSubRow.Major_SubSubTotal);

                    Results.RemoveRange(findIndex + 1, removeCount);
                }
            }
        }
    }
}
