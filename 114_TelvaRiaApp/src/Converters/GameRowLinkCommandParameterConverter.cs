/*
 * Wraps a bound PossessionReportId into a GameRowLinkCommandParameter for a by-year column, taking
 * the FiltrationStatistic from the converter parameter's text.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using TelvaRia.Core.ViewModels.Filters.Games;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;

namespace TelvaRia.App.Converters;

public class GameRowLinkCommandParameterConverter : IValueConverter
{
    public bool IsForTargetTeam { get; set; }

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is PossessionReportId possessionReportId)
        {
            // The parameter must be a FiltrationStatistic member name such as "Year". A null or
            // unknown name makes Enum.Parse throw instead of returning null.
            return new GameRowLinkCommandParameter(Enum.Parse(typeof(FiltrationStatistic), parameter?.ToString()!) is FiltrationStatistic statistic ? statistic : default, possessionReportId, TagReportColumnType.ByYear);
        }

        return null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
