using Avalonia.Controls;

namespace Pelberia.Baseball.App;

public partial class EventDataWithCharts : UserControl
{
    public EventDataWithCharts()
    {
        // Markup bindings are uncompiled, so wrong paths only fail at runtime.
        InitializeComponent();
    }
}
