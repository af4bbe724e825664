/*
 * A converter that can sit in resources while its real conversion is plugged in later. Convert and
 * ConvertBack call the ForwardConversion and BackwardConversion delegates when these are set.
 * Assigning Converter fills both delegates from that converter. The attached ConverterSource
 * property lets a control push a converter into a ProxyConverter, found through its Target, a
 * resource key, or its own resources. Initialized is raised on the first Convert call.
 */
using System;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;

namespace TelvaRia.Controls.HeatMap.Converters;

public class ProxyConverter : AvaloniaObject, IValueConverter
{
    public static readonly DirectProperty<ProxyConverter, IValueConverter?> ConverterProperty =
        AvaloniaProperty.RegisterDirect<ProxyConverter, IValueConverter?>(
            nameof(Converter),
            p => p.Converter,
            (p, v) => p.Converter = v);

    public static readonly AttachedProperty<IValueConverter?> ConverterSourceProperty =
        AvaloniaProperty.RegisterAttached<ProxyConverter, Control, IValueConverter?>(
            "ConverterSource");

    public static readonly AttachedProperty<ProxyConverter> TargetProperty =
        AvaloniaProperty.RegisterAttached<ProxyConverter, Control, ProxyConverter>("Target");

    public static readonly AttachedProperty<string?> TargetResourceKeyProperty =
        AvaloniaProperty.RegisterAttached<ProxyConverter, Control, string?>("TargetResourceKey");

    /// <summary>
    /// A styled property on a non-control object; a change here only raises DataContextChanged, and
    /// nothing else reads it.
    /// </summary>
    public static readonly StyledProperty<object?> DataContextProperty =
        AvaloniaProperty.Register<ProxyConverter, object?>("DataContext");

    public Func<object?, Type, object?, CultureInfo, object?>? ForwardConversion { get; set; }
    public Func<object?, Type, object?, CultureInfo, object?>? BackwardConversion { get; set; }

    private bool _initialized;
    private IValueConverter? _converter;

    static ProxyConverter()
    {
        ConverterProperty.Changed.AddClassHandler<ProxyConverter>((s, v) => s.OnConverterChanged());
        ConverterSourceProperty.Changed.AddClassHandler<Control>(OnConverterSourcePropertyChanged);
        DataContextProperty.Changed.AddClassHandler<ProxyConverter>((s, v) => s.OnDataContextChanged());
    }

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Initialized fires before the delegate check, so a handler that sets ForwardConversion
        // affects this same call.
        if (!_initialized)
        {
            Initialized?.Invoke(this, EventArgs.Empty);
            _initialized = true;
        }

        if (ForwardConversion != null)
            return ForwardConversion(value, targetType, parameter, culture);

        // With no delegate, a value passes through only when its runtime type is exactly
        // targetType. Anything else becomes the type's default. For example, an int 5 bound to a
        // double target gives 0.0, and a string bound to an object target gives null.
        if (value?.GetType() == targetType)
            return value;

        return targetType.IsValueType
            ? Activator.CreateInstance(targetType)
            : null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // With no delegate, the value is returned unchanged.
        return BackwardConversion != null ? BackwardConversion(value, targetType, parameter, culture) : value;
    }

    public IValueConverter? Converter
    {
        get => _converter;
        set => SetAndRaise(ConverterProperty, ref _converter, value);
    }

    private void OnConverterChanged()
    {
        // A null Converter leaves the delegates from the previous converter in place.
        if (Converter != null)
        {
            var old = Converter;
            // The lambdas capture this converter instance, so a later Converter change replaces
            // both delegates through this handler.
            ForwardConversion = (v, t, p, c) => old.Convert(v, t, p, c);
            BackwardConversion = (v, t, p, c) => old.ConvertBack(v, t, p, c);
        }
    }

    public static IValueConverter? GetConverterSource(AvaloniaObject obj)
    {
        return obj.GetValue(ConverterSourceProperty);
    }

    public static void SetConverterSource(AvaloniaObject obj, IValueConverter? value)
    {
        obj.SetValue(ConverterSourceProperty, value);
    }

    /// <summary>
    /// Looks up the proxy first through the control's Target, then under TargetResourceKey in the
    /// control's Resources, then as the first ProxyConverter among the Resources values. If none is
    /// found, the new converter is dropped. A new value that is not an IValueConverter sets
    /// Converter to null.
    /// </summary>
    private static void OnConverterSourcePropertyChanged(AvaloniaObject? o, AvaloniaPropertyChangedEventArgs e)
    {
        var control = o as Control;
        ProxyConverter? proxy = GetTarget(control);

        if (proxy == null)
        {
            string? resourceKey = GetTargetResourceKey(control);
            if (!string.IsNullOrEmpty(resourceKey) && control.Resources.ContainsKey(resourceKey))
                proxy = control.Resources[resourceKey] as ProxyConverter;
        }

        if (proxy == null)
            proxy = control.Resources.Values.OfType<ProxyConverter>().FirstOrDefault();

        if (proxy != null)
            proxy.Converter = e.NewValue as IValueConverter;
    }

    public static ProxyConverter GetTarget(AvaloniaObject obj)
    {
        return obj.GetValue(TargetProperty);
    }

    public static void SetTarget(AvaloniaObject obj, ProxyConverter value)
    {
        obj.SetValue(TargetProperty, value);
    }

    public static string? GetTargetResourceKey(AvaloniaObject obj)
    {
        return obj.GetValue(TargetResourceKeyProperty);
    }

    public static void SetTargetResourceKey(AvaloniaObject obj, string? value)
    {
        obj.SetValue(TargetResourceKeyProperty, value);
    }

    public object? DataContext
    {
        get => GetValue(DataContextProperty);
        set => SetValue(DataContextProperty, value);
    }

    public event EventHandler? DataContextChanged;

    public event EventHandler<EventArgs>? Initialized;

    private void OnDataContextChanged()
    {
        if (DataContextChanged != null)
        {
            DataContextChanged(this, EventArgs.Empty);
        }
    }
}
