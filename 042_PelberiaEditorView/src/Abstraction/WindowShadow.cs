/*
 * Attaches two shadow settings to windows, a bool and a double. Each coerce callback turns its
 * value into an on/off flag, passes it through SetHasShadow to a resolved IWindowShadowProvider,
 * and returns the value unchanged, so the stored property is never altered.
 */
using Avalonia;
using Avalonia.Controls;
using Pelberia;
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.View.Abstraction;

public class WindowShadow : AvaloniaObject
{
    public static readonly StyledProperty<bool> WindowHasShadowProperty = AvaloniaProperty
        .RegisterAttached<WindowShadow, Window, bool>("WindowHasShadow", true, false, global::Avalonia.Data.BindingMode.OneWay, coerce: Coerce);

    private static bool Coerce(AvaloniaObject window, bool hasShadow)
    {
        SetHasShadow(window, hasShadow);
        return hasShadow;
    }
        
    public static void SetWindowHasShadow(AvaloniaObject element, bool value)
    {
        element.SetValue(WindowHasShadowProperty, value);
    }

    public static bool GetWindowHasShadow(AvaloniaObject element)
    {
        return element.GetValue(WindowHasShadowProperty);
    }

    /// <summary>
    /// The double form gives a shadow only when the value is near 1.0: 1.0 gives a shadow, while
    /// 0.5 or 0.0 give none. The default of 1.0 starts with a shadow.
    /// </summary>
    public static readonly StyledProperty<double> WindowHasShadowFromDoubleProperty = AvaloniaProperty
        .RegisterAttached<WindowShadow, Window, double>("WindowHasShadowFromDouble", 1.0, false, global::Avalonia.Data.BindingMode.OneWay, coerce: Coerce);

    /// <summary>
    /// This overload is picked over the bool Coerce by its double parameter.
    /// </summary>
    private static double Coerce(AvaloniaObject window, double alpha)
    {
        SetHasShadow(window, alpha.NearEqualTo(1.0));
        return alpha;
    }

    public static void SetWindowHasShadowFromDouble(AvaloniaObject element, double value)
    {
        element.SetValue(WindowHasShadowFromDoubleProperty, value);
    }

    public static double GetWindowHasShadowFromDouble(AvaloniaObject element)
    {
        return element.GetValue(WindowHasShadowFromDoubleProperty);
    }

    private static void SetHasShadow(AvaloniaObject window, bool hasShadow)
    {
        // Nothing is forwarded when no provider resolves.
        DependencyResolver.Get<IWindowShadowProvider>()?.SetWindowHasShadow(window, hasShadow);
    }
}
