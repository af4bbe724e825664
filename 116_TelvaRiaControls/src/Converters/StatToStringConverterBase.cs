/*
 * Base for converters that turn a stat object into the text of one field chosen by the converter
 * parameter. Convert hands value and parameter to a converter wrapping the derived ConvertStat,
 * and the helpers format numbers through a private NumberToStringValueConverter, so NaN,
 * infinities and formats match it.
 */
using System;
using Avalonia.Data.Converters;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Controls.Converters;

public abstract class StatToStringConverterBase<TStat> : IValueConverter
{
    private readonly Pelberia.Controls.Converters.FuncValueParameterConverter<TStat, string, string> _internalConverter;
    private readonly IValueConverter _numberToStringConverter;

    /// <summary>
    /// Derived classes return the text for the field named by the parameter; the ones shown return
    /// null for names they do not know.
    /// </summary>
    protected abstract string ConvertStat(TStat stat, string parameter);

    public StatToStringConverterBase()
    {
        _internalConverter = new Pelberia.Controls.Converters.FuncValueParameterConverter<TStat, string, string>(ConvertStat);
        _numberToStringConverter = new NumberToStringValueConverter();
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return _internalConverter.Convert(value, targetType, parameter, culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The value is not multiplied by 100, so it is read on a 0-100 scale: 45.67 gives "45.7%".
    /// </summary>
    protected string ToPercentageString(double value)
    {
        var val = ToNumberString(value);

        // NaN and the infinities get no percent sign, so the output stays "-", "∞" or "-∞" alone.
        if (double.IsNaN(value) || double.IsPositiveInfinity(value) || double.IsNegativeInfinity(value))
        {
            return val;
        }

        return val + "%";
    }

    protected string ToNumberString(double value, string precisionParam = null)
    {
        // NumberToStringValueConverter reads neither target type nor culture, so both are passed
        // as null; a null precision falls back to its N1 format.
        return (string) _numberToStringConverter.Convert(value, null, precisionParam, null);
    }
}
