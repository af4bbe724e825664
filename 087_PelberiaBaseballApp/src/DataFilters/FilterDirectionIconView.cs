using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;

namespace Pelberia.Baseball.App.DataFilters;

/// <summary>
/// One range of the batter direction filter: its bounds in degrees, as "min° – max°".
/// </summary>
public sealed class FilterDirectionIconView : UserControl
{
    public FilterDirectionIconView()
    {
        var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        text.Bind(TextBlock.TextProperty, new MultiBinding
        {
            Bindings = { new Binding("Minimum"), new Binding("Maximum") },
            StringFormat = "{0}° – {1}°",
        });
        Content = text;
    }
}
