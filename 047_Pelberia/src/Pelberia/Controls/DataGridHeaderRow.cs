/*
 * Builds the grid's header row and works out every column's width from it. GenerateDataCells
 * creates one header cell per column, puts it in the frozen or scrolling panel, and adds a resize
 * splitter. Each layout pass then runs SyncColumnsWidth before the base layout and marks the
 * columns valid after it. Measure writes each column's State.AvailableWidth; arrange writes
 * ActualWidth and the columns' Offset and PanelOffset. Both passes share the per-column and
 * collection-wide State objects, and the IsMeasureValid flag decides whether auto-width header
 * cells are measured again.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Utilities;
using System;
using System.Linq;

namespace Pelberia.Controls
{
    /// <summary>
    /// Represents a control that shows a DataGrid row header.
    /// </summary>
    public class DataGridHeaderRow : DataGridRow
    {
        /// <summary>
        /// Generates elements that represent the cells in a given row that shows header.
        /// </summary>
        protected override void GenerateDataCells()
        {
            // Cells need both the owning grid and the template parts. EnsureInitialized and
            // OnApplyTemplate each call this, so the cells are built by whichever of them runs
            // last.
            if (_dataGrid == null || !_templateApplied)
                return;

            // Grid column definitions are synced before cells are added to panels by column index.
            _dataGrid.SyncGridColumnDefinitions(this);

            int i = 0;
            foreach (var col in _dataGrid.Columns)
            {

                // Header cells reuse the cell class but show the column's HeaderTemplate and
                // Header instead of the item binding.
                var cell = new DataGridHeaderCell(_dataGrid, col,
                    cellTemplateProperty: DataGridColumn.HeaderTemplateProperty,
                    contentProperty: DataGridColumn.HeaderProperty);

                InitializeIfNeeded(cell);

                LogicalChildren.Add(cell);

                var panel = GetPanelForColumn(i);
                panel.Children.Add(cell);

                // The column is handed the panel chosen by its index, so a frozen column is linked
                // to the frozen panel.
                col.Initialize(DataGrid, panel, cell);

                // Column 0 gets no splitter. The splitter for column i shares its cell's grid
                // column and is left-aligned, so it lies on the border with column i-1.
                if (i > 0)
                {
                    // ZIndex 100 keeps the 5-pixel splitter above the header cell it overlaps.
                    var splitter = new DataGridColumnSplitter
                    {
                        Column = col,
                        ZIndex = 100,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Width = 5

                    };
                    splitter[Grid.ColumnProperty] = cell[Grid.ColumnProperty];

                    panel.Children.Add(splitter);
                }

                ++i;
            }

            _dataGrid.RowCellsGenerated(this);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Widths are computed before the base measure and flagged valid only after it. An auto
            // column's header cell is therefore measured again only if its flag was cleared in
            // between.
            MeasureColumnsBegin(availableSize);
            var result = base.MeasureOverride(availableSize);
            MeasureColumnsEnd(availableSize, result);
            return result;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            ArrangeColumnsBegin(finalSize);
            var result = base.ArrangeOverride(finalSize);
            ArrangeColumnsEnd(finalSize, result);
            return result;
        }

        internal void MeasureColumnsBegin(Size availableSize)
        {
            SyncColumnsWidth(availableSize, true);
        }

        internal void MeasureColumnsEnd(Size availableSize, Size result)
        {
            // The size this row was measured with is kept on the shared column state.
            DataGrid.Columns.State.TotalAvailableSize = availableSize;
            MarkColumnsWidthValid(true);
        }

        internal void ArrangeColumnsBegin(Size finalSize)
        {
            SyncColumnsWidth(finalSize, false);
        }

        internal void ArrangeColumnsEnd(Size finalSize, Size result)
        {
            // DataGridHeaderRowEx watches this TotalFinalSize, together with the IsArrangeValid
            // flag set just after, to rebuild its grid column definitions.
            DataGrid.Columns.State.TotalFinalSize = finalSize;

            MarkColumnsWidthValid(false);
        }

        /// <summary>
        /// Sets the measure or arrange flag on every column first and then on the column
        /// collection.
        /// </summary>
        private void MarkColumnsWidthValid(bool measure)
        {
            foreach (DataGridColumn col in DataGrid.Columns)
            {
                if (measure)
                {
                    col.State.IsMeasureValid = true;
                }
                else
                {
                    col.State.IsArrangeValid = true;
                }
            }

            if (measure)
            {
                DataGrid.Columns.State.IsMeasureValid = true;
            }
            else
            {
                DataGrid.Columns.State.IsArrangeValid = true;
            }
        }

        /// <summary>
        /// Fixed and auto columns are sized first and subtract their widths from the row width.
        /// Star columns then split whatever is left in proportion to their weights. A measure pass
        /// stores the results as AvailableWidth, and an arrange pass stores them as ActualWidth and
        /// also recomputes the offsets.
        /// </summary>
        private void SyncColumnsWidth(Size size, bool measure)
        {
            bool forceInvalidate = true;
            double totalStar = 0;
            double availableWidth = size.Width;

            DataGridHeaderRow row = this;

            var cols = row.DataGrid.Columns;
            foreach (DataGridColumn col in cols)
            {
                // Star weights are only summed here; star columns are sized after every non-star
                // column.
                if (col.Width.IsStar)
                {
                    totalStar += col.Width.Value;
                }
                else
                {
                    double desired;

                    if (col.Width.IsAuto)
                    {
                        // Relies on GenerateDataCells having added a header cell for this column
                        // to the logical children.
                        var cell = row.LogicalChildren.Cast<DataGridHeaderCell>().First(c => c.Column == col);
                        // A fresh measure happens only while the flag is false; otherwise the
                        // DesiredSize from an earlier pass is reused. The constraint is the
                        // remaining width clamped to the column's min and max.
                        if (!col.State.IsMeasureValid)
                        {
                            cell.Measure(new Size(MathUtilities.Clamp(availableWidth, col.MinWidth, col.MaxWidth), size.Height));
                        }
                        desired = MathUtilities.Clamp(cell.DesiredSize.Width, col.MinWidth, col.MaxWidth);
                    }
                    else
                    {
                        desired = col.Width.Value;
                    }

                    double width = MathUtilities.Clamp(desired, col.MinWidth, col.MaxWidth);
                    UpdateWidth(col, width, measure);
                    // The leftover width is reduced by the width just computed for this pass.
                    availableWidth -= width;
                    // The floor of zero means fixed columns that overflow the row leave the star
                    // columns a zero share, which Clamp then raises to MinWidth, instead of a
                    // negative one.
                    availableWidth = Math.Max(availableWidth, 0);
                }
            }

            if (totalStar > 0)
            {
                // Example: a row of 300 with a fixed 100 and an auto 50 leaves 150. Weights 1 and
                // 2 give a coefficient of 50, so the widths are 50 and 100 before clamping.
                double coefficient = availableWidth / totalStar;

                foreach (DataGridColumn col in cols.Where(c => c.Width.IsStar))
                {
                    UpdateWidth(col, MathUtilities.Clamp(coefficient * col.Width.Value, col.MinWidth, col.MaxWidth), measure);
                }
            }

            // Offsets are laid out only during arrange, from the ActualWidth values set above.
            if (!measure)
            {
                double offset = 0;
                double panelOffset = 0;

                bool invalidate = false;

                // Example: with FrozenColumnCount 1 and widths 40, 60 and 80, Offset becomes 0,
                // 40, 100 and PanelOffset 0, 0, 60. PanelOffset restarts after the last frozen
                // column's DisplayIndex.
                foreach (DataGridColumn col in cols)
                {
                    if (col.State.Offset != offset)
                    {
                        col.State.Offset = offset;
                        invalidate |= forceInvalidate;
                    }

                    if (col.State.PanelOffset != panelOffset)
                    {
                        col.State.PanelOffset = panelOffset;
                        invalidate |= forceInvalidate;
                    }

                    offset += col.ActualWidth;
                    panelOffset += col.ActualWidth;

                    if (col.DisplayIndex == row.DataGrid.FrozenColumnCount - 1)
                    {
                        panelOffset = 0;
                    }
                }

                // Cells are re-arranged only when some column's Offset or PanelOffset changed.
                if (invalidate)
                {
                    DataGrid?.InvalidateArrangeOfCells();
                }
            }
        }

        /// <summary>
        /// Measure passes write the column's AvailableWidth; arrange passes write its ActualWidth.
        /// </summary>
        private static void UpdateWidth(DataGridColumn col, double value, bool measure)
        {
            if (measure)
            {
                col.State.AvailableWidth = value;
            }
            else
            {
                col.ActualWidth = value;
            }
        }
    }
}
