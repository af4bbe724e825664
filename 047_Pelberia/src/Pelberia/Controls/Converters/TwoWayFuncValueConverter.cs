/*
 * Two-way IValueConverter built from a forward delegate and a back delegate. Both directions cast
 * the incoming value directly to the delegate's input type and ignore targetType and parameter.
 */
using System;
using System.Globalization;
using System.Reactive;
using Avalonia.Data.Converters;

namespace Pelberia.Controls.Converters
{
    /// <summary>
    /// Converter to use in Avalonia Style XAML.
    /// </summary>
    public sealed class TwoWayFuncValueConverter<TIn, TOut> : IValueConverter
    {
        private readonly Func<TIn, TOut> _convertForward;
        private readonly Func<TOut, TIn> _convertBack;

        /// <summary>
        /// TwoWayFuncValueConverter
        /// </summary>
        public TwoWayFuncValueConverter(Func<TIn, TOut> convertForward, Func<TOut, TIn> convertBack)
        {
            // Both delegates are required up front, so either direction can be used without a null
            // check.
            if (convertForward is null)
            {
                throw new ArgumentNullException(nameof(convertForward));
            }
            
            if (convertBack is null)
            {
                throw new ArgumentNullException(nameof(convertBack));
            }
            
            _convertForward = convertForward;
            _convertBack = convertBack;
        }

        #region Implementation of IValueConverter

        /// <inheritdoc />
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // This is a direct cast: a value of another type throws InvalidCastException, and null
            // with a value-type TIn throws NullReferenceException.
            return _convertForward((TIn)value);
        }

        /// <inheritdoc />
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Same cast rule as Convert, applied with TOut.
            return _convertBack((TOut)value);
        }

        #endregion
    }
}
