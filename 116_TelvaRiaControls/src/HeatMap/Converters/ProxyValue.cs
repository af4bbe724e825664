/*
 * An AvaloniaObject with a single bindable styled property, Value, that holds any object or null.
 */
using Avalonia;

namespace TelvaRia.Controls.HeatMap.Converters;

public class ProxyValue : AvaloniaObject
{
    public static readonly StyledProperty<object?> ValueProperty =
        AvaloniaProperty.Register<ProxyValue, object?>(nameof(Value));

    public object? Value
    {
        get => GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }
}
