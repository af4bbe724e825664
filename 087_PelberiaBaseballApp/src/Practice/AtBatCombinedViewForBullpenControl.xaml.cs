/*
 * An Avalonia user control whose visual content comes from its paired XAML markup, loaded during
 * construction.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Layout;

namespace Pelberia.Baseball.App.Practice;

public partial class AtBatCombinedViewForBullpenControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public AtBatCombinedViewForBullpenControl()
    {
        // Loading the markup here means controls declared in the XAML exist before any later
        // constructor code.
        InitializeComponent();
    }
}
