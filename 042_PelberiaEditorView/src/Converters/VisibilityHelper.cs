/*
 * Derives a control's IsVisible from two attached properties, HasAccess and BaseVisibility,
 * recomputing it whenever either changes on any control; both must allow it for the control to
 * show.
 */
using System;
using Avalonia;
using Avalonia.Controls;

namespace Pelberia.Editor.View.Converters;

public static class VisibilityHelper
{
    public static readonly AttachedProperty<bool?> HasAccessProperty =
        AvaloniaProperty.RegisterAttached<Control, bool?>("HasAccess", typeof(VisibilityHelper), null);// null=not yet set, no binding

    public static bool? GetHasAccess(Control element)
        => element.GetValue<bool?>(HasAccessProperty);

    public static void SetHasAccess(Control element, bool? value)
        => element.SetValue(HasAccessProperty, value);

    public static readonly AttachedProperty<bool> BaseVisibilityProperty =
        AvaloniaProperty.RegisterAttached<Control, bool>("BaseVisibility", typeof(VisibilityHelper), false);

    public static bool GetBaseVisibility(Control element)
        => element.GetValue(BaseVisibilityProperty);

    public static void SetBaseVisibility(Control element, bool value)
        => element.SetValue(BaseVisibilityProperty, value);

    static VisibilityHelper()
    {
        HasAccessProperty.Changed.Subscribe(x => OnVisibilityChanged(x.Sender));
        BaseVisibilityProperty.Changed.Subscribe(x => OnVisibilityChanged(x.Sender));
    }

    private static void OnVisibilityChanged(object? sender)
    {
        if (sender is not Control element)
            return;

        // A HasAccess of null or false hides the control regardless of BaseVisibility; since only
        // changes trigger this, a control that never has either property set keeps its own
        // IsVisible.
        element.IsVisible =
            GetHasAccess(element) == true &&
            GetBaseVisibility(element);
    }
}
