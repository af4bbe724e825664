/*
 * Formats rows as comma-separated text by running a fixed, ordered list of column getters over
 * each row. AddColumn and Use return the builder so setup can be chained; GetHeaderRowValues and
 * GetRowValues then walk the same list, so header titles and row values line up column by column.
 * Each value goes through ConvertValueToString. That function prints numbers with "." as the
 * decimal mark, turns NaN and null into empty fields, and resolves ReportValue cells through the
 * chosen ReportsViewOption.
 */
namespace TelvaRia.App.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using TelvaRia.Core.ViewModels.ReportGrid;

    public class CsvRowBuilder<TRow>
    {
        private const string ValuesSeparator = ",";
        private const string DecimalSeparator = ".";
        private readonly List<(string, Func<TRow, object>)> _valueDescriptors;
        /// <summary>
        /// Starts as Percentages, so a builder that never calls Use resolves ReportValue cells as
        /// percentages.
        /// </summary>
        private ReportsViewOption _reportsViewOption = ReportsViewOption.Percentages;

        public CsvRowBuilder()
        {
            _valueDescriptors = new List<(string, Func<TRow, object>)>();
        }

        public CsvRowBuilder<TRow> AddColumn(string columnTitle, Func<TRow, object> valueGetter)
        {
            _valueDescriptors.Add((columnTitle, valueGetter));
            return this;
        }

        public CsvRowBuilder<TRow> Use(ReportsViewOption reportsViewOption)
        {
            _reportsViewOption = reportsViewOption;
            return this;
        }

        public string GetHeaderRowValues()
        {
            return string.Join(ValuesSeparator, _valueDescriptors.Select(g => g.Item1));
        }

        public string GetRowValues(TRow row)
        {
            var values = new List<string>();

            foreach (var getter in _valueDescriptors)
            {
                var value = getter.Item2(row);
                values.Add(ConvertValueToString(value));
            }

            // string.Join writes null entries as empty text, so a row yielding 1.5 then null gives
            // "1.5,".
            return string.Join(ValuesSeparator, values);
        }

        private string ConvertValueToString(object value)
        {
            // Setting only the decimal separator makes 2.5 print as "2.5" whatever the thread's
            // culture.
            var numberFormatInfo = new NumberFormatInfo() { NumberDecimalSeparator = DecimalSeparator };

            if (value is ReportValue reportValue)
            {
                var cellDoubleValueToDisplay = reportValue.GetValue(_reportsViewOption);
                // The value picked for the view option goes through this same method again, so NaN
                // or null from it also ends up as an empty field.
                return ConvertValueToString(cellDoubleValueToDisplay);
            }
            else if (value is double dbl)
            {
                return double.IsNaN(dbl) ? null : dbl.ToString(numberFormatInfo);
            }
            else if (value is float flt)
            {
                return float.IsNaN(flt) ? null : flt.ToString(numberFormatInfo);
            }
            else if (value is decimal dec)
            {
                return dec.ToString(numberFormatInfo);
            }
            else if (value == null)
            {
                return null;
            }

            // Anything that is not numeric, null or a ReportValue falls back to its own ToString.
            return value.ToString();
        }
    }
}
