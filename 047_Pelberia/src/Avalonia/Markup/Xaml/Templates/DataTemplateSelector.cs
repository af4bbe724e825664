/*
 * Template selector that hands the whole template collection to a user-supplied converter and uses
 * the result as the chosen template.
 */
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls.Templates;
using Avalonia.Data.Converters;

namespace Avalonia.Markup.Xaml.Templates; 

/// <summary>
/// Selects template from collection according to provided rule
/// </summary>
public class DataTemplateSelector : DataTemplateSelectorBase
{
    /// <summary>
    /// Registered as a direct property so Converter can be set or bound from XAML.
    /// </summary>
    public static readonly DirectProperty<DataTemplateSelector, IValueConverter> ConverterProperty =
        AvaloniaProperty.RegisterDirect<DataTemplateSelector, IValueConverter>(
            nameof(Converter),
            c => c.Converter,
            (c, v) => c.Converter = v);

    private IValueConverter _converter;
    public IValueConverter Converter
    {
        get
        {
            return _converter;
        }

        set
        {
            SetAndRaise(ConverterProperty, ref _converter, value);
        }
    }

    protected override IDataTemplate FindDataTemplate(object param)
    {
        // Templates is the converted value and the data item is the parameter. Converter must be
        // set, and the cast throws unless it returns an IDataTemplate or null.
        return (IDataTemplate)Converter.Convert(Templates, typeof(IDataTemplate), param, CultureInfo.CurrentCulture);
    }
}
