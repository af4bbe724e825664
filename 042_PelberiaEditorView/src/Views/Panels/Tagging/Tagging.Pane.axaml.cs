using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using Pelberia.Themes.Avalonia;

namespace Pelberia.Editor.View.Views.Panels.Tagging;

public partial class TaggingPane : DockPane, IAppActionTarget, IDockPaneSupportsActivation
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    private readonly IAppActionService _appActionService;

    protected override bool FreezeViewModel => false;

    public TaggingPane()
    {
        InitializeComponent();

        DockPaneType = Pelberia.Controls.Interfaces.DockPaneType.TaggingPane;
    }

    public TaggingPane(TaggingTemplateViewModel viewModel, IAppActionService appActionService)
        : this()
    {
        // The designer calls this constructor without services, so it stops here, leaving the view
        // model and action service unset.
        if (Design.IsDesignMode)
        {
            return;
        }

        _appActionService = appActionService;

        DataContext = ViewModel = viewModel;

        // Register in the action service so app-level actions can target the Tagging pane
        _appActionService.Register(this);

        // The pane content is built by XAML before the view model is assigned, so it receives the
        // data context explicitly.
        if (Content is Control c)
        {
            c.DataContext = DataContext;
        }
    }

    public TaggingTemplateViewModel ViewModel { get; }

    private Dialogs.Tagging.TaggingTemplateView? TaggingTemplateView => this.FindControl<Dialogs.Tagging.TaggingTemplateView>("TaggingTemplateView");

    protected override void OnViewModelClosed()
    {
        // The base close unregisters the pane from the action service; the view is disposed and
        // content cleared only after that, so no app-level action reaches a released view.
        base.OnViewModelClosed();

        TaggingTemplateView?.Dispose();

        Content = null;
    }
}
