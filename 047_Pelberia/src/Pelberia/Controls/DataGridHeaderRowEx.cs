/*
 * Builds a header row from the grid's Headers collection instead of its columns. It keeps the
 * header panels' grid column definitions in step with the column widths computed elsewhere. Each
 * header names a column index, which picks both the column and the frozen or scrolling panel its
 * cell goes into. After the cells are built, a subscription to the shared column state reruns
 * UpdateAllGridColumnsWidth when TotalFinalSize or IsArrangeValid change, provided the width is
 * positive and arrange is valid.
 */
using Avalonia.Controls;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Pelberia.Controls
{
    /// <summary>
    /// Represents a control that shows a DataGrid row header.
    /// </summary>
    public class DataGridHeaderRowEx : DataGridRow
    {
        /// <summary>
        /// Last total width seen. Because it starts at 0, the first positive width always
        /// invalidates the cells once.
        /// </summary>
        private double _lastTotalWidth = 0;

        /// <summary>
        /// Generates elements that represent the cells in a given row that shows header.
        /// </summary>
        protected override void GenerateDataCells()
        {
            if (_dataGrid == null || !_templateApplied)
                return;

            _dataGrid.SyncGridColumnDefinitions(this);
            // Row definitions are synced as well as column definitions before any cell is placed.
            _dataGrid.SyncGridRowDefinitions(this);

            foreach (var header in _dataGrid.Headers)
            {
                // header.Column indexes Columns directly and also selects the panel below.
                var col = _dataGrid.Columns[header.Column];

                var cell = new DataGridHeaderCellEx(_dataGrid, col, header,
                    cellTemplateProperty: DataGridHeader.HeaderTemplateProperty,
                    contentProperty: DataGridHeader.HeaderProperty);

                InitializeIfNeeded(cell);

                LogicalChildren.Add(cell);

                var panel = GetPanelForColumn(header.Column);
                panel.Children.Add(cell);
            }

            // With no headers, no width subscription is made.
            if (_dataGrid.Headers.Any())
            {
                this.DataGrid.Columns.State.WhenAnyValue(v => v.TotalFinalSize, v => v.IsArrangeValid)
                    .Where(v => v.Item1.Width > 0 && v.Item2)
                    .Subscribe(_ => UpdateAllGridColumnsWidth());
            }

            _dataGrid.RowCellsGenerated(this);
        }

        // we need to update width of the column definitions
        // to apply star/auto width of the columns
        private void UpdateAllGridColumnsWidth()
        {
            if (!DataGrid.Columns.State.IsArrangeValid)
                return;

            var width = DataGrid.Columns.State.TotalFinalSize.Width;

            if(Math.Abs(_lastTotalWidth - width) > double.Epsilon)
            {
                // Calls the base version because this class's own override does nothing.
                base.InvalidateArrangeOfCells();
                _lastTotalWidth = width;
            }

            for (int i = 0; i < _dataGrid.Columns.Count; i++)
            {
                if (GetPanelForColumn(i) is Grid grid)
                {
                    // Frozen and scrolling panels number their definitions from 0. Example: with
                    // FrozenColumnCount 2, column 3 maps to definition 1 of the scrolling panel.
                    var colIndex = i < _dataGrid.FrozenColumnCount ? i : i - _dataGrid.FrozenColumnCount;

                    var colDef = grid.ColumnDefinitions[colIndex];

                    var col = _dataGrid.Columns[i];

                    // apply star width directly
                    if (col.Width.IsStar)
                    {
                        if (DataGrid.FrozenColumnCount < 1)
                        {
                            colDef.Width = col.Width;
                        }
                        else
                        {
                            colDef.Width = col.Width;
                        }
                    } 
                    else
                    {
                        // Auto and fixed columns become pixel definitions taken from the
                        // ActualWidth computed by the header row's arrange pass.
                        colDef.Width = new GridLength(col.ActualWidth, GridUnitType.Pixel);
                    }
                }
            }
        }

        /// <summary>
        /// Calls that go through this virtual method leave this row's presenter and panels alone.
        /// The row invalidates them only through the base call made when the total width changes.
        /// </summary>
        internal override void InvalidateArrangeOfCells()
        {
            // don't invalidate cell arrange
        }
    }
}
