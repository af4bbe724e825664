/*
 * Clears keyboard focus in the control's top level whenever the associated control becomes
 * disabled.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class UnfocusOnDisabledBehavior : Behavior<Control>
{
    private IDisposable? _subscription;

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        // WhenAnyValue also emits the current value, so a control already disabled on attach
        // clears focus at once.
        _subscription = this
            .WhenAnyValue(x => x.AssociatedObject.IsEnabled)
            .Where(isEnabled => isEnabled == false)
            .Subscribe(_ =>
            {
                // ClearFocus clears whatever element holds focus in that top level, even one other
                // than this control; with no top level nothing happens.
                TopLevel.GetTopLevel(AssociatedObject)?.FocusManager?.ClearFocus();
            });
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        _subscription?.Dispose();
    }
}
