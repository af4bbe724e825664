/*
 * Maps a bool to a TagReportLinkType, true to Leaderboard and false to Video, by wrapping a
 * private mapping method in a FuncValueParameterConverter that the public Convert delegates to.
 */
using System;
using System.Globalization;
using System.Text;
using Avalonia.Data.Converters;
using TelvaRia.App.Views.Shared;
using Pelberia.Controls.Converters;

namespace TelvaRia.App.Converters;

public class BoolToTagReportLinkTypeConverter : IValueConverter
{
    private readonly IValueConverter _internalConverter;

    public BoolToTagReportLinkTypeConverter()
    {
        _internalConverter = new FuncValueParameterConverter<bool, object, TagReportLinkType>(Convert);
    }

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return _internalConverter.Convert(value, targetType, parameter, culture);
    }

    /// <summary>
    /// The second argument receives the converter parameter and is ignored, so the result depends
    /// only on the bool.
    /// </summary>
    private TagReportLinkType Convert(bool value, object c)
    {
        return value ?
            TagReportLinkType.Leaderboard :
            TagReportLinkType.Video;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
