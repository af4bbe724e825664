using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.App.MultiGame;

public partial class SprayView : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public SprayView()
    {
        // Loads the markup, where chart height tracks width and SprayViewType toggles the pitch
        // layers.
        InitializeComponent();
    }
}
