/*
 * A user control whose content is loaded from its XAML markup when it is constructed.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Baseball.App.Game;

public partial class AtBatListViewSimpleScenarioControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public AtBatListViewSimpleScenarioControl()
    {
        // Without this call the control would show none of its markup-defined content.
        this.InitializeComponent();
    }
}
