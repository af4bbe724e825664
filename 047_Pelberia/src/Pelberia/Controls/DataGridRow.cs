/*
 * Implements a grid row as a list item whose cells are split between a frozen panel and a
 * horizontally scrolling panel taken from its template. Cells are generated only once the row has
 * both its owning grid, given by EnsureInitialized, and its applied template. Either call may come
 * first, since each one retries generation. GenerateDataCells is virtual so header rows can build
 * header cells with the same panel placement from GetPanelForColumn. Horizontal scroll offsets
 * reach the cells through UpdateScrollInfo, while the row itself is pinned to x = 0 once its
 * template is applied.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Styling;
using System.Linq;

namespace Pelberia.Controls
{
    /// <summary>
    /// Represents the DataGrid row control.
    /// </summary>
    public class DataGridRow : ListBoxItem
    {
        /// <summary>
        /// Set in OnApplyTemplate; together with _dataGrid it gates cell generation.
        /// </summary>
        protected bool _templateApplied = false;

        protected DataGrid _dataGrid;

        protected DataGridRowPresenter _rowPresenter;
        private Panel _frozenCellsGrid;
        private Panel _cellsGrid;
        private DataGridRowScrollContentPresenter _rowScrollPanel;

        /// <summary>
        /// Defines the FrozenCellsRowPanel part.
        /// </summary>
        public const string FrozenCellsRowPanelName = "FrozenCellsRowPanel";

        /// <summary>
        /// Defines the RowScrollPresenter part.
        /// </summary>
        public const string RowScrollPresenterName = "RowScrollPresenter";

        /// <summary>
        /// Defines the RootPanel part.
        /// </summary>
        public const string RowRootPanelName = "RootPanel";

        /// <summary>
        /// Defines the RowPresenter part.
        /// </summary>
        public const string RowPresenterName = "PART_RowPresenter";

        /// <summary>
        /// Gets the DataGrid that contains the row.
        /// </summary>
        public DataGrid DataGrid => _dataGrid;

        static DataGridRow()
        {
            BackgroundProperty.OverrideDefaultValue<DataGridRow>(Brushes.Transparent);
        }

        /// <summary>
        /// Initialize the row.
        /// </summary>
        /// <param name="parent"></param>
        public void EnsureInitialized(DataGrid parent)
        {
            // Only the first call takes effect; later calls, even with another grid, leave the row
            // unchanged.
            if (_dataGrid == null)
            {
                _dataGrid = parent;
                // Style priority lets a BorderThickness set locally on the row override the grid's
                // value.
                SetValue(BorderThicknessProperty, _dataGrid.GetValue(DataGrid.RowBorderThicknessProperty), BindingPriority.Style);

                GenerateDataCells();
            }
        }

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);

            var nameScope = e.NameScope;

            _rowPresenter = nameScope.Get<DataGridRowPresenter>(RowPresenterName);

            _frozenCellsGrid = _rowPresenter.FrozenCellsPanel;

            _rowScrollPanel = _rowPresenter.ScrollPresenter;

            // Stays null if the scroll presenter's content is not a Panel.
            _cellsGrid = _rowScrollPanel.Content as Panel;

            _templateApplied = true;

            // Cells from an earlier template are dropped from the logical children before
            // regenerating. Header cells are removed here too, since they are also DataGridCell
            // instances.
            LogicalChildren.RemoveAll(LogicalChildren.OfType<DataGridCell>().ToList());

            GenerateDataCells();
        }

        /// <summary>
        /// Called before the <see cref="E:Avalonia.Controls.Primitives.SelectingItemsControl.PointerPressed" /> event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            // While the grid suppresses mouse events, the ListBoxItem press handling is skipped
            // entirely.
            if (!_dataGrid.SuppressMouseEvents)
            {
                base.OnPointerPressed(e);
            }
        }

        /// <summary>
        /// Called before the <see cref="E:Avalonia.Controls.Primitives.SelectingItemsControl.PointerReleased" /> event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnPointerReleased(PointerReleasedEventArgs e)
        {
            if (!_dataGrid.SuppressMouseEvents)
            {
                base.OnPointerReleased(e);
            }
        }

        private void SyncGridColumnDefinitions()
        {
            if (_dataGrid == null || !_templateApplied)
                return;

            _dataGrid.SyncGridColumnDefinitions(this);
        }

        /// <summary>
        /// Zero when no grid is attached, so every column then maps to the scrolling panel.
        /// </summary>
        private int FrozenColumnCount => DataGrid?.FrozenColumnCount ?? 0;

        /// <summary>
        /// Generates elements that represent the cells in a given row.
        /// </summary>
        protected virtual void GenerateDataCells()
        {
            if (_dataGrid == null || !_templateApplied)
                return;

            SyncGridColumnDefinitions();

            int i = 0;
            foreach (var col in _dataGrid.Columns)
            {
                var panel = GetPanelForColumn(i);

                // Without a column binding, an empty Binding is used, which binds the cell's
                // content to its DataContext.
                var cell = new DataGridCell(_dataGrid, col,
                    cellTemplateProperty: DataGridColumn.CellTemplateProperty,
                    contentProperty: col.Binding ?? new Binding());

                InitializeIfNeeded(cell);
                
                LogicalChildren.Add(cell);

                panel.Children.Add(cell);

                ++i;
            }

            _dataGrid.RowCellsGenerated(this);
        }

        protected static void InitializeIfNeeded(DataGridCell cell)
        {
            cell.EnsureInitialized();
        }

        /// <summary>
        /// Example: with FrozenColumnCount 2, indexes 0 and 1 go to the frozen panel and index 2
        /// onward to the scrolling panel.
        /// </summary>
        internal Panel GetPanelForColumn(int columnIndex)
        {
            return columnIndex >= FrozenColumnCount ? _cellsGrid : _frozenCellsGrid;
        }

        protected override void ArrangeCore(Rect finalRect)
        {
            var rowScrollPanel = _rowScrollPanel;

            // Before the template supplies the scroll panel, the row is arranged as given.
            if (rowScrollPanel == null)
            {
                base.ArrangeCore(finalRect);
                return;
            }

            // The row's X is replaced by 0 while Y is kept, so horizontal movement comes only from
            // the scroll presenter's Offset.
            base.ArrangeCore(new Rect(new Point(0, finalRect.Y), finalRect.Size));
        }

        internal void UpdateScrollInfo(Vector offset, Size viewPort)
        {
            _rowPresenter?.UpdateScrollInfo(offset, viewPort);
            _rowScrollPanel?.UpdateScrollInfo(offset, viewPort);
        }

        internal DataGridCell GetCellForColumn(DataGridColumn column)
        {
            // Returns null when no cell was generated for the column.
            return LogicalChildren.Cast<DataGridCell>().FirstOrDefault(c => c.Column == column);
        }

        internal virtual void InvalidateArrangeOfCells() 
        {
            _rowPresenter?.InvalidateMeasure();
            _rowPresenter?.FrozenCellsPanel.InvalidateMeasure();
            _rowPresenter?.CellsPanel.InvalidateMeasure();
        }

        /// <summary>
        /// Measures and arranges only the scrolling panel's cells with a zero size, then the row
        /// itself, and does nothing before the template is applied.
        /// </summary>
        internal void InvalidateChildren()
        {
            var panel = _cellsGrid;

            if (panel != null)
            {
                foreach (var child in panel.Children)
                {
                    child.Measure(default);
                    child.Arrange(default);
                }

                Measure(default);
                Arrange(default);
            }
        }
    }
}
