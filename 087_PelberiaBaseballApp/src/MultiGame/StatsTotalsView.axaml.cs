/*
 * Builds this view from its XAML markup when it is constructed; there is no other logic or state.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.MultiGame;

public partial class StatsTotalsView : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public StatsTotalsView()
    {
        InitializeComponent();
    }
}
