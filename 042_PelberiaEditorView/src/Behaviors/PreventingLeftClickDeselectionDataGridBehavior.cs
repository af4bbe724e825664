/*
 * Lets a left click on one row of a multi-row selection keep the selection until release, and
 * makes an alternate right click select the row under the pointer. Both pointer handlers are
 * registered on the tunnel route, so they run before the grid's own bubbling handlers. The press
 * handler records state in the fields, and the release handler acts on it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Pelberia.Client.Controls.Slider;
using Avalonia.Xaml.Interactivity;
using Pelberia.Themes.Avalonia;

// ReSharper disable once CheckNamespace - Avalonia uses this namespace for behaviors

namespace Pelberia.Editor.View.Behaviors
{
    public class PreventingLeftClickDeselectionDataGridBehavior : Behavior<DataGrid>
    {
        private DataGrid _dataGrid;
        /// <summary>
        /// Press state read by the release handler; reset at the start of every press.
        /// </summary>
        private Point _lastMouseDownPoint;
        private bool _wasMouseDownHandled;
        private DataGridRow _lastClickedRow;

        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject == null)
                return;

            _dataGrid = AssociatedObject;
            _dataGrid.AddHandler(InputElement.PointerPressedEvent, DataGrid_PointerPressed, RoutingStrategies.Tunnel);
            _dataGrid.AddHandler(InputElement.PointerReleasedEvent, DataGrid_PointerReleased, RoutingStrategies.Tunnel);
        }

        protected override void OnDetaching()
        {
            _dataGrid.RemoveHandler(InputElement.PointerReleasedEvent, DataGrid_PointerReleased);
            _dataGrid.RemoveHandler(InputElement.PointerPressedEvent, DataGrid_PointerPressed);
        }

        private void DataGrid_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            void MarkHandled()
            {
                e.Handled = true;
                AssociatedObject?.Focus();
            }

            _wasMouseDownHandled = false;
            _lastClickedRow = null;
            _lastMouseDownPoint = e.GetPosition(_dataGrid);

            // Only Extended selection mode is intercepted for left clicks; in other modes the grid
            // handles them as usual.
            var isRowSelectionMode = _dataGrid.SelectionMode == DataGridSelectionMode.Extended;

            // Prevent only left-click deselection of row
            if (isRowSelectionMode && (e.KeyModifiers == KeyModifiers.None || e.KeyModifiers == KeyModifiers.Alt) && e.GetCurrentPoint(_dataGrid).Properties.IsLeftButtonPressed)
            {
                // Marking the press handled stops handlers that skip handled events, so the
                // selection is not collapsed on press; the collapse is deferred to release. Alt is
                // allowed here, but release requires no modifiers, so an Alt-click keeps the whole
                // selection.
                var row = (e.Source as Control)?.FindAncestorOfType<DataGridRow>();

                if (row != null && _dataGrid.SelectedItems.Contains(row.DataContext) && _dataGrid.SelectedItems.Count > 1)
                {
                    _wasMouseDownHandled = true;
                    _lastClickedRow = row;
                    MarkHandled();
                }

                // Any other left press returns without handling and keeps the grid's usual
                // selection behaviour.
                return;
            }

            // Prevent Right-Click selection - Macs
            if (Pelberia.Themes.Avalonia.AvaloniaExtensions.IsAlternateRightClick(e, _dataGrid))
            {
                var row = (e.Source as Control)?.FindAncestorOfType<DataGridRow>();
                // An alternate right click on an unselected row replaces the selection with that
                // row; on a selected row the selection is kept. The press is handled in both
                // cases.
                if (row != null && _dataGrid.SelectedItems.Contains(row.DataContext) == false)
                {
                    _dataGrid.SelectedItems.Clear();
                    _dataGrid.SelectedItem = row.DataContext;
                }
                MarkHandled();
            }
        }

        private void DataGrid_PointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            var position = e.GetPosition(_dataGrid);

            // Collapses the selection to the pressed row only if the pointer stayed within
            // IsInClickTolerance of the press point, so a press that moves away keeps the
            // selection.
            if (_wasMouseDownHandled && e.KeyModifiers == KeyModifiers.None && e.InitialPressMouseButton == MouseButton.Left
                                   && position.IsInClickTolerance(_lastMouseDownPoint))
            {
                _dataGrid.SelectedItems.Clear();
                _dataGrid.SelectedItem = _lastClickedRow.DataContext;
            }
        }
    }
}
