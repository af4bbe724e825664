/*
 * A binding markup extension whose converter comes from a ProxyConverter. Setting Converter stores
 * the proxy and assigns the base Converter a Binding to that proxy's Converter property.
 */
using Avalonia.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;

namespace TelvaRia.Controls.HeatMap.Converters;

public class ProxyConverterBindingExtension : DynamicConverterBindingExtension
{
    private ProxyConverter _proxyConverter;

    public ProxyConverterBindingExtension()
    {
    }

    public ProxyConverterBindingExtension(string path) : base(path)
    {
    }

    public ProxyConverter Converter
    {
        get { return _proxyConverter; }
        set
        {
            _proxyConverter = value;
            base.Converter = new Binding("Converter", BindingMode.Default) { Source = _proxyConverter };
        }
    }
}
