using Avalonia.Controls;

namespace Pelberia.Baseball.App.Game;

public partial class AtBatListViewSimpleScenarioControl : UserControl
{
    public AtBatListViewSimpleScenarioControl()
    {
        // Loads the XAML layout, whose reflection bindings resolve against the DataContext.
        this.InitializeComponent();
    }
}
