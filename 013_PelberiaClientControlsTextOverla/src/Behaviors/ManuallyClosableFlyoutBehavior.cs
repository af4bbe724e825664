/*
 * Lets bound code close a Flyout by setting IsFlyoutOpen to false, while opening the flyout writes
 * its IsOpen state back into that property. Closing is driven by an observable on IsFlyoutOpen and
 * opening by the Opened event, which is subscribed on attach and removed on detach.
 */
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Behaviors;

public class ManuallyClosableFlyoutBehavior : Behavior<Flyout>
{
    public static readonly StyledProperty<bool> IsFlyoutOpenProperty = AvaloniaProperty.Register<ManuallyClosableFlyoutBehavior, bool>(
        nameof(IsFlyoutOpen)
    );

    public bool IsFlyoutOpen
    {
        get => GetValue(IsFlyoutOpenProperty);
        set => SetValue(IsFlyoutOpenProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        // WhenAnyValue emits the current value at once; Skip(1) drops the first false, usually
        // that initial default, so attaching does not call Hide.
        this.WhenAnyValue(x => x.IsFlyoutOpen)
            .Where(x => x == false)
            .Skip(1)
            .Subscribe(x => AssociatedObject?.Hide());

        AssociatedObject.Opened += AssociatedObjectOnOpened;
    }

    private void AssociatedObjectOnOpened(object? sender, EventArgs args)
    {
        if (sender is Flyout flyout)
            IsFlyoutOpen = flyout.IsOpen;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (AssociatedObject == null)
            return;

        AssociatedObject.Opened -= AssociatedObjectOnOpened;
    }
}
