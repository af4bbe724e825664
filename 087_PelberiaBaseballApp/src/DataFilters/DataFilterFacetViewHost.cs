using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;

namespace Pelberia.Views;

/// <summary>
/// Hosts one range facet of a range filter in the filter views: its bounds as "min – max".
/// </summary>
public sealed class DataFilterFacetViewHost : UserControl
{
    public DataFilterFacetViewHost()
    {
        var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        text.Bind(TextBlock.TextProperty, new MultiBinding
        {
            Bindings = { new Binding("Minimum"), new Binding("Maximum") },
            StringFormat = "{0} – {1}",
        });
        Content = text;
    }
}
