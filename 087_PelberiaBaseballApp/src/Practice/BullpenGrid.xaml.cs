using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.Practice;

/// <summary>
/// The bullpen sessions of the practice view: a heading over the shared session grid, as the
/// batting practice grid has it.
/// </summary>
public partial class BullpenGrid : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public BullpenGrid()
    {
        InitializeComponent();
    }
}
