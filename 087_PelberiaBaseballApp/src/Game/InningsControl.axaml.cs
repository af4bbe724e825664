using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.Game;

/// <summary>
/// The innings of the game or sim game view, over its GameInningsViewModel.
/// </summary>
public sealed partial class InningsControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public InningsControl()
    {
        InitializeComponent();
    }
}
