/*
 * A draggable thumb that resizes DataGrid columns and sits by default at the left edge of its
 * column. Setting Column binds IsEnabled to the column's IsResizable and picks two columns: the
 * one before it and the column itself. Each drag delta is clamped by both columns' minimum,
 * maximum and actual widths. It is then applied as pixel widths, which makes
 * DataGridColumn.OnWidthChanged update ActualWidth and notify the grid. In the default behaviour
 * only the previous column changes, and it stays flagged as resizing until the drag ends with a
 * final notification.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.VisualTree;
using System;

namespace Pelberia.Controls
{
    public class DataGridColumnSplitter : Thumb, IControlWithDataGridColumn
    {
        static DataGridColumnSplitter()
        {
            Layoutable.HorizontalAlignmentProperty.OverrideDefaultValue<DataGridColumnSplitter>(HorizontalAlignment.Left);
        }

        private DataGrid _dataGrid;
        private DataGridColumn _column;
        private DataGridColumn _prevDefinition;
        private DataGridColumn _nextDefinition;
        private DataGridColumnsCollection _definitions;

        /// <summary>
        /// Example: previous column 100 wide with MinWidth 50; next column 80 wide with MinWidth 20
        /// and MaxWidth 300. This gives min = -min(50, 220) = -50 and max = min(infinity, 60) = 60,
        /// so a drag of +90 is cut to +60.
        /// </summary>
        private void GetDeltaConstraints(out double min, out double max)
        {
            // Figure out the size of the definitions
            double prevDefinitionActual = GetActualLength(_prevDefinition);
            double prevDefinitionMin = GetMinLength(_prevDefinition);
            double prevDefinitionMax = GetMaxLength(_prevDefinition);

            double nextDefinitionActual = GetActualLength(_nextDefinition);
            double nextDefinitionMin = GetMinLength(_nextDefinition);
            double nextDefinitionMax = GetMaxLength(_nextDefinition);

            // Figure out how much the columns we are resizing can actually move
            min = -Math.Min(prevDefinitionActual - prevDefinitionMin, nextDefinitionMax - nextDefinitionActual);
            max = Math.Min(prevDefinitionMax - prevDefinitionActual, nextDefinitionActual - nextDefinitionMin);
        }

        protected override void OnDragDelta(VectorEventArgs e)
        {
            double horizontalChange = e.Vector.X;

            // Constraint the change to be within min and max delta. Delta constraints are calculated
            // from Min and Max widths of the columns that can change and ActualWidths of the columns.
            GetDeltaConstraints(out double min, out double max);
            // The clamp uses both columns' limits even in the default branch, where only the
            // previous column is resized.
            horizontalChange = Math.Min(Math.Max(horizontalChange, min), max);

            switch (ResizeBehaviour)
            {
                // The previous column gains exactly what the next one loses, keeping their total
                // the same. Every other Star column is rewritten as a pixel width equal to its
                // current actual width.
                case SplitterGridResizeBehavior.PreviousAndCurrent:
                    {
                        foreach (var definition in _definitions)
                        {
                            if (definition == _prevDefinition)
                            {
                                SetLength(_prevDefinition, GetActualLength(_prevDefinition) + horizontalChange);
                            }
                            else if (definition == _nextDefinition)
                            {
                                SetLength(_nextDefinition, GetActualLength(_nextDefinition) - horizontalChange);
                            }
                            else if (IsStar(definition))
                            {
                                SetLength(definition, GetActualLength(definition));
                            }
                        }

                        break;
                    }
                default:
                    {
                        // The flag is set before Width changes, so OnWidthChanged passes false to
                        // the grid for each intermediate step.
                        _prevDefinition.State.IsResizing = true;
                        SetLength(_prevDefinition, GetActualLength(_prevDefinition) + horizontalChange);
                        break;
                    }
            }
        }

        protected override void OnDragCompleted(VectorEventArgs e)
        {
            base.OnDragCompleted(e);
            _prevDefinition.State.IsResizing = false;
            // Clearing the flag makes later width changes count as finished; _dataGrid is null if
            // Column was never set.
            _dataGrid?.ColumnWidthChanged(_prevDefinition, true);
        }

        private static double GetActualLength(DataGridColumn definition) => definition.ActualWidth;

        private static double GetMinLength(DataGridColumn definition) => definition.MinWidth;

        private static double GetMaxLength(DataGridColumn definition) => definition.MaxWidth;

        private static bool IsStar(DataGridColumn definition) => definition.Width.IsStar;

        private static void SetLength(DataGridColumn definition, double value)
        {
            var gridUnit = GridUnitType.Pixel;

            // Always Pixel, so a Star or Auto column has a fixed width after being dragged.
            definition.Width = new GridLength(value, gridUnit);
        }

        internal DataGridColumn Column
        {
            get => _column;
            set
            {
                _column = value;
                UpdateColumn();
            }
        }

        private void UpdateColumn()
        {
            // Disables the thumb while the column's IsResizable is false; the binding follows
            // later changes.
            this[!IsEnabledProperty] = Column[!DataGridColumn.IsResizableProperty];

            _dataGrid = Column.Owner;
            _definitions = _dataGrid.Columns;
            var index = _definitions.IndexOf(Column);
            _definitions = _dataGrid.Columns;
            // Requires Column to have an owner and to sit at index 1 or higher, because the column
            // before it is read at index - 1.
            _prevDefinition = _definitions[index - 1];
            _nextDefinition = _definitions[index];
        }

        DataGridColumn IControlWithDataGridColumn.Column => Column;

        public SplitterGridResizeBehavior ResizeBehaviour { get; set; } = SplitterGridResizeBehavior.Current;

    }
}
