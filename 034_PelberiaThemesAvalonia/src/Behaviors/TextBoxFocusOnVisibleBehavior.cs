/*
 * Focuses a TextBox each time its IsVisible becomes true, through a ReactiveUI subscription made
 * on attach and disposed on detach.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class TextBoxFocusOnVisibleBehavior : Behavior<TextBox>
{
    private IDisposable? _isVisibleDisposable;

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        // WhenAnyValue also emits the current value, so a box already visible when the behaviour
        // attaches is focused immediately.
        _isVisibleDisposable = AssociatedObject.WhenAnyValue(x => x.IsVisible)
            .Where(isVisible => isVisible)
            .Subscribe(_ => AssociatedObject?.Focus());
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        _isVisibleDisposable?.Dispose();
    }
}
