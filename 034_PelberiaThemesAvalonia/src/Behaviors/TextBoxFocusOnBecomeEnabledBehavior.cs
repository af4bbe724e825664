/*
 * Focuses a TextBox whenever it becomes effectively enabled, using a ReactiveUI subscription made
 * in OnAttached and disposed in OnDetaching.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBoxFocusOnBecomeEnabledBehavior : Behavior<TextBox>
{
    private IDisposable? _subscription;

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        // WhenAnyValue also emits the current value on subscription, so a box that is already
        // enabled on attach asks for focus at once.
        _subscription = AssociatedObject.WhenAnyValue(x => x.IsEffectivelyEnabled)
           .Where(x => x)
           .Subscribe(_ => OnRequestFocus());
    }

    protected virtual void OnRequestFocus()
    {
        // Focus is posted to the UI thread rather than called inside the property-change
        // notification; the box may be gone by then, hence the null check.
        Dispatcher.UIThread.Post(() =>
        {
            AssociatedObject?.Focus();
        });
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        _subscription?.Dispose();
        _subscription = null;
    }
}
