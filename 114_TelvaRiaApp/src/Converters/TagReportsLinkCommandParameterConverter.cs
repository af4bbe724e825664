/*
 * Builds a link command parameter from a report row and a stat name that must match a
 * TagReportsColumn member. It works both as a binding converter and through
 * ITagLinkCommandParameterConverter.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.ReportGrid;

namespace TelvaRia.App.Converters
{
    public class TagReportsLinkCommandParameterConverter : ITagLinkCommandParameterConverter, IValueConverter
    {
        /// <summary>
        /// As a cell's binding converter: the row bound, the stat named by the parameter.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is IReportRow row ? Convert(row, (string)parameter!) : null;

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            throw new NotSupportedException();

        public TagReportLineLinkCommandParameter? Convert(IReportRow row, string statName)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that
            // matches no member, so "FGMA" parses but "fgma" throws.
            var tagReportsColumn = (TagReportsColumn)Enum.Parse(typeof(TagReportsColumn), statName);
            return new TagReportLineLinkCommandParameter(row, tagReportsColumn);
        }
    }
}
