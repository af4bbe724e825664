using ReactiveUI;
using System.Reactive.Disposables;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Panels.Messaging;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;

namespace Pelberia.Editor.ViewModel;

/// <summary>
/// The main window: four docking groups (the left column and the top right, bottom left and bottom
/// right areas) and the panels that always stand in the left column. The app menu acts on this
/// window once it is made, and the panes it opens stand in the top right area.
/// </summary>
public class MainWindowViewModel : WindowViewModel, IMainWindowViewModel
{
    private readonly Dictionary<PanelPlacement, PanelGroupViewModel> _panelGroups = new();
    private ContentScaleViewModel _contentScale = new();

    public MainWindowViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker,
        AppMenuViewModel appMenuViewModel, TaggingViewModel tagging, IPanelFactory panelFactory)
        : base(infrastructureBroker, appBroker)
    {
        Tagging = tagging;
        var container = infrastructureBroker.Container;

        TopLeftBottomPanelGroup = CreatePanelGroup(container, PanelPlacement.TopLeftBottom, appMenuViewModel);
        TopRightPanelGroup = CreatePanelGroup(container, PanelPlacement.TopRight, appMenuViewModel);
        BottomLeftPanelGroup = CreatePanelGroup(container, PanelPlacement.BottomLeft, appMenuViewModel);
        BottomRightPanelGroup = CreatePanelGroup(container, PanelPlacement.BottomRight, appMenuViewModel);

        PlayerDockPane = container.CreateInstance<PlayerDockPaneViewModel>();
        AddLeftColumnPanels(container);

        appMenuViewModel.Initialize(this);

        // The panes the app menu opens (View > Messages and Deleted Edits, Help > What's New) join
        // the top right area beside the player, or come to the front where they already stand.
        var events = infrastructureBroker.EventManager;
        events.GetEvent<OpenMessagesPaneEvent>()
            .Subscribe(_ => OpenPane(() => panelFactory.CreateMessagesPanel(PanelPlacement.TopRight)), ThreadOption.UIThread)
            .DisposeWith(Disposables);
        events.GetEvent<OpenDeletedEditsPaneEvent>()
            .Subscribe(_ => OpenPane(() => panelFactory.CreateDeletedEditsPanel(PanelPlacement.TopRight)), ThreadOption.UIThread)
            .DisposeWith(Disposables);
        events.GetEvent<OpenLearningPaneEvent>()
            .Subscribe(_ => OpenPane(() => panelFactory.CreateLearningPanel(PanelPlacement.TopRight)), ThreadOption.UIThread)
            .DisposeWith(Disposables);
        // Log Out closes every panel; the next sign-in makes the left column's panels again.
        events.GetEvent<ApplicationLoginEvent>()
            .Subscribe(_ =>
            {
                if (TopLeftBottomPanelGroup.IsEmpty)
                {
                    AddLeftColumnPanels(container);
                }
            }, ThreadOption.UIThread)
            .DisposeWith(Disposables);
        // The application's messages (the bootstrapper's message callback) show as message boxes.
        events.GetEvent<ApplicationMessageBoxEvent>()
            .Subscribe(args => infrastructureBroker.DialogService.MessageBox(args.Header, args.Message), ThreadOption.UIThread)
            .DisposeWith(Disposables);
    }

    public TaggingViewModel Tagging { get; }

    public CustomerEditsPanelViewModel CustomEditsPanel { get; private set; }

    public SourceEditsPanelViewModel SourceEditsPanel { get; private set; }

    public TaggingTemplatesPanelViewModel TaggingTemplatesPanel { get; private set; }

    public VideoAssetsPanelViewModel VideoAssetsPanel { get; private set; }

    /// <summary>The docked player's place in the window.</summary>
    public PlayerDockPaneViewModel PlayerDockPane { get; }

    /// <summary>The window's content zoom; the window hands over its own when it is made.</summary>
    public ContentScaleViewModel ContentScale
    {
        get => _contentScale;
        set => this.RaiseAndSetIfChanged(ref _contentScale, value);
    }

    public PanelGroupViewModel TopLeftBottomPanelGroup { get; }

    public PanelGroupViewModel TopRightPanelGroup { get; }

    public PanelGroupViewModel BottomLeftPanelGroup { get; }

    public PanelGroupViewModel BottomRightPanelGroup { get; }

    /// <summary>The docking group at the placement; null for a placement the window has no group for.</summary>
    public PanelGroupViewModel? GetPanelGroup(PanelPlacement placement)
    {
        return _panelGroups.GetValueOrDefault(placement);
    }

    private void OpenPane<T>(Func<T> create) where T : Abstract.PanelBaseViewModel
    {
        var open = _panelGroups.Values.SelectMany(group => group.Panels).OfType<T>().FirstOrDefault();
        if (open?.ParentGroup is { } group)
        {
            group.SelectedPanel = open;
            return;
        }

        TopRightPanelGroup.AddPanel(create());
    }

    private void AddLeftColumnPanels(IDependencyInjectionContainer container)
    {
        CustomEditsPanel = container.CreateInstance<CustomerEditsPanelViewModel>(PanelPlacement.TopLeftBottom);
        SourceEditsPanel = container.CreateInstance<SourceEditsPanelViewModel>(PanelPlacement.TopLeftBottom);
        VideoAssetsPanel = container.CreateInstance<VideoAssetsPanelViewModel>(PanelPlacement.TopLeftBottom);
        TaggingTemplatesPanel = container.CreateInstance<TaggingTemplatesPanelViewModel>(PanelPlacement.TopLeftBottom);

        // The custom edits stay the selected tab of the left column.
        TopLeftBottomPanelGroup.AddPanel(SourceEditsPanel, false);
        TopLeftBottomPanelGroup.AddPanel(VideoAssetsPanel, false);
        TopLeftBottomPanelGroup.AddPanel(TaggingTemplatesPanel, false);
        TopLeftBottomPanelGroup.AddPanel(CustomEditsPanel);
    }

    private PanelGroupViewModel CreatePanelGroup(IDependencyInjectionContainer container, PanelPlacement placement,
        AppMenuViewModel appMenuViewModel)
    {
        var group = container.CreateInstance<PanelGroupViewModel>(placement, appMenuViewModel);
        _panelGroups[placement] = group;
        Disposables.Add(group);
        return group;
    }
}
