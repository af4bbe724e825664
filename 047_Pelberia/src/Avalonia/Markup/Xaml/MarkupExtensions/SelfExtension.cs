using System;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;

namespace Avalonia.Markup.Xaml.MarkupExtensions; 

/// <summary>
/// Binds a path on the root object of the XAML document rather than on the element's data context.
/// </summary>
public class SelfExtension : MarkupExtension
{
    public SelfExtension()
    {
    }

    public SelfExtension(string path)
    {
        Path = path;
    }

    [ConstructorArgument("path")] public string Path { get; set; }

    public IValueConverter Converter { get; set; }

    public object ConverterParameter { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        // The source is captured now, but the binding itself is only built when a target initiates
        // it.
        var service = (IRootObjectProvider)serviceProvider.GetService(typeof(IRootObjectProvider));
        //hack. Actually we need current avalonia object, who provide this markupExtension
        //The problem is that XAML initiates properties from top to bottom, and XAML object will already have value from Styles
        return new DelayedSourceBinding(service.RootObject)
        {
            Path = Path,
            Converter = Converter,
            ConverterParameter = ConverterParameter
        };
    }

    /// <summary>
    /// A binding whose source is fixed when the extension is provided.
    /// </summary>
    private class DelayedSourceBinding : Binding
    {
        public DelayedSourceBinding(object source)
        {
            Source = source;
        }
    }
}
