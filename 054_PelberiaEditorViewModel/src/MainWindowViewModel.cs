using ReactiveUI;
using System.Reactive.Disposables;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Panels.Messaging;
using Pelberia.Editor.ViewModel.Services.MediaUploadBatchClose;
using Pelberia.Editor.ViewModel.Services.Tagging;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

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
    private bool _showStatusBar = true;

    /// <summary>The main window stays open on Escape (and Ctrl/Cmd+W), which close the dialogs.</summary>
    public override bool IsCloseableByEscape => false;

    public MainWindowViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker,
        AppMenuViewModel appMenuViewModel, TaggingViewModel tagging, IPanelFactory panelFactory)
        : base(infrastructureBroker, appBroker)
    {
        Tagging = tagging;
        Title = "Synergy Editor";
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
        // Log Out closes every pane; the next sign-in makes the left column's panes again.
        events.GetEvent<ApplicationLoginEvent>()
            .Subscribe(_ =>
            {
                if (TopLeftBottomPanelGroup.IsEmpty)
                {
                    AddLeftColumnPanels(container);
                }
                else
                {
                    AddCamerasPanel(container);
                }
            }, ThreadOption.UIThread)
            .DisposeWith(Disposables);
        // An edit opened from a list, a link or an import becomes an edit pane in the area its
        // placement names, else in the bottom area (read-only and sidebar edits on the right), or in a
        // window of its own; an edit already open (there, when a placement is named) comes to the front.
        events.GetEvent<OpenEditEvent>()
            .SubscribeAsync(args => OpenEdit(events, panelFactory, args), ThreadOption.UIThread)
            .DisposeWith(Disposables);
        events.GetEvent<EditFocusRequestEvent>()
            .Subscribe(args => FocusEdit(args.EditRef?.Edit?.Data?.Id ?? args.EditId, args.Placement), ThreadOption.UIThread)
            .DisposeWith(Disposables);
        // A change of sport resets the app, which closes every pane (each group took its list of
        // panes to close before this runs): the left column's panes are made again and load the
        // sport's edits.
        events.GetEvent<ApplicationResetEvent>()
            .Subscribe(_ =>
            {
                AddLeftColumnPanels(container);
                events.Raise<RefreshEditsEvent, EditTypeEventArgs>(new EditTypeEventArgs());
            }, ThreadOption.UIThread)
            .DisposeWith(Disposables);
        // A tagging template opens (File > New > Tagging template, a template of the Tagging
        // Templates tab) in a tagging pane of the area its placement names (the top right area when
        // it names none) or, undocked, in a window of its own, its canvas over the playing content;
        // the open templates list it while it is open, and a template already open comes to the front.
        events.GetEvent<OpenTaggingPaneEvent>()
            .Subscribe(args => OpenTaggingPane(container, args), ThreadOption.UIThread)
            .DisposeWith(Disposables);
        events.GetEvent<TaggingTemplateFocusRequestEvent>()
            .Subscribe(args => FocusTaggingPane(args.TemplateId), ThreadOption.UIThread)
            .DisposeWith(Disposables);
        // A notification's button (custom edits, source edits, video assets) or the control panel's
        // tagging action with no template open brings that tab of the left column to the front.
        events.GetEvent<SelectMainWindowTopRightPanelEvent>()
            .Subscribe(args => TopLeftBottomPanelGroup.SelectedPanel = args.Panel switch
            {
                SelectMainWindowTopRightPanelEventArgs.MainWindowTopRightPanels.CustomEdits => CustomEditsPanel,
                SelectMainWindowTopRightPanelEventArgs.MainWindowTopRightPanels.SourceEdits => SourceEditsPanel,
                SelectMainWindowTopRightPanelEventArgs.MainWindowTopRightPanels.TaggingTemplates => TaggingTemplatesPanel,
                SelectMainWindowTopRightPanelEventArgs.MainWindowTopRightPanels.Videos => VideoAssetsPanel,
                _ => TopLeftBottomPanelGroup.Panels.OfType<SacsGamesPanelViewModel>().FirstOrDefault() ?? TopLeftBottomPanelGroup.SelectedPanel
            }, ThreadOption.UIThread)
            .DisposeWith(Disposables);
        // The status bar hides while the player's view mode says it can't show (a docked player in
        // full screen, the full screen theater) and comes back with the mode that shows it.
        events.GetEvent<StatusBarVisibilityEvent>()
            .Subscribe(args => ShowStatusBar = args.CanShow, ThreadOption.UIThread)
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

    /// <summary>Whether the status bar under the panes shows.</summary>
    public bool ShowStatusBar
    {
        get => _showStatusBar;
        set => this.RaiseAndSetIfChanged(ref _showStatusBar, value);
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

    public Task<bool> CloseEditPanes(MediaUploadBatchCloseKind kind) =>
        TopRightPanelGroup.TryToCloseAllUserClosableTabs(_panelGroups.Values.SelectMany(group => group.Panels).OfType<DynamicPaneViewModel>().ToList(), kind);

    /// <summary>
    /// Quitting closes the edit panes first, as Close All Tabs does (a Cancel keeps the window open), then
    /// tells the app it is closing.
    /// </summary>
    public override async Task<bool> GetClosingTask()
    {
        if (!await CloseEditPanes(MediaUploadBatchCloseKind.ApplicationShutdown))
        {
            return false;
        }

        InfrastructureBroker.EventManager.Raise<ApplicationClosingEvent>();
        return true;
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
        AddCamerasPanel(container);
    }

    /// <summary>
    /// The Camera tab (the SACS games; the left column's panels the app names are custom edits,
    /// source edits, tagging templates, videos and cameras) stands there for a signed-in user whose
    /// scopes open the camera panel.
    /// </summary>
    private void AddCamerasPanel(IDependencyInjectionContainer container)
    {
        if (container.GetService<Pelberia.Editor.Model.Services.Interfaces.IScopeAccessProvider>().CameraPanel
            && !TopLeftBottomPanelGroup.Panels.OfType<SacsGamesPanelViewModel>().Any())
        {
            TopLeftBottomPanelGroup.AddPanel(container.CreateInstance<SacsGamesPanelViewModel>(PanelPlacement.TopLeftBottom), false);
        }
    }

    private async Task OpenEdit(IEventManager events, IPanelFactory panelFactory, OpenEditEventArgs args)
    {
        // Undocked (a list's Open New Window) opens the edit pane in a window of its own.
        var group = args.Placement == PanelPlacement.Undocked ? null : GetPanelGroup(args.Placement ?? PanelPlacement.None)
                    ?? (args.Placement is PanelPlacement.Preview or PanelPlacement.Sidebar ? BottomRightPanelGroup : BottomLeftPanelGroup);
        var placement = group?.Placement ?? PanelPlacement.Undocked;
        var pane = panelFactory.CreateEditPanel(placement, args.EditRef, args.CacheOnly, null);
        if (args.EditRef is EditActiveReference { Edit.Data.Id: { } editId })
            events.Raise<OpeningExistingEditEvent, OpeningExistingEditEventArgs>(new OpeningExistingEditEventArgs(editId, placement, args.CacheOnly));
        if (group is null)
            pane.Undock();
        else
            group.AddPanel(pane, args.SelectPanel);
        if (!await pane.Init(args.EditRef, args.EditFilterRef))
            group?.RemovePanel(pane);
    }

    private void FocusEdit(string editId, PanelPlacement placement)
    {
        var open = _panelGroups.Values.SelectMany(group => group.Panels).OfType<DynamicPaneViewModel>()
            .FirstOrDefault(p => p.EditId == editId && (placement == PanelPlacement.None || p.Placement == placement));
        if (open?.ParentGroup is { } group)
            group.SelectedPanel = open;
    }

    private void OpenTaggingPane(IDependencyInjectionContainer container, OpenTaggingPaneEventArgs args)
    {
        var group = args.Placement == PanelPlacement.Undocked ? null : GetPanelGroup(args.Placement) ?? TopRightPanelGroup;
        var pane = CreateTaggingPane(container, args, group?.Placement ?? PanelPlacement.Undocked);
        Tagging.AddToOpenedTemplates(pane);
        pane.Closed += (_, _) => Tagging.RemoveFromOpenedTemplates(pane);
        if (group is not null)
        {
            group.AddPanel(pane);
            return;
        }

        pane.SetDocked(false);
        var dialog = container.CreateInstance<TaggingTemplateDialogViewModel>(pane.PanelId.ToString(), pane);
        pane.ParentDialogViewModel = dialog;
        DialogService.NavigateTo(() => dialog);
    }

    private void FocusTaggingPane(string templateId)
    {
        var open = Tagging.OpenTemplates.FirstOrDefault(x => x.HasTemplateId(templateId) && x.ParentGroup is not null);
        if (open?.ParentGroup is { } group)
            group.SelectedPanel = open;
    }

    private static TaggingTemplateViewModel CreateTaggingPane(IDependencyInjectionContainer container, OpenTaggingPaneEventArgs args,
        PanelPlacement placement)
    {
        var canvas = container.CreateInstance<SharedHotkeyTaggingCanvasViewModel>();
        var templateId = args.TemplateIdToLoadFromServer ?? Guid.NewGuid().ToString();
        if (args.TemplateIdToLoadFromServer is not null)
        {
            _ = LoadTemplate(container, canvas, templateId);
        }

        return container.CreateInstance<TaggingTemplateViewModel>(placement, args.CurrentContent, args.CurrentPanelHost,
            args.StreamPlaybackMode, ("templateId", templateId), ("templateName", args.TemplateName ?? "New Template"), canvas);
    }

    private static async Task LoadTemplate(IDependencyInjectionContainer container, SharedHotkeyTaggingCanvasViewModel canvas, string templateId)
    {
        var model = await container.CreateInstance<TaggingModelLoader>().Load(new LanvaLix.Config.TaggingTemplateRef { Id = templateId });
        if (model is not null)
        {
            canvas.BackgroundColor = model.BackgroundColor;
            canvas.Shapes.AddRange(model.Shapes);
        }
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
