/*
 * Holds the shared context-menu state for a selection of clip rows. It wraps the panel's commands
 * so that running one also raises CloseRequested, keeps the add-to-destination command's enabled
 * state in step with the media control state, and loads tag hierarchies for adding and removing
 * tags. The constructor ends by starting InitializeHierarchies and stores that task in
 * InitializationTask. The hierarchy fields stay null until that task has run. Tag changes are
 * applied to the clip view model first and then to the data aggregator's EventTags store.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Telemetry;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Telemetry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using IEventManager = Pelberia.Editor.Infrastructure.Events.IEventManager;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.SourceManager;
using Pelberia.Editor.Model.Content;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Client.Controls.Tagging.ViewModels;
using LanvaLix.Tagging;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels;

public partial class ClipBaseContextMenuViewModel: ReactiveViewModel, IContextMenuViewModelWithCloseRequest
{
    protected readonly ContentPanelBaseViewModel _panelContent;
    protected readonly IDataAggregator _dataAggregator;
    protected readonly CustomerClipRowBaseViewModel[] _parentClips;
    protected readonly IUserContext _userContext;
    protected readonly ITagHierarchyRepository _tagHierarchyRepository;
    protected readonly IMvvmManager _mvvmManager;
    protected readonly IEventManager _eventManager;
    protected readonly IScopeAccessProvider _scopeAccessProvider;

    private readonly IAppActionService _appActionService;

    /// <summary>
    /// Assigned at the end of the constructor; derived types may set it again.
    /// </summary>
    public Task InitializationTask { get; protected set; } = null!;

    /// <summary>
    /// Filled by InitializeHierarchies and passed to the duplicate-tag comparer in TryAddTags.
    /// </summary>
    protected IEnumerable<TagHierarchy>? _allHierarchies;
    /// <summary>
    /// Every tag definition across all hierarchies, flattened through GetAllTags on each top-level
    /// tag.
    /// </summary>
    protected List<TagDefinition>? _allTagDefinitions;

    [Reactive]
    public partial string? AddNewTagText { get; set; }

    public ICommand ExportCommand { get; }
    public IAsyncCommand DeleteCommand { get; }
    public ICommand ToggleFlagClipsCommand { get; }
    public ICommand CueCommand { get; }
    public ICommand MarkAsUnwatchedCommand { get; }
    public IDelegateCommand AddToDestinationCommand { get; }

    public ICommand NewMessageCommand { get; }

    /// <summary>
    /// Read from the scope provider on each access, so it is never cached here.
    /// </summary>
    public bool HasTaggingPermission => _scopeAccessProvider.Tagging;

    public ObservableCollection<ContextMenuItemViewModel> RootMenuItems { get; protected set; }

    /// <summary>
    /// Raised by every wrapped command and clipboard item so the view can close the menu.
    /// </summary>
    public event Action? CloseRequested;

    public ClipBaseContextMenuViewModel(
        ContentPanelBaseViewModel panelContent,
        CustomerClipRowBaseViewModel[] parentClips,
        IDataAggregator dataAggregator,
        IUserContext userContext,
        ITagHierarchyRepository tagHierarchyRepository,
        IMvvmManager mvvmManager,
        IEventManager eventManager,
        IScopeAccessProvider scopeAccessProvider,
        IMediaControlStateProvider controlState,
        IAppActionService appActionService)
    {
        _panelContent = panelContent;
        _dataAggregator = dataAggregator;
        _userContext = userContext;
        _tagHierarchyRepository = tagHierarchyRepository;
        _mvvmManager = mvvmManager;
        _eventManager = eventManager;
        _scopeAccessProvider = scopeAccessProvider;
        _appActionService = appActionService;

        _parentClips = parentClips;
        RootMenuItems = new();

        ExportCommand = _mvvmManager.CreateCommand(DoExport);
        // The panel command does the work; the wrapper adds OnCloseRequested as an after action so
        // the menu closes.
        ToggleFlagClipsCommand = _panelContent.ToggleFlagClipsCommand.CreateCommandWithAfterAction(mvvmManager, OnCloseRequested);
        CueCommand = _panelContent.CueCommand.CreateCommandWithAfterAction(mvvmManager, OnCloseRequested);
        MarkAsUnwatchedCommand = _panelContent.MarkAsUnwatchedCommand.CreateCommandWithAfterAction(mvvmManager, OnCloseRequested);

        // Delete is asynchronous, so it uses the async form of the same wrapping.
        DeleteCommand = _panelContent.DeleteClipsCommand.CreateAsyncCommandWithAfterAction(OnCloseRequested);
        // Can-execute reads controlState live; the subscription below tells bindings when to query
        // it again.
        AddToDestinationCommand = _mvvmManager.CreateCommand(DoAddToDestination, () =>
            controlState.CanAddToDestination);
        NewMessageCommand = _panelContent.NewMessageCommand.CreateCommandWithAfterAction(mvvmManager, OnCloseRequested);

        // Each change of CanAddToDestination invalidates the command so bound items refresh; the
        // subscription is disposed with this view model.
        controlState.WhenAnyValue(static x => x.CanAddToDestination).Subscribe(_ => this.InvalidateCommand(AddToDestinationCommand)).DisposeWith(Disposables);

        // Runs from the base constructor, so an override executes before a derived class's own
        // constructor body.
        InitializationTask = InitializeHierarchies();
    }

    private void OnCloseRequested()
    {
        CloseRequested?.Invoke();
    }

    /// <summary>
    /// Each clipboard item is built with OnCloseRequested; calling this twice adds the items twice.
    /// </summary>
    protected void AddClipboardMenuItems()
    {
        foreach (ContextMenuItemViewModel item in _panelContent.GetContextMenuClipboardItems(OnCloseRequested))
        {
            RootMenuItems.Add(item);
        }
    }

    protected virtual Task InitializeHierarchies()
    {
        _allHierarchies = _tagHierarchyRepository.Get();
        // A hierarchy whose Tags is null contributes nothing instead of throwing.
        _allTagDefinitions = _allHierarchies.SelectMany(static h => (h.Tags ?? []).SelectMany(t => t.GetAllTags())).ToList();

        return Task.CompletedTask;
    }

    #region New tags

    /// <summary>
    /// Only builds the tag and does not store it. Game copies just the Id and stays null when the
    /// row has no GameRef. EventRef is used as is, even when it is null.
    /// </summary>
    public EventTag CreateNewTag(CustomerClipRowBaseViewModel parentClip, string tagText, string hierarchyId,
        string tagDefinitionId, bool isUserTag)
    {
        EventTag eventTag = new()
        {
            Text = tagText,
            TagHierarchyId = hierarchyId,
            NodeId = tagDefinitionId,
            IsUserTag = isUserTag,
            Event = parentClip.EventRef!,
            Game = parentClip.GameRef is null ? null : new() { Id = parentClip.GameRef.Id },
            Owner = _userContext.Current.ToRefModel().ToOwnerRef()
        };

        return eventTag;
    }

    public Task RemoveTag(ITaggableContent parentClip, EventTag tag)
    {
        return RemoveTags(parentClip, [tag]);
    }

    /// <summary>
    /// The clip is updated before the awaited store call. The tags sequence is enumerated twice, so
    /// a lazy sequence is evaluated twice.
    /// </summary>
    public async Task RemoveTags(ITaggableContent parentClip, IEnumerable<EventTag> tags)
    {
        foreach (EventTag tag in tags)
        {
            parentClip.RemoveTagInstance(tag);
        }

        await _dataAggregator.EventTags.Remove(tags);
    }

    /// <summary>
    /// Returns null when the tag matched an existing one and nothing was added.
    /// </summary>
    public async Task<EventTag?> TryAddTag(CustomerClipRowBaseViewModel parentClip, EventTag tag)
    {
        return (await TryAddTags(parentClip, [tag])).FirstOrDefault();
    }

    public async Task<EventTag[]> TryAddTags(CustomerClipRowBaseViewModel parentClip, IEnumerable<EventTag> tags)
    {
        using Activity? activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Clip.AddTags);

        DistinctTagComparer comparer = new(_allHierarchies);

        List<EventTag> existingNonSportTags = parentClip.Tags.GetNonSportEventTags().ToList();

        // Compares only against the clip's existing non-sport tags; duplicates inside the incoming
        // tags are kept. For example, a clip holding A given [A, B] yields [B].
        EventTag[] tagsToAdd = tags.Where(t => existingNonSportTags.Any(et => comparer.Equals(et, t)) == false).ToArray();

        activity?.SetTag(Keys.Properties.ItemsCount, tagsToAdd.Length);

        // The clip view model is updated before the store call, so the row shows the tags even if
        // the awaited Add throws; in that case the status is never set to Ok.
        // The rows that take tags are the taggable playlist rows.
        tagsToAdd.ForEach(t => (parentClip as PlaylistTaggableRowBaseViewModel)?.AddTag(t));

        // Called even when tagsToAdd is empty.
        await _dataAggregator.EventTags.Add(tagsToAdd);

        activity?.SetStatus(ActivityStatusCode.Ok);

        return tagsToAdd;
    }
    #endregion

    private void DoExport()
    {
        // Sends the panel descriptor with the export operation as an event; the menu is not closed
        // here.
        _eventManager.Raise<ShareEditRequestEvent, ShareEditRequestEventArgs>(
            new ExportEditRequestEventArgs(_panelContent.GetDescriptor(),
                ShareEditRequestEventArgs.OperationType.Export, true, true));
    }

    private void DoAddToDestination()
    {
        // Runs the same registered app action a hotkey would, passing HotKey.None.
        _appActionService.Execute(ActionKeys.AddToDestination, HotKey.None);
    }
}
