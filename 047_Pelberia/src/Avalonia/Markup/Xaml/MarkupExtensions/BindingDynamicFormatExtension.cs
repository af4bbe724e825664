/*
 * Builds a one-way binding from Path whose format can be a fixed string or a binding of its own. A
 * string format goes straight into StringFormat; a bound format wraps the value binding and the
 * format binding in a MultiBinding whose converter calls string.Format.
 */
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Pelberia.Controls.Converters;

namespace Avalonia.Markup.Xaml.MarkupExtensions
{
    /// <summary>
    /// use regular Avalonia binding and stringFormat
    /// </summary>
    public class BindingDynamicFormatExtension
    {
        /// <summary>
        /// Receives the value first and the format second, matching the order of the MultiBinding's
        /// Bindings list; value 3 with format "{0} items" gives "3 items".
        /// </summary>
        private static IMultiValueConverter _fmtConverter =
            new FuncValuesConverter<object, string, string>((value, format) => string.Format(format, value));

        public BindingDynamicFormatExtension()
        {
        }

        public BindingDynamicFormatExtension(string path)
        {
            Path = path;
        }

        [ConstructorArgument("path")] public string Path { get; set; }

        public object TargetNullValue { get; set; } = AvaloniaProperty.UnsetValue;
        public object FallbackValue { get; set; } = AvaloniaProperty.UnsetValue;

        public object Source { get; set; }

        [AssignBinding] public object StringFormat { get; set; }

        public IBinding ProvideValue()
        {
            // Any non-string format, including a binding, leaves the inner StringFormat null, so
            // the text is formatted only once.
            var s = StringFormat is string str ? str : null;
            var binding = new Binding(Path, BindingMode.OneWay)
            {
                FallbackValue = FallbackValue,
                TargetNullValue = TargetNullValue,
                Source = Source,
                StringFormat = s
            };

            if (StringFormat is IBinding formatBinding)
            {
                return new MultiBinding()
                {
                    Converter = _fmtConverter,
                    Bindings =
                    {
                        binding,
                        formatBinding
                    }
                };
            }

            return binding;
        }
    }
}
