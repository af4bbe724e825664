/*
 * Registers an attached opacity value for windows whose coerce callback clamps it to 0..1 and
 * passes the clamped value to a resolved IWindowOpacityProvider before storing it.
 */
using Avalonia;
using Avalonia.Controls;
using Pelberia;
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.View.Abstraction;

public class WindowOpacity : AvaloniaObject
{
    public static readonly StyledProperty<double> WindowOpacityProperty = AvaloniaProperty
        .RegisterAttached<WindowOpacity, Window, double>("WindowOpacity", 1.0, false, global::Avalonia.Data.BindingMode.OneWay,
            coerce: Coerce);

    private static double Coerce(AvaloniaObject window, double opacity)
    {
        // For example, 1.5 is stored as 1.0 and -0.2 as 0.0.
        opacity = opacity.Clamp(0.0, 1.0);

        // Skipped when no provider resolves, but the value is still stored.
        DependencyResolver.Get<IWindowOpacityProvider>()?.SetWindowOpacity(window, opacity);
        return opacity;
    }

    public static void SetWindowOpacity(AvaloniaObject element, double value)
    {
        element.SetValue(WindowOpacityProperty, value);
    }

    public static double GetWindowOpacity(AvaloniaObject element)
    {
        return element.GetValue(WindowOpacityProperty);
    }
}
