/*
 * Obsolete markup extension that packs its settings into a StyleResourceSourceBinding. That
 * binding looks up StyleResourceKey and uses the result as its source when it is initiated.
 */
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml.Data;

namespace Avalonia.Markup.Xaml.MarkupExtensions
{
    [Obsolete("No longer needed use Binding $parent or DynamicResource")]
    public class StyleResourceSourceBindingExtension : MarkupExtension
    {
        public StyleResourceSourceBindingExtension()
        {
        }

        public StyleResourceSourceBindingExtension(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Defaults to unset, so without an explicit value the binding gets no fallback.
        /// </summary>
        public object FallbackValue { get; set; } = AvaloniaProperty.UnsetValue;

        public string StyleResourceKey { get; set; }

        public IValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }

        public BindingMode Mode { get; set; }

        public string Path { get; set; }

        public object Source { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A new binding is built on each call; Source is not copied because Initiate replaces
            // the source with the resource found by key.
            return new StyleResourceSourceBinding
            {
                StyleResourceKey = StyleResourceKey,
                Converter = Converter,
                ConverterParameter = ConverterParameter,
                FallbackValue = FallbackValue,
                Mode = Mode,
                Path = Path
            };
        }
    }
}
