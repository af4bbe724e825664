/*
 * Turns a report cell's comparison rating into a highlight brush for a multi-binding. The public
 * Convert hands the bound values to a FuncValuesConverter built around the private typed Convert.
 * That method picks the rating for the current view option and looks it up in one of two palettes,
 * normal or inverted, chosen by a bool. Both palettes are built once in the constructor and are
 * only read after that.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using TelvaRia.Core.ViewModels.ReportGrid;
using Pelberia.Controls.Converters;
using FiltrationStatistic = TelvaRia.Model.DataFilters.Expressions.FiltrationStatistic;

namespace TelvaRia.App.Converters;

public class ColorRadarHighlightConverter : IMultiValueConverter
{
    /// <summary>
    /// Wraps the private three-argument Convert, so the public Convert has no value handling of its
    /// own.
    /// </summary>
    private readonly FuncValuesConverter<MultiLineReportValue, ReportsViewOption, bool, IBrush> _internalConverter;
    private readonly IDictionary<ColorRadarValue, IBrush> _brushDictionary = new Dictionary<ColorRadarValue, IBrush>();
    private readonly IDictionary<ColorRadarValue, IBrush> _invertedBrushDictionary = new Dictionary<ColorRadarValue, IBrush>();
    public ColorRadarHighlightConverter()
    {
        _internalConverter = new FuncValuesConverter<MultiLineReportValue, ReportsViewOption, bool, IBrush>(Convert);
        _brushDictionary = BuildBrushDictionary();
        _invertedBrushDictionary = BuildInvertedBrushDictionary();
    }

    /// <summary>
    /// Calls the wrapped converter through its IMultiValueConverter interface. Its type arguments
    /// match the private Convert's parameters: report value, view option and invert flag.
    /// </summary>
    public object? Convert(IList<object?> values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        return ((IMultiValueConverter)_internalConverter).Convert(values, targetType, parameter, culture);
    }

    /// <summary>
    /// A null report value yields no brush. Each view option reads its own comparison value, for
    /// example PerGame reads PerGameComparisonValue, so the same cell recolours when the option
    /// changes. Any other option yields null.
    /// </summary>
    private IBrush? Convert(MultiLineReportValue? reportValue, ReportsViewOption viewOption, bool invertColors)
    {
        if (reportValue == null)
        {
            return null;
        }

        switch (viewOption)
        {
            case ReportsViewOption.Totals:
                return ConvertToBrush(reportValue.TotalComparisonValue, invertColors);
            case ReportsViewOption.PerGame:
                return ConvertToBrush(reportValue.PerGameComparisonValue, invertColors);
            case ReportsViewOption.PerPossessions100:
                return ConvertToBrush(reportValue.PerPoss100ComparisonValue, invertColors);
            default:
                return null;
        }
    }

    /// <summary>
    /// A rating with no palette entry returns null instead of throwing. Example: Lower gives the
    /// light green brush when invertColors is true and the light orange one when it is false.
    /// </summary>
    private IBrush? ConvertToBrush(ColorRadarValue colorRadarValue, bool invertColors)
    {
        var dict = invertColors ? _invertedBrushDictionary : _brushDictionary;

        if (!dict.ContainsKey(colorRadarValue))
        {
            return null;
        }

        return dict[colorRadarValue];
    }

    /// <summary>
    /// Comparable maps to a fully transparent brush so middling values show no highlight.
    /// </summary>
    private IDictionary<ColorRadarValue, IBrush> BuildBrushDictionary()
    {
        return new Dictionary<ColorRadarValue, IBrush>()
               {
                   { ColorRadarValue.MuchLower, SolidColorBrush.Parse("#FFCA0020") }, //red
                   { ColorRadarValue.Lower, SolidColorBrush.Parse("#FFF4A27C") }, //light orange
                   { ColorRadarValue.Comparable, SolidColorBrush.Parse("#00000000") }, //transparent
                   { ColorRadarValue.Higher, SolidColorBrush.Parse("#FF96CC6A") }, //light green
                   { ColorRadarValue.MuchHigher, SolidColorBrush.Parse("#FF0F8040") }, //green
               };
    }

    /// <summary>
    /// Same ratings with the palette reversed: MuchLower gets the strongest green and MuchHigher the
    /// red.
    /// </summary>
    private IDictionary<ColorRadarValue, IBrush> BuildInvertedBrushDictionary()
    {
        return new Dictionary<ColorRadarValue, IBrush>()
               {
                   { ColorRadarValue.MuchLower, SolidColorBrush.Parse("#FF0F8040") }, //green
                   { ColorRadarValue.Lower, SolidColorBrush.Parse("#FF96CC6A") }, //light green
                   { ColorRadarValue.Comparable, SolidColorBrush.Parse("#00000000") }, //transparent
                   { ColorRadarValue.Higher, SolidColorBrush.Parse("#FFF4A27C") }, //light orange
                   { ColorRadarValue.MuchHigher, SolidColorBrush.Parse("#FFCA0020") }, //red
               };
    }
}
