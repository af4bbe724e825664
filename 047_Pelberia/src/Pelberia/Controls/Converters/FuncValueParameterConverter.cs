/*
 * Generic converters that pass a converter parameter to a callback alongside the bound input. One
 * is a single-value IValueConverter, and two are multi-value converters taking two or three bound
 * values. Each one tries to coerce every input and the parameter to its declared type with
 * FuncValuesConverterBase.TryToConvertValue. If all succeed, it calls the callback and returns the
 * result, stringified when the binding target is string. If any coercion fails, it falls back to a
 * per-target-type default. ConvertBack returns the incoming value unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace Pelberia.Controls.Converters
{
    /// <summary>
    /// Converter to use in Avalonia Style XAML when parameter needed.
    /// </summary>
    public sealed class FuncValueParameterConverter<T1, TParam, TResult> : IValueConverter
    {
        /// <summary>
        /// The callback receives the coerced value and the coerced parameter; it is set once in the
        /// constructor.
        /// </summary>
        private readonly Func<T1, TParam, TResult> _callback;

        /// <summary>
        /// FuncValueParameterConverter
        /// </summary>
        public FuncValueParameterConverter(Func<T1, TParam, TResult> callback)
        {
            // The null check is handed to CommonContract as the already-evaluated boolean plus the
            // argument name.
            CommonContract.RequiresArgumentNotNull(callback != null, nameof(callback));
            
            _callback = callback;
        }

        
        #region Implementation of IValueConverter

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Both must succeed for the callback to run. A null input counts as success and yields
            // default(T1), while AvaloniaProperty.UnsetValue or a value of another type counts as
            // failure. Example: value "5" with T1 = int fails, because no parsing takes place.
            if (FuncValuesConverterBase.TryToConvertValue(value, out T1 innerValue) &&
                FuncValuesConverterBase.TryToConvertValue(parameter, out TParam innerParameter))
            {
                var result = _callback(innerValue, innerParameter);

                // For string targets the result is turned into text, and a null result stays null
                // rather than becoming an empty string.
                if (targetType == typeof(string))
                {
                    return result?.ToString();
                }
                
                return result;
            }
            else
            {
                // Fallback order: first the shared table (string gives null, int gives 0, double
                // gives 0.0), then a boxed default for other value types (bool gives false), and
                // finally null for reference types.
                if (FuncValuesConverterBase.DefaultValues.ContainsKey(targetType))
                {
                    return FuncValuesConverterBase.DefaultValues[targetType];
                }
                else if (targetType.GetTypeInfo().IsValueType)
                {
                    return Activator.CreateInstance(targetType);
                }
                else
                {
                    return null;
                }
            }
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // No reverse conversion takes place; the target value goes back as is.
            return value;
        }

        #endregion
    }

    /// <summary>
    /// Converter to use in Avalonia Style XAML when parameter needed.
    /// </summary>
    public sealed class FuncValueParameterConverter<T1, T2, TParam, TResult> : FuncValuesConverterBase, IMultiValueConverter
    {
        /// <summary>
        /// The callback takes two bound values and the coerced converter parameter.
        /// </summary>
        private readonly Func<T1, T2, TParam, TResult> _callback;

        /// <summary>
        /// FuncValueParameterConverter
        /// </summary>
        public FuncValueParameterConverter(Func<T1, T2, TParam, TResult> callback)
        {
            CommonContract.RequiresArgumentNotNull(callback != null, nameof(callback));
            
            _callback = callback;
        }

        #region Overrides of FuncValuesConverterBase

        /// <inheritdoc />
        public override object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // values is indexed directly, so the binding must supply at least two entries; a
            // shorter list makes the indexer throw. The parameter must also coerce to TParam, or
            // the default path is taken.
            if (TryToConvertValue(values[0], out T1 input1) &&
                TryToConvertValue(values[1], out T2 input2) &&
                TryToConvertValue(parameter, out TParam param))
            {
                var result = _callback(input1, input2, param);

                if (targetType == typeof(string))
                {
                    return result?.ToString();
                }
                
                return result;
            }
            else
            {
                // This uses the same fallback chain as the single-value converter, via the
                // inherited DefaultValues table.
                if (DefaultValues.ContainsKey(targetType))
                {
                    return DefaultValues[targetType];
                }
                else if (targetType.GetTypeInfo().IsValueType)
                {
                    return Activator.CreateInstance(targetType);
                }
                else
                {
                    return null;
                }
            }
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value;
        }

        #endregion
    }

    /// <summary>
    /// Converter to use in Avalonia Style XAML when parameter needed.
    /// </summary>
    public sealed class FuncValueParameterConverter<T1, T2, T3, TParam, TResult> : FuncValuesConverterBase, IMultiValueConverter
    {
        /// <summary>
        /// The callback takes three bound values and the coerced converter parameter.
        /// </summary>
        private readonly Func<T1, T2, T3, TParam, TResult> _callback;

        /// <summary>
        /// FuncValueParameterConverter
        /// </summary>
        public FuncValueParameterConverter(Func<T1, T2, T3, TParam, TResult> callback)
        {
            CommonContract.RequiresArgumentNotNull(callback != null, nameof(callback));
            
            _callback = callback;
        }

        #region Overrides of FuncValuesConverterBase

        /// <inheritdoc />
        public override object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // At least three bound values are required. Evaluation stops at the first input that
            // fails to coerce.
            if (TryToConvertValue(values[0], out T1 input1) &&
                TryToConvertValue(values[1], out T2 input2) &&
                TryToConvertValue(values[2], out T3 input3) &&
                TryToConvertValue(parameter, out TParam param))
            {
                var result = _callback(input1, input2, input3, param);

                if (targetType == typeof(string))
                {
                    return result?.ToString();
                }
                
                return result;
            }
            else
            {
                // If any coercion failed, the result is the table entry, then a value-type
                // default, then null.
                if (DefaultValues.ContainsKey(targetType))
                {
                    return DefaultValues[targetType];
                }
                else if (targetType.GetTypeInfo().IsValueType)
                {
                    return Activator.CreateInstance(targetType);
                }
                else
                {
                    return null;
                }
            }
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
