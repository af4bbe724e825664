using System.Globalization;
using System.Linq;
using Avalonia.Controls.Templates;
using Avalonia.Data.Converters;
using Avalonia.Metadata;

[assembly: XmlnsDefinition("https://github.com/avaloniaui", "Avalonia.Markup.Xaml.Templates")]

namespace Avalonia.Markup.Xaml.Templates;

/// <summary>
/// Picks the template whose item Value equals a key: the data itself, or what
/// <see cref="ValueConverter"/> makes of it. With no matching item the default template builds
/// the view.
/// </summary>
public class ValueDataTemplateSelector : DataTemplateSelectorBase
{
    public IValueConverter? ValueConverter { get; set; }

    protected override IDataTemplate? FindDataTemplate(object? param)
    {
        var key = ValueConverter is null
            ? param
            : ValueConverter.Convert(param, typeof(object), null, CultureInfo.CurrentCulture);

        return Templates?.FirstOrDefault(item => Equals(item.Value, key))?.DataTemplate;
    }
}
