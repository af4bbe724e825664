/*
 * Multi-value converters that feed two to five bound values into a callback, with no converter
 * parameter. They share a base class that provides strict input coercion and a table of fallback
 * results. Each Convert coerces values[0..n-1] in order; if every one succeeds, it returns the
 * callback result, stringified for string targets. On the first failure it returns a fallback
 * instead. The three-, four- and five-input variants accept an optional default-value callback,
 * which takes priority over the type table. The base class also serves the parameterized
 * converters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reactive;
using System.Reflection;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace Pelberia.Controls.Converters
{
    /// <summary>
    /// Converter to use in Avalonia Style XAML when no parameter needed.
    /// </summary>
    public sealed class FuncValuesConverter<T1, T2, TResult> : FuncValuesConverterBase
    {
        /// <summary>
        /// The callback receives the first two bound values after coercion.
        /// </summary>
        private readonly Func<T1, T2, TResult> _callback;

        /// <summary>
        /// FuncValuesConverter
        /// </summary>
        public FuncValuesConverter(Func<T1, T2, TResult> callback)
        {
            // A null callback is rejected at construction, so Convert never has to check it.
            if (callback is null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            _callback = callback;
        }

        #region Overrides of FuncValuesConverterBase

        /// <inheritdoc />
        public override object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Both values must coerce: null gives default(T), while UnsetValue or a mismatched
            // runtime type fails.
            if (TryToConvertValue(values[0], out T1 input1) &&
                TryToConvertValue(values[1], out T2 input2))
            {
                var result = _callback(input1, input2);

                if (targetType == typeof(string))
                {
                    // The string case uses the result's ToString, and a null result stays null.
                    return result?.ToString();
                }
                
                return result;
            }
            else
            {
                // The fallback is looked up by the binding's target type, not by TResult.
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
        #endregion
    }

    /// <summary>
    /// Converter to use in Avalonia Style XAML when no parameter needed.
    /// </summary>
    public class FuncValuesConverter<T1, T2, T3, TResult> : FuncValuesConverterBase
    {
        private readonly Func<T1, T2, T3, TResult> _callback;
        /// <summary>
        /// This optional callback supplies the result whenever an input fails to coerce.
        /// </summary>
        private readonly Func<TResult>? _defaultValueCallback;

        /// <summary>
        /// FuncValuesConverter
        /// </summary>
        public FuncValuesConverter(Func<T1, T2, T3, TResult> callback, Func<TResult>? defaultValueCallback = null)
        {
            if (callback is null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            _callback = callback;
            // A null default callback is allowed, and Convert then falls back to the type table.
            _defaultValueCallback = defaultValueCallback;
        }

        #region Overrides of FuncValuesConverterBase

        /// <inheritdoc />
        public override object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Requires at least three entries in values; fewer makes the indexer throw.
            if (TryToConvertValue(values[0], out T1 input1) &&
                TryToConvertValue(values[1], out T2 input2) &&
                TryToConvertValue(values[2], out T3 input3))
            {
                var result = _callback(input1, input2, input3);

                if (targetType == typeof(string))
                {
                    return result?.ToString();
                }
                
                return result;
            }
            else
            {
                // The default callback wins over the type table and is returned as is. Even for a
                // string target it is not run through ToString.
                if (_defaultValueCallback is not null)
                {
                    return _defaultValueCallback();
                }
                else if (DefaultValues.ContainsKey(targetType))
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

        #endregion
    }

    /// <summary>
    /// Converter to use in Avalonia Style XAML when no parameter needed.
    /// </summary>
    public sealed class FuncValuesConverter<T1, T2, T3, T4, TResult> : FuncValuesConverterBase
    {
        /// <summary>
        /// The callback receives the first four bound values after coercion.
        /// </summary>
        private readonly Func<T1, T2, T3, T4, TResult> _callback;
        /// <summary>
        /// Same role as in the three-input variant: it supplies the result when coercion fails.
        /// </summary>
        private readonly Func<TResult>? _defaultValueCallback;

        /// <summary>
        /// FuncValuesConverter
        /// </summary>
        public FuncValuesConverter(Func<T1, T2, T3, T4, TResult> callback, Func<TResult>? defaultValueCallback = null)
        {
            if (callback is null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            _callback = callback;
            _defaultValueCallback = defaultValueCallback;
        }

        #region Overrides of FuncValuesConverterBase

        /// <inheritdoc />
        public override object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // All four inputs must coerce, and values needs at least four entries.
            if (TryToConvertValue(values[0], out T1 input1) &&
                TryToConvertValue(values[1], out T2 input2) &&
                TryToConvertValue(values[2], out T3 input3) &&
                TryToConvertValue(values[3], out T4 input4))
            {
                var result = _callback(input1, input2, input3, input4);

                if (targetType == typeof(string))
                {
                    return result?.ToString();
                }
                
                return result;
            }
            else
            {
                // Fallback order: default callback, then the type table, then a value-type
                // default, then null.
                if (_defaultValueCallback is not null)
                {
                    return _defaultValueCallback();
                }
                else if (DefaultValues.ContainsKey(targetType))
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

        #endregion
    }

    /// <summary>
    /// Converter to use in Avalonia Style XAML when no parameter needed.
    /// </summary>
    public sealed class FuncValuesConverter<T1, T2, T3, T4, T5, TResult> : FuncValuesConverterBase
    {
        /// <summary>
        /// The callback receives the first five bound values after coercion.
        /// </summary>
        private readonly Func<T1, T2, T3, T4, T5, TResult> _callback;
        private readonly Func<TResult>? _defaultValueCallback;

        /// <summary>
        /// FuncValuesConverter
        /// </summary>
        public FuncValuesConverter(Func<T1, T2, T3, T4, T5, TResult> callback, Func<TResult>? defaultValueCallback = null)
        {
            if (callback is null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            _callback = callback;
            _defaultValueCallback = defaultValueCallback;
        }

        #region Overrides of FuncValuesConverterBase

        /// <inheritdoc />
        public override object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // All five inputs must coerce, and values needs at least five entries.
            if (TryToConvertValue(values[0], out T1 input1) &&
                TryToConvertValue(values[1], out T2 input2) &&
                TryToConvertValue(values[2], out T3 input3) &&
                TryToConvertValue(values[3], out T4 input4) &&
                TryToConvertValue(values[4], out T5 input5))
            {
                var result = _callback(input1, input2, input3, input4, input5);


                if (targetType == typeof(string))
                {
                    return result?.ToString();
                }
                
                return result;
            }
            else
            {
                // Fallback order matches the other variants: callback, table, boxed value-type
                // default, null.
                if (_defaultValueCallback is not null)
                {
                    return _defaultValueCallback();
                }
                else if (DefaultValues.ContainsKey(targetType))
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

        #endregion
    }


    /// <summary>
    /// Shared base for the multi-value converters, supplying the coercion helper and fallback table
    /// used by every Func converter in this namespace.
    /// </summary>
    public abstract class FuncValuesConverterBase : IMultiValueConverter
    {
        public abstract object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture);

        /// <summary>
        /// No type conversion is attempted: a value is accepted only if it already is a T. Example:
        /// T = int with "5" returns false and result 0. With T = string and null, it returns true
        /// with null.
        /// </summary>
        protected internal static bool TryToConvertValue<T>(object? value, out T result, bool useDefaultValueForBindingErrors = false)
        {
            try
            {
                // An unset binding value is a failure, which pushes Convert onto its fallback
                // path.
                if (value == AvaloniaProperty.UnsetValue)
                {
                    result = default!;
                    return false;
                }
                else if (value is null)
                {
                    // Null is a success. For a value-type T this yields its default, so a null
                    // bound to an int input becomes 0.
                    result = default!;
                    return true;
                }
                else if (useDefaultValueForBindingErrors && value is BindingNotification)
                {
                    // Only when the flag is set does a binding error become default(T). The Equals
                    // check below then accepts it, even when default(T) is null.
                    value = default(T);
                }

                if (value is T || Equals(value, default(T)))
                {

                    // This cast is covered by the is or Equals test; any exception in this block
                    // is swallowed and reported as failure.
                    result = (T)value!;
                    return true;
                }
            }
            catch { /*ignore*/ }

            result = default!;
            return false;
        }

        /// <summary>
        /// One static dictionary is shared by every converter deriving from or calling into this
        /// class. It maps target types to the result used when inputs fail to coerce.
        /// </summary>
        protected internal static Dictionary<Type, object?> DefaultValues = new Dictionary<Type, object?>()
        {
            { typeof(string), null },
            { typeof(int), 0 },
            { typeof(double), 0.0 }
        };
    }
}
