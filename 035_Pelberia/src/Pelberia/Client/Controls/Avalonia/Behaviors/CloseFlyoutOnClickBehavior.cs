/*
 * Timestamps each close of a button's flyout through a ReactiveUI subscription on Flyout.IsOpen.
 * On a click within 500 ms of that close, it reassigns the button's Flyout to the same instance.
 * OnAttached wires both the subscription and the Click handler, and OnDetaching removes both.
 */
using System;
using System.Reactive.Linq;

using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

using ReactiveUI;

namespace Pelberia.Client.Controls.Avalonia.Behaviors;

public class CloseFlyoutOnClickBehavior : Behavior<Button>
{
    /// <summary>
    /// MinValue makes the elapsed time in OnButtonClick far larger than 500 ms until the first
    /// false IsOpen value arrives.
    /// </summary>
    private DateTimeOffset _lastTimeFlyoutClosed = DateTimeOffset.MinValue;
    private IDisposable? _isFlyoutClosedSubscription;

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
        {
            return;
        }

        AssociatedObject.Click += OnButtonClick;

        // WhenAnyValue also emits the current value on subscribe, so a flyout that starts closed
        // sets the stamp at attach time.
        _isFlyoutClosedSubscription = AssociatedObject
                .WhenAnyValue(x => x.Flyout!.IsOpen)
                .Where(isOpen => !isOpen)
                .Subscribe(_ =>
                {
                    _lastTimeFlyoutClosed = DateTimeOffset.Now;
                });
    }

    private void OnButtonClick(object? sender, RoutedEventArgs e)
    {
        Button button = (Button)sender!;
        // Example: the flyout closes at t. A click at t+300 ms gives 300 < 500 and reassigns the
        // flyout, while a click at t+600 ms does nothing.
        if (DateTimeOffset.Now - _lastTimeFlyoutClosed < TimeSpan.FromMilliseconds(500))
        {
            FlyoutBase? flyout = button.Flyout;
            // Setting null and then the same instance raises two Flyout property changes, whereas
            // assigning the instance directly would leave the value unchanged.
            button.Flyout = null;
            button.Flyout = flyout;
        }
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        if (AssociatedObject != null)
        {
            AssociatedObject.Click -= OnButtonClick;
        }
        // Ends the IsOpen subscription so the stamp is no longer updated after detach.
        _isFlyoutClosedSubscription?.Dispose();
    }
}
