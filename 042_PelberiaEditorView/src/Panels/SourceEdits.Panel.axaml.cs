using Avalonia.Markup.Xaml;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Panels;

public partial class SourceEditsPanel : EditsPanelBase<SourceEditRowViewModel>
{
    /// <summary>
    /// Instantiated from the XAML, whose x:TypeArguments must match SourceEditRowViewModel.
    /// </summary>
    public SourceEditsPanel()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads the markup at runtime, since no generated initializer is relied on.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
