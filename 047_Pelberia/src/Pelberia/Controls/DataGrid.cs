/*
 * Lays out a ListBox as a table in which each item becomes a DataGridRow, and the template's two
 * header rows are initialized against this grid and added as logical children. Rows and header
 * rows hold Grid panels whose column and row definitions are sized here from Columns,
 * FrozenColumnCount and Headers. Each column definition's width is bound to its column's
 * ActualWidth. Columns with an index below FrozenColumnCount live in panel 0, and the rest live in
 * the panel for FrozenColumnCount, counted from 0 there. The scroll viewer's horizontal offset and
 * viewport are pushed into the rows whenever either one changes.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.VisualTree;
using ReactiveUI;
using Pelberia.Common;

namespace Pelberia.Controls {
    public class DataGrid : ListBox {
        public static readonly StyledProperty<DataGridColumnsCollection> ColumnsProperty =
            AvaloniaProperty.Register<DataGrid, DataGridColumnsCollection>("Columns");

        public static readonly StyledProperty<DataGridHeadersCollection> HeadersProperty =
            AvaloniaProperty.Register<DataGrid, DataGridHeadersCollection>("Headers");

        public static readonly DirectProperty<DataGrid, Thickness> RowBorderThicknessProperty =
            AvaloniaProperty.RegisterDirect<DataGrid, Thickness>(nameof(RowBorderThickness), c => c.RowBorderThickness,
                (c, v) => c.RowBorderThickness = v);

        /// <summary>
        /// This is the number of leading columns kept in a separate panel from the rest; 0 puts all
        /// columns in panel 0.
        /// </summary>
        public static readonly DirectProperty<DataGrid, int> FrozenColumnCountProperty =
            AvaloniaProperty.RegisterDirect<DataGrid, int>(nameof(FrozenColumnCount), c => c.FrozenColumnCount,
                (c, v) => c.FrozenColumnCount = v);

        private ScrollViewer _scrollViewer;
        private int _frozenColumnCount = 0;
        private Thickness _rowBorderThickness = new Thickness(0, 0, 0, 0);

        public DataGrid() {
            Columns = new DataGridColumnsCollection();
            Headers = new DataGridHeadersCollection();
        }

        public DataGridColumnsCollection Columns {
            get => GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        public DataGridHeadersCollection Headers {
            get => GetValue(HeadersProperty);
            set => SetValue(HeadersProperty, value);
        }

        public Thickness RowBorderThickness {
            get { return _rowBorderThickness; }
            set { this.SetAndRaise(RowBorderThicknessProperty, ref _rowBorderThickness, value); }
        }

        public int FrozenColumnCount {
            get { return _frozenColumnCount; }
            set { this.SetAndRaise(FrozenColumnCountProperty, ref _frozenColumnCount, value); }
        }

        public bool SuppressMouseEvents { get; set; }
        public bool SuppressKeyboardEvents { get; set; }

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e) {
            base.OnApplyTemplate(e);

            var nameScope = e.NameScope;

            _scrollViewer = nameScope.Get<ScrollViewer>("PART_ScrollViewer");
            DataGridHeaderRow headersRow = nameScope.Get<DataGridHeaderRow>("headersRow");
            DataGridHeaderRowEx headersExRow = nameScope.Get<DataGridHeaderRowEx>("headersExRow");
            headersRow.EnsureInitialized(this);
            headersExRow.EnsureInitialized(this);
            LogicalChildren.Add(headersRow);
            LogicalChildren.Add(headersExRow);

            IObservable<Vector> scrollerChanges = _scrollViewer.GetObservable(ScrollViewer.OffsetProperty);
            IObservable<Size> viewportChanges = _scrollViewer.GetObservable(ScrollViewer.ViewportProperty);
            // CombineLatest emits only after both observables have produced a value, and
            // GetObservable supplies the current value at once, so the rows are updated as soon as
            // the template is applied. DistinctUntilChanged skips any pair equal to the previous
            // one.
            scrollerChanges.CombineLatest(viewportChanges)
                .DistinctUntilChanged()
                .Subscribe((v) => {
                    foreach (var row in LogicalChildren.Cast<DataGridRow>()) {
                        UpdateRowScrollInfo(row, v.Item1, v.Item2);
                    }
                });
        }

        protected override Control
            CreateContainerForItemOverride(object item, int index, object recycleKey) {
            // The item becomes the row's DataContext, and the row is linked to this grid before
            // the ItemsControl prepares it.
            var row = new DataGridRow { DataContext = item };
            row.EnsureInitialized(this);
            return row;
        }

        protected override void ContainerForItemPreparedOverride(Control container, object item, int index) {
            base.ContainerForItemPreparedOverride(container, item, index);

            if (container is DataGridRow row) {
                // Preparation runs each time a container is set up for an item, so the row's
                // children are invalidated on every preparation and not only at creation.
                row.InvalidateChildren();
            }

            // Clears the element that tab-once keyboard navigation would return focus to within
            // this grid.
            KeyboardNavigation.SetTabOnceActiveElement(this, null);
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            // When SuppressKeyboardEvents is set, ListBox key handling such as moving the
            // selection is skipped entirely.
            if (!SuppressKeyboardEvents) {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Both arguments are ignored: any width change, final or not, re-arranges the cells of
        /// every row that is a logical child.
        /// </summary>
        internal void ColumnWidthChanged(DataGridColumn dataGridColumn, bool isFinal) {
            InvalidateArrangeOfCells();
        }

        internal void InvalidateArrangeOfCells() {
            foreach (var item in LogicalChildren.OfType<DataGridRow>()) {
                item.InvalidateArrangeOfCells();
            }
        }

        internal void SyncGridRowDefinitions(DataGridHeaderRowEx row) {
            if (!Headers.Any()) return;
            // The number of row definitions is the highest header Row index plus one. Headers in
            // rows 0 and 2 give 3 definitions, leaving row 1 empty. With no headers, the panels
            // are left unchanged.
            int rowCount = Headers.Max(h => h.Row) + 1;
            if (FrozenColumnCount == 0) {
                // If we have no frozen columns syncGrid(0) got "everything"
                var grid = row.GetPanelForColumn(0) as Grid;
                SyncGridRowsCount(grid, rowCount);
            }
            else {
                // If we have some frozen columns
                // syncGrid(0) contains the frozen columns
                // and syncGrid(FrozenColumnCount) the normals columns
                var grid1 = row.GetPanelForColumn(0) as Grid;
                SyncGridRowsCount(grid1, rowCount);
                var grid2 = row.GetPanelForColumn(FrozenColumnCount) as Grid;
                SyncGridRowsCount(grid2, rowCount);
            }
        }

        /// <summary>
        /// Invoked just after cells of row created to have a chance to alter their attached properties
        /// </summary>
        /// <param name="row"></param>
        internal void RowCellsGenerated(DataGridRow row) {
            // should update scrollbar right now to avoid horizontal offset
            if (_scrollViewer != null) {
                // Pushing the current offset at once lines the new cells up with the present
                // horizontal scroll. Before the template is applied, _scrollViewer is null and
                // this step is skipped.
                UpdateRowScrollInfo(row, _scrollViewer.Offset, _scrollViewer.Viewport);
            }
        }

        internal void SyncGridColumnDefinitions(DataGridRow row) {
            // sync columns count
            if (FrozenColumnCount == 0) {
                // If we have no frozen columns syncGrid(0) got "everything"
                var grid = row.GetPanelForColumn(0) as Grid;
                SyncGridColumnsCount(grid, Columns.Count);
            }
            else {
                // If we have some frozen columns
                // syncGrid(0) contains the frozen columns
                // and syncGrid(FrozenColumnCount) the normals columns
                var grid1 = row.GetPanelForColumn(0) as Grid;
                // For example, 5 columns with FrozenColumnCount 2 give panel 0 two column
                // definitions and the second panel three.
                SyncGridColumnsCount(grid1, FrozenColumnCount);

                var grid2 = row.GetPanelForColumn(FrozenColumnCount) as Grid;
                SyncGridColumnsCount(grid2, Columns.Count - FrozenColumnCount);
            }

            // sync columns parameters
            for (var index = 0; index < Columns.Count; index++) {
                var cd = Columns[index];
                // This is the column's position within its own panel. In that example, column 3
                // maps to definition 1 of the second panel, and column 1 maps to definition 1 of
                // panel 0.
                var columnIndex = index < FrozenColumnCount ? index : index - FrozenColumnCount;
                var grid = row.GetPanelForColumn(index) as Grid;
                if (grid != null) {
                    // parameters sync
                    ColumnDefinition gridColumnDefinition = grid.ColumnDefinitions[columnIndex];
                    BindColumnWidths(gridColumnDefinition, cd);
                }
            }
        }


        private static void SyncGridColumnsCount(Grid grid, int count) {
            if (grid == null) return;
            var columnsToAdd = count - grid.ColumnDefinitions.Count;
            if (columnsToAdd < 0) {
                // Extra definitions are trimmed from the end: with 5 present and a count of 3,
                // RemoveRange(3, 2) drops the last two. Any shortfall is appended as new default
                // definitions.
                grid.ColumnDefinitions.RemoveRange(grid.ColumnDefinitions.Count + columnsToAdd, -columnsToAdd);
                columnsToAdd = 0;
            }

            while (columnsToAdd > 0) {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                columnsToAdd--;
            }
        }

        private static void SyncGridRowsCount(Grid grid, int count) {
            // Works the same way as SyncGridColumnsCount, but on row definitions; grid must be
            // non-null here.
            var rowsToAdd = count - grid.RowDefinitions.Count;
            if (rowsToAdd < 0) {
                grid.RowDefinitions.RemoveRange(grid.RowDefinitions.Count + rowsToAdd, -rowsToAdd);
                rowsToAdd = 0;
            }

            while (rowsToAdd > 0) {
                grid.RowDefinitions.Add(new RowDefinition());
                rowsToAdd--;
            }
        }

        private static void UpdateRowScrollInfo(DataGridRow row, Vector offset, Size viewport) {
            // Y is set to zero, so rows receive only the horizontal offset; vertical scrolling
            // stays with the list itself.
            row.UpdateScrollInfo(offset.WithY(0), viewport);
        }

        private static void BindColumnWidths(ColumnDefinition cd, DataGridColumn c) {
            // The observable yields the current ActualWidth at once and again on each change. Each
            // time, the column copies its width onto this definition.
            c.GetObservable(DataGridColumn.ActualWidthProperty).Subscribe(_ => c.SetColumnDefitionWidth(cd));
        }
    }
}
