/*
 * Supplies converters for bindings. FuncMultiValueConverter wraps a delegate and calls it only
 * when every bound value has the expected input type; otherwise it returns UnsetValue, so the
 * binding treats the result as absent. The static Converters class builds shared instances from
 * delegates: an element lookup taking an index and a list, a double variant of that lookup, and
 * string-format converters that use the converter parameter as the format string.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Pelberia.Baseball.Controls
{
    public class FuncMultiValueConverter<TIn, TParam, TOut> : IMultiValueConverter
    {
        readonly Func<IEnumerable<TIn>, TParam, TOut> _convert;

        public FuncMultiValueConverter(Func<IEnumerable<TIn>, TParam, TOut> convert)
        {
            _convert = convert;
        }

        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            // OfType drops nulls and values of other types, so the counts differ when any input is
            // null or mistyped; e.g. inputs [1, "a"] with TIn int give one match for two inputs
            // and yield UnsetValue.
            var vals = values.OfType<TIn>().ToList();

            if (vals.Count == values.Count)
            {
                // The parameter is cast directly, so a parameter of another type throws
                // InvalidCastException.
                return _convert(vals, (TParam)parameter);
            }

            return AvaloniaProperty.UnsetValue;
        }
    }
    public static class Converters
    {

        /// <summary>
        /// Treats the first value as an index and the second as an IList, returning default(T) for
        /// fewer than two values, null or unset inputs, a second value that is not a list, or an
        /// index out of range.
        /// </summary>
        private static T ConvertElementOfArray<T>(IEnumerable<object> values)
        {
            if (values == null || Helpers.Count(values) < 2)
                return default(T);

            var v0 = values.ElementAt(0);
            var v1 = values.ElementAt(1);

            if (v0 == null || v1 == null)
                return default(T);

            if (v0 == AvaloniaProperty.UnsetValue ||
                v1 == AvaloniaProperty.UnsetValue)
                return default(T);

            if (!(v1 is IList list))
                return default(T);

            var i = 0;

            // Accepts an int or a numeric string; an unparsable string or any other type leaves i
            // at 0, e.g. ("2", [a,b,c]) gives c while ("x", [a,b,c]) gives a.
            if (v0 is int)
                i = (int)v0;
            else if (v0 is string)
                int.TryParse((string)v0, out i);

            if (i < 0 || i >= list.Count)
                return default(T);

            var val = list[i];

            return (T)val;
        }

        public static IMultiValueConverter ElementOfArrayMultiConverter { get; }
            = new FuncMultiValueConverter<object, object>(values => ConvertElementOfArray<object>(values));


        public static IMultiValueConverter ElementOfArrayMultiConverterDouble { get; }
            = new FuncMultiValueConverter<object, double>(values =>
                    {
                        var v = ConvertElementOfArray<object>(values);
                        return Convert.ToDouble(v);
                    });

        public static IValueConverter StringFormatConverter { get; }
            = new FuncValueConverter<object, string, string>((v, p) => v == AvaloniaProperty.UnsetValue ? string.Empty : string.Format(p, v));

        public static IMultiValueConverter StringFormatMultiConverter { get; }
            = new FuncMultiValueConverter<object, string, string>((v, p) => string.Format(p, v.ToArray()));
    }
}
