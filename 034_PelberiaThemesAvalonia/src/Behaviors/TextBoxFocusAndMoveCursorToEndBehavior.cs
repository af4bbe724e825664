/*
 * Focuses a TextBox and puts the caret at the end of its text each time the bound Request
 * observable emits. A subscription on the Request property itself swaps the inner subscription
 * whenever a new observable is assigned, and both are disposed on detach.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBoxFocusAndMoveCursorToEndBehavior : Behavior<TextBox>
{
    public static readonly StyledProperty<IObservable<Unit>?> RequestProperty =
        AvaloniaProperty.Register<TextBoxFocusAndMoveCursorToEndBehavior, IObservable<Unit>?>(nameof(Request));

    /// <summary>
    /// Subscription to the current Request observable; replaced whenever Request changes.
    /// </summary>
    private IDisposable? _subscribe;

    /// <summary>
    /// Subscription to changes of the Request property; it outlives individual Request observables.
    /// </summary>
    private IDisposable? _requestSubscription;

    public IObservable<Unit>? Request
    {
        get => GetValue(RequestProperty);
        set => SetValue(RequestProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
        {
            return;
        }

        _requestSubscription?.Dispose();
        _requestSubscription = this.WhenAnyValue(x => x.Request)
            .Subscribe(request =>
            {
                // The old observable is dropped before the new one is used, so only the latest
                // Request can move the caret.
                _subscribe?.Dispose();

                if (request == null)
                {
                    return;
                }

                _subscribe = request
                    .ObserveOnUI()
                    .Subscribe(_ =>
                    {
                        var control = AssociatedObject;

                        if (control is null)
                        {
                            return;
                        }

                        control.Focus();
                        control.ClearSelection();
                        // The caret is reset to 0 first, so empty or null text leaves it there;
                        // for "hello" it then moves to 5.
                        control.CaretIndex = 0;

                        var length = control.Text?.Length ?? 0;

                        if (length <= 0)
                        {
                            return;
                        }

                        control.CaretIndex = length;
                    });
            });
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        _requestSubscription?.Dispose();
        _requestSubscription = null;
        _subscribe?.Dispose();
        _subscribe = null;
    }
}
