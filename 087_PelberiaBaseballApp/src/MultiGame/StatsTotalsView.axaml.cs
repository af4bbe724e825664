using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.MultiGame;

public partial class StatsTotalsView : UserControl
{
    public StatsTotalsView()
    {
        // Loads the markup, whose DataGrid gets no columns or items here.
        InitializeComponent();
    }
}
