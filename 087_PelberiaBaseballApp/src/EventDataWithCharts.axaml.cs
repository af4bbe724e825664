/*
 * Avalonia user control whose constructor loads its visual tree from the paired XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Baseball.App;

public partial class EventDataWithCharts : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public EventDataWithCharts()
    {
        InitializeComponent();
    }
}
