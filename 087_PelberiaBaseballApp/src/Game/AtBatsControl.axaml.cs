using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.Game;

/// <summary>
/// The at-bats strip of the game and sim game views, over their AtBatsViewModel.
/// </summary>
public sealed partial class AtBatsControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public AtBatsControl()
    {
        InitializeComponent();
    }
}
