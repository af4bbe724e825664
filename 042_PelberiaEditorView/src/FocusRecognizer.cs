/*
 * Runs an action each time a control receives focus, unless Disable has been called; Enable
 * resumes it and Dispose detaches the GotFocus handler.
 */
using Avalonia.Controls;
using System;
using System.Reactive.Linq;

namespace Pelberia.Editor.View;

internal class FocusRecognizer : IDisposable
{
    private readonly Control _view;
    private readonly Action _action;
    private IDisposable? _subscription;
    /// <summary>
    /// Starts enabled, so focus events are acted on from construction.
    /// </summary>
    private bool _isEnabled = true;

    public FocusRecognizer(Control view, Action action)
    {
        _view = view ?? throw new ArgumentNullException(nameof(view));
        _action = action ?? throw new ArgumentNullException(nameof(action));

        _subscription = Observable
            .FromEventPattern<global::Avalonia.Input.GotFocusEventArgs>(
                h => _view.GotFocus += h,
                h => _view.GotFocus -= h)
            .Subscribe(x =>
            {
                if (_isEnabled)
                {
                    action();
                }
            });
    }

    public void Dispose()
    {
        // The subscription is always created in the constructor, so it is not null here; disposing
        // removes the GotFocus handler.
        this._subscription!.Dispose();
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
