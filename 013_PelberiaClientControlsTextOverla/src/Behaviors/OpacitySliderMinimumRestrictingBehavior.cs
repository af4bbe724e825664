/*
 * Raises the slider's Minimum to 1 after its first value change, so only the starting value may
 * sit below 1.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Behaviors;

public class OpacitySliderMinimumRestrictingBehavior : Behavior<global::Avalonia.Controls.Slider>
{
    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject == null)
            return;

        // Skip(1) drops the value emitted at subscription, and Take(1) reacts to the first real
        // change only.
        this.WhenAnyValue(x => x.AssociatedObject!.Value)
            .Skip(1)
            .Take(1)
            .Subscribe(x => AssociatedObject.Minimum = 1);
    }
}
