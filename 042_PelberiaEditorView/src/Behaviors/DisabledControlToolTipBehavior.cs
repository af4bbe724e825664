/*
 * Shows a tooltip on the attached control only while the behavior's own IsEnabled is false, and
 * removes it while that is true. Changes to either property, and attaching, all funnel into
 * UpdateToolTip.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using Serilog;

namespace Pelberia.Editor.View.Behaviors;

public class DisabledControlToolTipBehavior : Behavior<Control>
{
    /// <summary>
    /// Subscribes once for the whole class; handlers filter by sender, and changes made before
    /// attaching find no control and are picked up by OnAttached.
    /// </summary>
    static DisabledControlToolTipBehavior()
    {
        TipProperty.Changed.Subscribe(OnTipChanged);
        IsEnabledProperty.Changed.Subscribe(OnIsEnabledChanged);
    }

    public string Tip
    {
        get => GetValue(TipProperty);
        set => SetValue(TipProperty, value);
    }

    public bool IsEnabled
    {
        get => GetValue(IsEnabledProperty);
        set => SetValue(IsEnabledProperty, value);
    }

    public static readonly StyledProperty<string?> TipProperty =
        AvaloniaProperty.Register<DisabledControlToolTipBehavior, string?>(nameof(Tip));

    /// <summary>
    /// Separate from the control's IsEnabled and must be set or bound; it defaults to false, so the
    /// tip shows until it becomes true.
    /// </summary>
    public static readonly StyledProperty<bool> IsEnabledProperty =
        AvaloniaProperty.Register<DisabledControlToolTipBehavior, bool>(nameof(IsEnabled));

    protected override void OnAttached()
    {
        base.OnAttached();
        UpdateToolTip(this);
    }

    private static void OnTipChanged(AvaloniaPropertyChangedEventArgs<string?> e)
    {
        if (e.Sender is not DisabledControlToolTipBehavior b)
        {
            return;
        }

        UpdateToolTip(b);
    }

    private static void OnIsEnabledChanged(AvaloniaPropertyChangedEventArgs<bool> e)
    {
        if (e.Sender is not DisabledControlToolTipBehavior b)
        {
            return;
        }

        UpdateToolTip(b);
    }

    private static void UpdateToolTip(DisabledControlToolTipBehavior? behavior)
    {
        Control? control = behavior?.AssociatedObject;
        if (control is null)
        {
            return;
        }

        try
        {
            ToolTip.SetTip(control, behavior!.IsEnabled ? null : behavior.Tip);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "DisabledControl ToolTip SetTip failed");
        }
    }
}
