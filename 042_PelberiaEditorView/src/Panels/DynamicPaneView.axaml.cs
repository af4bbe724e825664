using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Controls.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Panels;

/// <summary>
/// The pane of an open edit: the edit's views to choose from and the content of the chosen one.
/// </summary>
public partial class DynamicPaneView : DockPane, IAppActionTarget, IDockPaneSupportsActivation
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public DynamicPaneView()
    {
        InitializeComponent();
        DockPaneType = DockPaneType.DynamicEditPane;
    }

    public DynamicPaneView(DynamicPaneViewModel viewModel, IAppActionService appActionService) : this()
    {
        if (Design.IsDesignMode)
        {
            return;
        }

        DataContext = viewModel;
        appActionService.Register(this);
    }
}
