/*
 * Numbers report rows for sorting and display. SetSortOrderNumbers takes the top-level rows
 * (ParentRow null), runs the OnBeforeSetSortOrderNumbers hook on them, then walks
 * ImmediateChildren recursively with one running counter, visiting siblings in the order
 * OrderRowsBySortingField gives for the chosen field. SetDisplayNumbers then ranks the top-level
 * rows by the OrderNumber values this produced, gives each a 1-based DisplayNumber, and copies
 * that number to its Children. Display numbers only reflect a new sort if SetSortOrderNumbers has
 * run first.
 */
using Pelberia;

namespace TelvaRia.Core.ViewModels.ReportGrid
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TelvaRia.Core.ViewModels.DataPanel;

    public abstract class ReportRowsSortingStrategyBase : IReportRowsSortingStrategy
    {
        /// <summary>
        /// Chooses the ranking direction in SetDisplayNumbers: false (the default) gives
        /// DisplayNumber 1 to the top-level row with the highest OrderNumber, and true gives it to
        /// the lowest.
        /// </summary>
        public bool InverseDisplayNumbers { get; set; }

        public void SetSortOrderNumbers(
            IEnumerable<IReportRow> reportRows,
            string field,
            ReportsViewOption viewOption,
            bool descending)
        {
            // Only roots are passed in, because child rows are reached through ImmediateChildren
            // during the recursion. ToArray makes the hook and the recursion read the same
            // materialized sequence instead of evaluating the Where twice.
            IReportRow[] reportRowsArray = reportRows.Where(i => i.ParentRow == null).ToArray();

            // Runs before any OrderNumber is assigned and sees only the top-level rows.
            this.OnBeforeSetSortOrderNumbers(reportRowsArray);
            // The counter starts at 0, so order numbers run 0..n-1 across the whole tree. The
            // returned next free value is not needed here.
            this.SetSortOrderNumbersWithChildren(
                reportRowsArray,
                0,
                field,
                viewOption,
                descending);
        }

        public virtual void SetDisplayNumbers(IEnumerable<IReportRow> reportRows)
        {
            var parentRows = reportRows.Where(r => r.ParentRow == null);

            // Example: roots with OrderNumber 0, 3 and 5 and InverseDisplayNumbers false are
            // ordered 5, 3, 0 and get display numbers 1, 2, 3.
            var parentRowsArray = this.InverseDisplayNumbers
                ? parentRows.OrderBy(r => r.Order.OrderNumber)
                : parentRows.OrderByDescending(r => r.Order.OrderNumber);

            // Pairs each row with its zero-based position in the ranked sequence, so the first row
            // gets display number 1.
            foreach (var (row, i) in parentRowsArray.Select((row, i) => (row, i)))
            {
                int displayNumber = i + 1;

                row.Order.DisplayNumber = displayNumber;
                // Children, not ImmediateChildren, take the parent's number, so every row under a
                // root shows the same display number as that root. A null Children is skipped.
                row.Children?.DoNow(c =>
                {
                    c.Order.DisplayNumber = displayNumber;
                });
            }
        }

        /// <summary>
        /// The base does nothing. Derived strategies can override this to act on the root rows
        /// before they are numbered.
        /// </summary>
        protected virtual void OnBeforeSetSortOrderNumbers(IEnumerable<IReportRow> reportRows)
        {
        }

        /// <summary>
        /// Returns the next unused counter value, so siblings after a subtree keep counting from
        /// where that subtree ended. Example with roots A and B, where A has the child a1: when
        /// descending is false, numbering is pre-order (A=0, a1=1, B=2). When it is true, numbering
        /// is post-order (a1=0, A=1, B=2).
        /// </summary>
        private int SetSortOrderNumbersWithChildren(
            IEnumerable<IReportRow> reportRows,
            int innerCounter,
            string field,
            ReportsViewOption viewOption,
            bool descending)
        {
            // Sibling order comes only from OrderRowsBySortingField, which sorts ascending in
            // every branch here. The descending flag does not reverse it; it only moves a parent's
            // number before or after its children's numbers.
            foreach (var row in this.OrderRowsBySortingField(reportRows, field, viewOption))
            {
                // The lambda captures the variable innerCounter rather than its value. Its
                // increment therefore updates the counter used by later siblings, and when it runs
                // after the recursive call, it sees the value that call returned.
                Action setRowOrderNumber =
                    () =>
                    {
                        row.Order.OrderNumber = innerCounter++;
                    };

                // Exactly one of the two calls runs for each row. Here the parent is numbered
                // before its children.
                if (!descending)
                {
                    setRowOrderNumber();
                }

                // Rows with no ImmediateChildren are leaves and are only numbered, not recursed
                // into.
                if (row.ImmediateChildren != null)
                {
                    // The counter must be reassigned from the return value, because the recursion
                    // advances its own copy of the parameter.
                    innerCounter = this.SetSortOrderNumbersWithChildren(
                        row.ImmediateChildren,
                        innerCounter,
                        field,
                        viewOption,
                        descending);
                }

                // In descending mode the parent is numbered after its whole subtree, so it gets a
                // higher number than any of its descendants.
                if (descending)
                {
                    setRowOrderNumber();
                }
            }

            return innerCounter;
        }
        /// <summary>
        /// Matches fieldName against the full order-field name produced by
        /// ReportsCollectionViewHelper for each known column and returns an ascending ordering.
        /// Keys read through GetValue(viewOption) depend on the view option. Keys read from Model,
        /// such as Ppp or the percentages, ignore it. An unknown name falls through to the
        /// Possessions ordering.
        /// </summary>
        protected virtual IEnumerable<IReportRow> OrderRowsBySortingField(
            IEnumerable<IReportRow> rows,
            string fieldName,
            ReportsViewOption viewOption)
        {
            // ------------------------------------------------- Main stat fields
            if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Possessions"))
            {
                return rows.OrderBy(r => r.Possessions.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("PossessionsPercentage"))
            {
                // Rows with equal percentages are ordered by their raw Model.Possessions count.
                return rows
                    .OrderBy(r => r.PossessionsPercentage.GetValue(viewOption))
                    .ThenBy(r => r.Model.Possessions);
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("PointsMade"))
            {
                return rows.OrderBy(r => r.PointsMade.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Ppp"))
            {
                // Uses the model value directly, so viewOption has no effect on this ordering.
                return rows.OrderBy(r => r.Model.Ppp);
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Turnover"))
            {
                return rows.OrderBy(r => r.Turnover.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("TurnoverPercentage"))
            {
                return rows.OrderBy(r => r.Model.TurnoverPercentage);
            }

            // --------------------------------------------- Other stats fields
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Assist"))
            {
                return rows.OrderBy(r => r.Assist.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("AssistToTurnovers"))
            {
                return rows.OrderBy(r => r.AssistToTurnovers.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Steal"))
            {
                return rows.OrderBy(r => r.Steal.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Stolen"))
            {
                return rows.OrderBy(r => r.Stolen.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("StealPercentage"))
            {
                return rows.OrderBy(r => r.StealPercentage.GetValue(viewOption));
            }

            // -------------------------------------------------- Block stats
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Block"))
            {
                return rows.OrderBy(r => r.Block.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Blocked"))
            {
                return rows.OrderBy(r => r.Blocked.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("BlockPercentage"))
            {
                return rows.OrderBy(r => r.BlockPercentage.GetValue(viewOption));
            }

            // --------------------------------------------------- Reb stats
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("DefReb"))
            {
                return rows.OrderBy(r => r.DefReb.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("OffReb"))
            {
                return rows.OrderBy(r => r.OffReb.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("TotReb"))
            {
                return rows.OrderBy(r => r.TotReb.GetValue(viewOption));
            }

            // ------------------------------------------------------- Foul stat
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Foul"))
            {
                return rows.OrderBy(r => r.Foul.GetValue(viewOption));
            }

            // ------------------------------------------------- Shot result stats
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("ShotAttempt"))
            {
                return rows.OrderBy(r => r.ShotAttempt.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("ShotMade"))
            {
                return rows.OrderBy(r => r.ShotMade.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("ShotMiss"))
            {
                return rows.OrderBy(r => r.ShotMiss.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("FieldGoalPercentage"))
            {
                // Like the other shooting percentages in this method, this key comes from Model,
                // so rows sort the same way under every view option.
                return rows.OrderBy(r => r.Model.FieldGoalPercentage);
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("AdjustedFieldGoalPercentage"))
            {
                return rows.OrderBy(r => r.Model.AdjustedFieldGoalPercentage);
            }

            // --------------------------------------------------- Shot2 result stats
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Shot2Attempt"))
            {
                return rows.OrderBy(r => r.Shot2Attempt.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Shot2Made"))
            {
                return rows.OrderBy(r => r.Shot2Made.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Shot2Miss"))
            {
                return rows.OrderBy(r => r.Shot2Miss.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Shot2Percentage"))
            {
                return rows.OrderBy(r => r.Model.Shot2Percentage);
            }

            // -------------------------------------------------- Shot3 result stats
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Shot3Attempt"))
            {
                return rows.OrderBy(r => r.Shot3Attempt.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Shot3Made"))
            {
                return rows.OrderBy(r => r.Shot3Made.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Shot3Miss"))
            {
                return rows.OrderBy(r => r.Shot3Miss.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("Shot3Percentage"))
            {
                return rows.OrderBy(r => r.Model.Shot3Percentage);
            }

            // ------------------------------------------------ Free throw stats
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("FtAttempt"))
            {
                return rows.OrderBy(r => r.FtAttempt.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("FtMade"))
            {
                return rows.OrderBy(r => r.FtMade.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("FtMiss"))
            {
                return rows.OrderBy(r => r.FtMiss.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("FtPercentage"))
            {
                return rows.OrderBy(r => r.Model.FtPercentage);
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("ShootingFoulPercentage"))
            {
                return rows.OrderBy(r => r.Model.ShootingFoulPercentage);
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("ScorePercentage"))
            {
                return rows.OrderBy(r => r.Model.ScorePercentage);
            }

            // --------------------------------------------------- Other Stats
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("PlusOne"))
            {
                return rows.OrderBy(r => r.PlusOne.GetValue(viewOption));
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("AndOnePercentage"))
            {
                return rows.OrderBy(r => r.Model.AndOnePercentage);
            }

            // --------------------------------------------------- Default Order
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("ArbitraryOrderNumber"))
            {
                // Rows with the same ArbitraryOrderNumber put the one with more possessions first.
                return rows
                    .OrderBy(r => r.Expression.ArbitraryOrderNumber)
                    .ThenByDescending(r => r.Model.Possessions);
            }
            else if (fieldName == ReportsCollectionViewHelper.GetReportsOrderFieldFullName("DisplayNumberInternal"))
            {
                // Sorts by the DisplayNumber already on each row, for example one set by an
                // earlier SetDisplayNumbers call. Ties are broken by possessions in ascending
                // order.
                return rows
                    .OrderBy(r => r.Order.DisplayNumber)
                    .ThenBy(r => r.Model.Possessions);
            }
            else
            {
                // The fallback for unmatched names repeats the Possessions ordering, so an
                // unexpected field still produces a deterministic order.
                return rows.OrderBy(r => r.Possessions.GetValue(viewOption));
            }
        }
    }
}
