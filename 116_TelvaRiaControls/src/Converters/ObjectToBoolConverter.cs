/*
 * Gives one bool for a bound value that is present and another for one that is absent, where a
 * value whose text is empty also counts as absent. Both results are direct Avalonia properties, so
 * they can be bound and raise change notifications.
 */
using System;
using Avalonia;
using Avalonia.Data.Converters;

namespace TelvaRia.Controls.Converters;

public class ObjectToBoolConverter : AvaloniaObject, IValueConverter
{
    /// <summary>
    /// Registered as direct properties backed by the private fields; the getter and setter lambdas
    /// go through the CLR properties so SetAndRaise runs.
    /// </summary>
    public static readonly DirectProperty<ObjectToBoolConverter, bool> NotNullValueProperty =
        AvaloniaProperty.RegisterDirect<ObjectToBoolConverter, bool>("NotNullValue",
            c => c.NotNullValue,
            (c, v) => c.NotNullValue = v);

    public static readonly DirectProperty<ObjectToBoolConverter, bool> NullValueProperty =
        AvaloniaProperty.RegisterDirect<ObjectToBoolConverter, bool>("NullValue",
            c => c.NullValue,
            (c, v) => c.NullValue = v);

    private bool _notNullValue;
    private bool _nullValue;

    /// <summary>
    /// These defaults make the converter a plain presence test: true for a value, false for none.
    /// </summary>
    public ObjectToBoolConverter()
    {
        NotNullValue = true;
        NullValue = false;
    }

    public bool NotNullValue
    {
        get => _notNullValue;
        set => SetAndRaise(NotNullValueProperty, ref _notNullValue, value);
    }

    public bool NullValue
    {
        get => _nullValue;
        set => SetAndRaise(NullValueProperty, ref _nullValue, value);
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Any value whose ToString returns an empty string, such as "", is treated like null.
        if (value != null && value.ToString() != string.Empty)
        {
            return NotNullValue;
        }

        return NullValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
