/*
 * Lets markup bind a value through a converter that is itself bound. It does this by packing the
 * value, the converter and its parameter into one MultiBinding. Setting Path, Converter or
 * ConverterParameter rewrites slot 0, 1 or 2 of a shared binding list. ProvideValue then wraps
 * that list with a private multi-value converter, which calls whatever IValueConverter currently
 * sits in slot 1 on the value in slot 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;

namespace TelvaRia.Controls.HeatMap.Converters
{
    public class DynamicConverterBindingExtension : MarkupExtension
    {
        /// <summary>
        /// A single shared instance is used. It keeps no state and reads slot 0 as the value, slot
        /// 1 as the converter and the optional slot 2 as the parameter.
        /// </summary>
        private class DynamicConverterMultiValueConverter : IMultiValueConverter
        {
            public static DynamicConverterMultiValueConverter Instance { get; } = new DynamicConverterMultiValueConverter();

            public object Convert(IList<object?> values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values.Count >= 2)
                {
                    // Conversion is skipped while slot 0 holds a BindingNotification or is unset,
                    // or while slot 1 is not yet an IValueConverter, for example before the
                    // converter binding resolves.
                    if (values[1] is IValueConverter converter && !(values[0] is BindingNotification) && values[0] != AvaloniaProperty.UnsetValue)
                    {
                        // ElementAtOrDefault returns null when no parameter slot is present.
                        // An unset parameter slot is passed to the converter as null.
                        object? converterParameter = values.ElementAtOrDefault(2);
                        return converter.Convert(values[0], targetType, converterParameter == AvaloniaProperty.UnsetValue ? null : converterParameter, culture);
                    }
                }
                // UnsetValue goes back when there are fewer than two values or conversion was
                // skipped. The MultiBinding then uses its FallbackValue.
                return AvaloniaProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Slot order must match the indexes read in Convert. The converter slot starts with an
        /// UnsetValue source, so until a Converter is set, Convert sees no IValueConverter. The
        /// parameter slot starts with a null source, so until a ConverterParameter is set, the
        /// converter gets null.
        /// </summary>
        private List<IBinding> _bindings = new List<IBinding> { new Binding(), new Binding { Source = AvaloniaProperty.UnsetValue }, new Binding { Source = null } };

        private string _path;

        private object _converter;

        private object _converterParameter;

        [AssignBinding]
        public IBinding Binding
        {
            get
            {
                return _bindings[0];
            }
            set
            {
                _bindings[0] = value;
            }
        }

        [ConstructorArgument("path")]
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
                // If Binding was set to an IBinding that is not a Binding, setting Path discards
                // it and puts a new Binding on this path in slot 0. Otherwise only the existing
                // Binding's Path changes.
                Binding binding = _bindings[0] as Binding;
                if (binding == null)
                {
                    binding = new Binding();
                    _bindings[0] = binding;
                }
                binding.Path = _path;
            }
        }

        [AssignBinding]
        public object Converter
        {
            get
            {
                return _converter;
            }
            set
            {
                _converter = value;
                // Accepts either a binding that yields a converter or a converter object itself;
                // SetBindingValue wraps a plain object as a constant-source binding.
                SetBindingValue(1, _converter);
            }
        }

        [AssignBinding]
        public object ConverterParameter
        {
            get
            {
                return _converterParameter;
            }
            set
            {
                _converterParameter = value;
                SetBindingValue(2, _converterParameter);
            }
        }

        public object FallbackValue
        {
            get;
            set;
        }

        public DynamicConverterBindingExtension()
        {
        }

        public DynamicConverterBindingExtension(string path)
        {
            Path = path;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            MultiBinding multiBinding = new MultiBinding();
            // The list itself is assigned, not a copy, so the MultiBinding shares the extension's
            // slots.
            multiBinding.Bindings = _bindings;
            multiBinding.Converter = DynamicConverterMultiValueConverter.Instance;
            multiBinding.FallbackValue = FallbackValue;
            return multiBinding;
        }

        private void SetBindingValue(int index, object value)
        {
            // An IBinding is used as is. Any other value, including null, becomes a Binding with
            // that value as its Source, so each slot index keeps its meaning.
            _bindings[index] = value as IBinding ?? new Binding
            {
                Source = value
            };
        }
    }
}
