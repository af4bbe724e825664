/*
 * Moves tree selection from left-button press to release. A press on an item records that item and
 * the press position, focuses the item and skips the base handler. The release then selects the
 * recorded item unless a move beyond click tolerance, a button change or lost capture has cleared
 * it. It also puts focus back on the selected item's container when keyboard focus leaves the tree
 * and lands nowhere.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Client.Controls.Slider;
using Pelberia.Themes.Avalonia;

namespace Pelberia.Editor.View.Controls;

public class SelectOnReleaseTreeView : TreeView
{
    /// <summary>
    /// Lets this subclass use the TreeView theme styles.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(TreeView);

    private TreeViewItem? _pressedItem;
    private Point _pressedPoint;
    private bool _restoreFocusPending;

    public SelectOnReleaseTreeView()
    {
        // Tunnel routing with handled events included, so a drag is seen even when inner controls
        // handle the move.
        AddHandler(PointerMovedEvent, OnPointerMovedTunnel, RoutingStrategies.Tunnel, true);
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        var point = e.GetCurrentPoint(this);
        if (!point.Properties.IsLeftButtonPressed)
        {
            _pressedItem = null;
            base.OnPointerPressed(e);
            return;
        }

        // Passing true includes the source itself, so a press on the item's own visual counts.
        _pressedItem = (e.Source as Visual)?.FindAncestorOfType<TreeViewItem>(true);
        _pressedPoint = point.Position;

        if (_pressedItem is null)
        {
            base.OnPointerPressed(e);
            return;
        }

        // Text boxes inside an item keep the focus the press gives them.
        if (e.Source is not TextBox)
            _pressedItem.Focus();

        e.Handled = true;
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        var pressed = _pressedItem;
        // Cleared before selecting, so a release without a recorded press does nothing.
        _pressedItem = null;

        if (pressed is not null && e.InitialPressMouseButton == MouseButton.Left)
        {
            e.Handled = UpdateSelectionFromEventSource(pressed) == true;
        }
    }

    protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e)
    {
        base.OnPointerCaptureLost(e);
        _pressedItem = null;
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == IsKeyboardFocusWithinProperty)
        {
            if (!IsKeyboardFocusWithin && IsFocusLost())
            {
                _restoreFocusPending = true;
                // Loaded priority lets the focus change settle before the check runs again.
                Dispatcher.UIThread.Post(RestoreFocusToSelectedItem, DispatcherPriority.Loaded);
            }
        }
        else if (change.Property == SelectedItemProperty)
        {
            // A new selection may offer a container to focus where the old one had none.
            if (_restoreFocusPending)
                Dispatcher.UIThread.Post(RestoreFocusToSelectedItem, DispatcherPriority.Loaded);
        }
    }

    private void RestoreFocusToSelectedItem()
    {
        if (!_restoreFocusPending)
            return;

        if (!IsFocusLost())
        {
            _restoreFocusPending = false;
            return;
        }

        // The flag stays set when no container exists, so a later selection change retries.
        var container = SelectedItem is null ? null : TreeContainerFromItem(SelectedItem);
        if (container is null)
            return;

        _restoreFocusPending = false;
        container.Focus();
    }

    private bool IsFocusLost()
    {
        var focused = TopLevel.GetTopLevel(this)?.FocusManager?.GetFocusedElement() as Visual;
        // Focus counts as lost when nothing is focused or the focused element has left the visual
        // tree.
        return focused is null || focused.GetVisualRoot() is null;
    }

    private void OnPointerMovedTunnel(object? sender, PointerEventArgs e)
    {
        // Dragging past click tolerance or letting go of the left button cancels the pending
        // selection.
        if (_pressedItem is not null && (!e.Properties.IsLeftButtonPressed || !e.GetPosition(this).IsInClickTolerance(_pressedPoint)))
            _pressedItem = null;
    }
}
