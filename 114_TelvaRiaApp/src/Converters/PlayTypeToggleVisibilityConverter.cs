/*
 * Decides whether a play-type toggle is shown for a report row, using the row, its possession
 * count and its shot-type statistics.
 */
using TelvaRia.Model.Reporting;
using Avalonia.Data.Converters;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Model.Games;
using System.Collections.Generic;
using System.Globalization;

namespace TelvaRia.App.Converters
{
    public class PlayTypeToggleVisibilityConverter : IMultiValueConverter
    {
        private readonly IMultiValueConverter _internalConverter;

        public PlayTypeToggleVisibilityConverter()
        {
            // Wraps the private three-argument overload, so the public multi-value Convert hands
            // the unpacking of values to FuncValuesConverter.
            _internalConverter = new Pelberia.Controls.Converters.FuncValuesConverter<IReportRow, int, ShotTypeStats?, bool>(Convert);
        }

        public object Convert(IList<object?> values, System.Type targetType, object? parameter, CultureInfo culture)
        {
            return _internalConverter.Convert(values, targetType, parameter, culture);
        }

        private bool Convert(IReportRow row, int possessions, ShotTypeStats? shotTypeStats)
        {
            // EmptyReportLineViewModel rows never qualify. Other rows qualify with at least one
            // possession or with shot-type stats present, so 0 possessions and null stats give
            // false.
            return row is not EmptyReportLineViewModel &&
                   (possessions > 0 || shotTypeStats is not null);
        }
    }
}
