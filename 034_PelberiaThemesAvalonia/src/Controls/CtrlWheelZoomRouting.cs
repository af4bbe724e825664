using Avalonia;
using Avalonia.Controls;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// Marks a control that zooms its own content on Ctrl+wheel (a tagging canvas, a timeline panel), so
/// the gesture is kept by that control rather than zooming the surrounding view.
/// </summary>
public static class CtrlWheelZoomRouting
{
    public static readonly AttachedProperty<bool> PreferLocalCtrlWheelZoomProperty =
        AvaloniaProperty.RegisterAttached<Control, bool>("PreferLocalCtrlWheelZoom", typeof(CtrlWheelZoomRouting));

    public static bool GetPreferLocalCtrlWheelZoom(Control control) => control.GetValue(PreferLocalCtrlWheelZoomProperty);

    public static void SetPreferLocalCtrlWheelZoom(Control control, bool value) => control.SetValue(PreferLocalCtrlWheelZoomProperty, value);
}
