/*
 * Makes a grid view start cell editing only on a slow second click of the same cell, not through
 * its own pointer-triggered edits. Each cell press records the cell and arms a flag if it matches
 * the previous press. Each left-button release is handled after one double-tap interval, and then
 * calls BeginEdit only if the flag is still set. A double tap, loss of keyboard focus or a
 * drag-over clears the flag in the meantime. The BeginningEdit handler refuses edits raised by a
 * pointer press or within one second of a drag-over, and runs EditBeginningCommand for every other
 * edit.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Reactive;
using Avalonia.Xaml.Interactivity;
using Pelberia.Themes.Avalonia.Controls;
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;

namespace Pelberia.Editor.View.Behaviors;

public class RestrictDoubleClickToEditDataGridBehavior : Behavior<GridView>
{
    /// <summary>
    /// The command runs with a null parameter each time BeginningEdit lets an edit go ahead.
    /// </summary>
    public static readonly DirectProperty<RestrictDoubleClickToEditDataGridBehavior, ICommand?> EditBeginningCommandProperty =
        AvaloniaProperty.RegisterDirect<RestrictDoubleClickToEditDataGridBehavior, ICommand?>(
            nameof(EditBeginningCommand),
            o => o.EditBeginningCommand,
            (o, v) => o.EditBeginningCommand = v
        );

    private ICommand? _editBeginningCommand;

    public ICommand? EditBeginningCommand
    {
        get => _editBeginningCommand;
        set => SetAndRaise(EditBeginningCommandProperty, ref _editBeginningCommand, value);
    }

    private CompositeDisposable? _disposables;

    // state is true, when its allowed to start editing on the next click
    private bool _canStartEditOnNextClick;

    // force persistence, because in combination with double click to edit, the drag over event is not able to be cancel
    private System.DateTime _lastDragOverTime;

    // store last pointer pressed event args for subsequent filtering against pointer released event args.
    // This is necessary to ensure the pressed event occurred within the same cell as the running (released) event.
    // We simply reject releases in a different cell than the pressed event (e.g. while resizing a column).
    private DataGridCellPointerPressedEventArgs? _lastCellPointerPressedArgs;

    protected override void OnAttached()
    {
        if (AssociatedObject == null)
        {
            return;
        }

        var associatedObject = AssociatedObject;

        // Disposing earlier subscriptions first stops a repeated attach from leaving two sets of
        // handlers on the same events.
        _disposables?.Dispose();
        _disposables = new CompositeDisposable();

        associatedObject.BeginningEdit += AssociatedObject_BeginningEdit;
        associatedObject.DoubleTapped += AssociatedObject_DoubleTapped;

        // Only the change to false matters: once focus leaves the grid, the next click counts as a
        // first click again.
        associatedObject
            .GetObservable(InputElement.IsKeyboardFocusWithinProperty)
            .Where(value => !value)
            .Subscribe(_ => OnIsKeyboardFocusLost())
            .DisposeWith(_disposables);

        // The fallback is 700 ms. Releases wait this long so that a double tap can clear the armed
        // state before the delayed handler checks it.
        var doubleClickTime = Application.Current?.PlatformSettings?.GetDoubleTapTime(default) ?? TimeSpan.FromMilliseconds(700);

        Observable
            .FromEventPattern<DataGridCellPointerPressedEventArgs>(
                h => associatedObject.CellPointerPressed += h,
                h => associatedObject.CellPointerPressed -= h
            )
            .Subscribe(args =>
            {
                // Presses that another handler has already handled leave both the stored press and
                // the flag untouched.
                if (args.EventArgs.PointerPressedEventArgs.Handled)
                    return;

                // Example: a first press on cell A arms nothing; a second press on A arms the
                // flag; a later press on B disarms it and makes B the new reference.
                var isDifferentCell = _lastCellPointerPressedArgs == null ||
                                      _lastCellPointerPressedArgs.Cell != args.EventArgs.Cell;

                _lastCellPointerPressedArgs = args.EventArgs;
                _canStartEditOnNextClick = !isDifferentCell;
            })
            .DisposeWith(_disposables);

        // Rx Delay emits on a background scheduler by default, so ObserveOnUI comes after it and
        // before any grid call in the subscriber.
        Observable
            .FromEventPattern<DataGridCellPointerReleasedEventArgs>(
                h => associatedObject.CellPointerReleased += h,
                h => associatedObject.CellPointerReleased -= h
            )
            .Where(e => e.EventArgs.PointerReleasedEventArgs.InitialPressMouseButton == MouseButton.Left)
            .Delay(doubleClickTime)
            .ObserveOnUI()
            .Subscribe(AssociatedObject_CellPointerReleasedEventArgsDelayed)
            .DisposeWith(_disposables);

        // The final true also delivers drag-over events that a child element has already marked
        // handled.
        associatedObject.AddHandler(
            DragDrop.DragOverEvent,
            AssociatedObject_DragOver,
            RoutingStrategies.Direct | RoutingStrategies.Bubble,
            true
        );
    }

    private void AssociatedObject_DoubleTapped(object? sender, global::Avalonia.Interactivity.RoutedEventArgs e)
    {
        _canStartEditOnNextClick = false;
        _lastCellPointerPressedArgs = null;
    }

    private void AssociatedObject_DragOver(object? sender, DragEventArgs e)
    {
        // Stamping the time lets AssociatedObject_BeginningEdit reject edits for one second after
        // the last drag-over.
        AssociatedObject?.CancelEdit();
        _canStartEditOnNextClick = false;
        _lastDragOverTime = DateTime.Now;
    }

    private void AssociatedObject_CellPointerReleasedEventArgsDelayed(
        EventPattern<DataGridCellPointerReleasedEventArgs> obj)
    {
        var uiObject = AssociatedObject;
        if (uiObject == null || !uiObject.IsVisible)
        {
            return;
        }

        // An edit starts only when all of these hold: the press and release share a cell, the
        // column is editable, the press was a single click, and the flag survived the delay.
        if (_lastCellPointerPressedArgs?.PointerPressedEventArgs == null ||
            obj.EventArgs.PointerReleasedEventArgs == null ||
            obj.EventArgs.Column == null ||
            obj.EventArgs.Column.IsReadOnly ||
            _lastCellPointerPressedArgs?.Cell == null ||
            _lastCellPointerPressedArgs.Cell != obj.EventArgs.Cell ||
            _lastCellPointerPressedArgs.PointerPressedEventArgs.ClickCount != 1 ||
            !_canStartEditOnNextClick)
        {
            return;
        }

        // An open context menu is closed before editing begins.
        if (uiObject.ContextMenu?.IsOpen == true)
            uiObject.ContextMenu.Close();

        uiObject.BeginEdit();
        // Disarming after the edit starts means a further edit needs another press on the same
        // cell.
        _canStartEditOnNextClick = false;
    }

    private void AssociatedObject_BeginningEdit(object? sender, DataGridBeginningEditEventArgs e)
    {
        // Edits raised by a pointer press are cancelled, as is any edit within one second of a
        // drag-over; the command does not run for these.
        if (e.EditingEventArgs is PointerPressedEventArgs || DateTime.Now - _lastDragOverTime < TimeSpan.FromSeconds(1))
        {
            e.Cancel = true;
            return;
        }

        EditBeginningCommand?.Execute(null);
    }

    protected override void OnDetaching()
    {
        // Handlers added directly are removed one by one, while the observable subscriptions go
        // with the CompositeDisposable.
        AssociatedObject.BeginningEdit -= AssociatedObject_BeginningEdit;
        AssociatedObject.DoubleTapped -= AssociatedObject_DoubleTapped;
        AssociatedObject.RemoveHandler(DragDrop.DragOverEvent, AssociatedObject_DragOver);
        _disposables?.Dispose();
    }

    private void OnIsKeyboardFocusLost()
    {
        _canStartEditOnNextClick = false;
        _lastCellPointerPressedArgs = null;
    }
}
