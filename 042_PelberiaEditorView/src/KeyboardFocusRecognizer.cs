/*
 * Runs an action when keyboard focus enters a control or a pointer is pressed anywhere inside it.
 * It is gated by an enable flag and, when built from a DockPane, by that pane being selected. The
 * DockPane constructor watches the pane's parent control rather than the pane itself. Dispose
 * releases the focus-within subscription and removes the pointer handler.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Pelberia.Editor.View.Controls;

namespace Pelberia.Editor.View;

public sealed class KeyboardFocusRecognizer : IDisposable
{
    private readonly DockPane _dockPane;
    private readonly Action _action;
    private readonly IDisposable? _subscription;
    private bool _isEnabled = true;
    private readonly Control _view;

    public KeyboardFocusRecognizer(Control view, Action action)
    {
        _action = action ?? throw new ArgumentNullException(nameof(action));
        _view = view;
        if (_view == null)
        {
            // With a null view nothing is subscribed, and Dispose has nothing to release.
            return;
        }
        _subscription = _view.GetObservable(InputElement.IsKeyboardFocusWithinProperty).Subscribe(OnIsKeyboardFocusWithinChanged);
        // Tunnel routing plus handledEventsToo means presses are seen even when a child handles
        // them.
        _view.AddHandler(InputElement.PointerPressedEvent, OnPointerPressed, RoutingStrategies.Tunnel, true);    }

    public KeyboardFocusRecognizer(DockPane dockPane, Action action)
        : this((dockPane.Parent as Control) ?? throw new ArgumentException("Parent is null", nameof(dockPane)), action)
    {
        _dockPane = dockPane;
    }

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (_isEnabled && IsDockPaneSelected())
        {
            _action();
        }
    }

    private void OnIsKeyboardFocusWithinChanged(bool isKeyboardFocusWithin)
    {
        if (_isEnabled && isKeyboardFocusWithin && IsDockPaneSelected())
        {
            _action();
        }
    }

    private bool IsDockPaneSelected()
    {
        // Without a dock pane every event counts as selected.
        return _dockPane?.IsSelected ?? true;
    }

    public void Dispose()
    {
        _subscription?.Dispose();
        _view?.RemoveHandler(InputElement.PointerPressedEvent, OnPointerPressed);
    }

    public void Enable()
    {
        this._isEnabled = true;
    }

    public void Disable()
    {
        this._isEnabled = false;
    }
    
}
