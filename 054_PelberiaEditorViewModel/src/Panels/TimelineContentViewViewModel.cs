/*
 * Dock-pane view model that wraps a TimelinePanelViewModel taken from the container and forwards
 * most work to it: activation, refresh, clearing, playback, drag and drop, saving and print data.
 * It listens to the panel's PropertyChanged and re-raises its own derived flags, such as
 * create-edit visibility and the live capture toolbar state, and re-evaluates the follow-playhead
 * command. The constructor only builds the panel, and Init must run afterwards to load it with the
 * edit, filter and clips. Unload disposes the live capture subscriptions and detaches the handler
 * before unloading the panel. A static helper reloads timeline content while restoring the scroll
 * offsets.
 */
using System.Collections.Generic;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Media;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using System.Linq;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Telemetry;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Serilog;
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Panels;

public sealed partial class
    TimelineContentViewViewModel : ReactiveViewModelWithEvents, ITimelineDockPaneActionContentViewModel,
    ILiveCaptureToolbarHost, IContextMenuProvider, ITimelineDragDropBridge, IComponentWithParentDialog, ICustomPrintableContent, IHasActivePanel, IShotChartPanel
{
    [Reactive] private PanelPlacement _placement;
    /// <summary>
    /// Edit given at construction. Init hands the panel the result of _edit.Clone(resetIds: false)
    /// rather than this instance.
    /// </summary>
    private readonly CustomerEditState _edit;
    /// <summary>
    /// Passed to the panel in Init; in TryAutoPlay its ClipId picks the clip to play when the
    /// playlist opens in focused-clip mode.
    /// </summary>
    internal EditFilterReference EditFilterRef;
    private readonly IEnumerable<CustomerClipState> _clips;
    
    private readonly IUserConfigurationService _userConfigurationService;
    /// <summary>
    /// Backing field for TimelinePanel; PlaylistType, Activate and GetViewModelDropData read it
    /// directly.
    /// </summary>
    private TimelinePanelViewModel _timelinePanel;

    public PlaylistType PlaylistType => _timelinePanel.PlaylistType;

    /// <summary>
    /// True only while the panel is not loading and the edit has no Id; a null edit or Data.Id of
    /// null or "" both count as no Id. OnTimelinePanelChanged raises a change for this whenever
    /// IsLoading changes.
    /// </summary>
    public bool ShowCreateCustomerEditCommand
    {
        get
        {
            if(TimelinePanel.IsLoading)
                return false;
            
            return string.IsNullOrEmpty(TimelinePanel.Edit?.Data.Id);
        }
    }

    public TimelinePanelViewModel TimelinePanel
    {
        get => _timelinePanel;
        private set => this.RaiseAndSetIfChanged(ref _timelinePanel, value);
    }

    public ILivePreviewControlViewModel LivePreviewControl { get; }
    public ILiveCaptureControlViewModel LiveCaptureControl { get; }

    /// <summary>
    /// Depends on the edit type, which is known only after loading, so Init and the end of loading
    /// re-raise it.
    /// </summary>
    public bool IsLiveCaptureToolbarVisible =>
        LiveCaptureToolbarRules.IsSupported(TimelinePanel?.Edit?.Data.EditType, ViewType);

    /// <summary>
    /// False when the toolbar is hidden, when the panel is null, or when the panel cannot edit.
    /// </summary>
    public bool CanManageLiveCapture =>
        IsLiveCaptureToolbarVisible && (TimelinePanel?.CanEdit ?? false);
    
    /// <summary>
    /// Builds a new one-item list on each read, so CanShowMenu is always true; the item's command
    /// is null if TimelinePanel is null.
    /// </summary>
    public IEnumerable<ContextMenuItemViewModel> MenuItems
    {
        get 
        {
            return 
            [
                new ContextMenuItemViewModel("Export Edit", TimelinePanel?.ExportEditCommand)
            ];
        }
    }

    public bool CanShowMenu => MenuItems.Any();
    public IDelegateCommand ToggleFollowPlayheadCommand { get; private set; }

    /// <summary>
    /// Handed to LiveCaptureToolbarFactory so the toolbar's subscriptions live until Unload
    /// disposes them.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new();

    /// <summary>
    /// Creates the panel with playlistType and placement and subscribes to its changes, but loads
    /// nothing; content arrives in Init.
    /// </summary>
    public TimelineContentViewViewModel(PlaylistType playlistType, PanelPlacement placement, CustomerEditState edit,
        IEnumerable<CustomerClipState> clips, EditFilterReference editFilterRef,
        InfrastructureBroker infrastructureBroker, ContextBroker contextBroker, IDependencyInjectionContainer container) :
        base(infrastructureBroker.EventManager)
    {
        _edit = edit;
        EditFilterRef = editFilterRef;
        _userConfigurationService = contextBroker.UserConfigurationService;
        _clips = clips;
        TimelinePanel = container.CreateInstance<TimelinePanelViewModel>(playlistType, placement);
        TimelinePanel.PropertyChanged += OnTimelinePanelChanged;
        (LivePreviewControl, LiveCaptureControl) = LiveCaptureToolbarFactory.Create(
            _edit, playlistType, placement, ViewType, container, _subscriptions);
        // The command is enabled only while the panel is not loading; OnTimelinePanelChanged
        // invalidates it when IsLoading changes so the predicate is checked again.
        ToggleFollowPlayheadCommand = infrastructureBroker.MvvmManager.CreateCommand(ToggleFollowPlayhead, () => !TimelinePanel.IsLoading);
    }

    public async Task Init(bool isBackgroundInitialization, CancellationToken cancellation)
    {
        await TimelinePanel.InitViewModel((CustomerEditState)_edit.Clone(resetIds: false), EditFilterRef, _clips, cancellation);
       
        // Applies the user's saved follow-playhead choice once loading has completed.
        TimelinePanel.IsFollowPlayheadActive = _userConfigurationService.Options.Current.GeneralOptions.TimelineFollowPlayhead;
        this.RaisePropertyChanged(nameof(IsLiveCaptureToolbarVisible), nameof(CanManageLiveCapture));
    }

    #region IDockPaneActionContentViewModel

    public Task Activate(CancellationToken cancellation)
    {
        _timelinePanel.Activate();
        
        return Task.CompletedTask;
    }

    #endregion
      
    #region IDockPaneContentViewModel Members
    
    public Task Refresh()
    {
        return TimelineContentRefreshHelper.RefreshPreservingScroll(TimelinePanel);
    }

    public void Clear()
    {
        TimelinePanel.Clear(false);
    }

    /// <summary>
    /// The three checks are independent, so one IsLoading change can hit both the first and third
    /// branches. Example: IsLoading going true to false raises ShowCreateCustomerEditCommand,
    /// invalidates the command, then raises both toolbar flags.
    /// </summary>
    private void OnTimelinePanelChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(TimelinePanel.IsLoading))
        {
            this.RaisePropertyChanged(nameof(ShowCreateCustomerEditCommand));
            
            this.InvalidateCommands(ToggleFollowPlayheadCommand);
        }

        if (args.PropertyName == nameof(TimelinePanel.CanEdit))
        {
            this.RaisePropertyChanged(nameof(CanManageLiveCapture));
        }

        if (args.PropertyName == nameof(TimelinePanel.IsLoading) && !TimelinePanel.IsLoading)
        {
            this.RaisePropertyChanged(nameof(IsLiveCaptureToolbarVisible), nameof(CanManageLiveCapture));
        }
    }
    
    /// <summary>
    /// In focused-clip opening mode, plays the filter's clip with autoplay and skips the panel's
    /// own auto-play choice.
    /// </summary>
    public void TryAutoPlay()
    {
        if (PlaylistType.OpeningModes.HasFlag(PlaylistOpeningModes.FocusedClip))
        {
            PlayItemById(EditFilterRef.ClipId, true);
            return;
        }
        
        TimelinePanel.TryAutoPlay();
    }
    
    public void PlayItemById(string clipId, bool autoplay)
    {
        TimelinePanel.PlayItemById(clipId, autoplay);
    }

    public PresentationViewType ViewType => TimelinePanel.ViewType;

    public string EditId => TimelinePanel.Edit?.Data.Id;

    public string EditTitle => TimelinePanel.Edit?.Data?.Title;

    /// <summary>
    /// Reports false regardless of TimelinePanel.IsLoading.
    /// </summary>
    public bool IsLoading => false;

    public void SetParentDialog(DialogViewModel parent) => ParentDialog = parent;

    [Reactive]
    public partial bool IsPartOfDefaultRecepient{ get; set; }

    public DialogViewModel ParentDialog { get; set; }

    #endregion

    /// <summary>
    /// Detaches the handler before awaiting the panel's unload, so property changes raised during
    /// unload no longer reach this view model.
    /// </summary>
    public async Task Unload()
    {
        _subscriptions.Dispose();
        TimelinePanel.PropertyChanged -= OnTimelinePanelChanged;
        await TimelinePanel.Unload();
    }

    public PanelDescriptor GetDescriptor()
    {
        return TimelinePanel.GetDescriptor();
    }
    
    public Task SaveEdit() => TimelinePanel.DoSaveEdit();

    public Guid EditTransientId => TimelinePanel.Edit.TransientId;
    public Task SaveAsCustomEdit() => TimelinePanel.SaveAsCustomEdit();
    

    #region private -----------------------------------------------------

    /// <summary>
    /// Toggles the panel first, then copies its resulting state into the general options. The save
    /// runs without being awaited, and a failure is only logged.
    /// </summary>
    private void ToggleFollowPlayhead()
    {
        TimelinePanel.ToggleFollowPlayhead(Telemetry.Keys.Activities.Timeline.FollowPlayhead);
        
        _userConfigurationService.Options.Current.Update((x) =>
        {
            x.TimelineFollowPlayhead = TimelinePanel.IsFollowPlayheadActive;
        });
        
        _userConfigurationService.SaveGeneralOptions()
            .Forget((ex) => Log.Error(ex, $"Failed to save TimelineFollowPlayhead setting"));
    }
    
    #endregion

    #region Implementation of IDragDropTarget<ItemsSelectionData<CustomerClipRowBaseViewModel>>

    public ItemsSelectionData<CustomerClipRowBaseViewModel> GetDragData(DragData data)
    {
        return TimelinePanel.GetDragData(data);
    }

    #endregion

    #region Implementation of IDragDropTarget

    public bool CanInitiateDragging(InitiateDraggingData data)
    {
        return TimelinePanel.CanInitiateDragging(data);
    }

    #endregion

    #region Implementation of IDragDropTarget<ItemsSelectionData<CustomerClipRowBaseViewModel>>

    public Task AcceptDrop(DropData dropData, ItemsSelectionData<CustomerClipRowBaseViewModel> draggedItems)
    {
        return TimelinePanel.AcceptDrop(dropData, draggedItems);
    }

    public bool CanAcceptDrop(ItemsSelectionData<CustomerClipRowBaseViewModel> draggedData, DropData dropData)
    {
        return TimelinePanel.CanAcceptDrop(draggedData, dropData);
    }

    #endregion

    #region Implementation of ITimelineDragDropBridge

    public DropData GetViewModelDropData(TimelineDropData viewData)
    {
        return _timelinePanel.GetViewModelDropData(viewData);
    }

    #endregion
    /// <summary>
    /// Team rows are ordered by Index; for example, rows "Away" at Index 1 and "Home" at Index 0
    /// give TeamsOrder ["Home", "Away"].
    /// </summary>
    public PrintEditData GetEditPrintData()
    {
        var rowOrder = TimelinePanel.Timeline.Rows
            .OfType<TeamTagDefinitionRowViewModel>()
            .OrderBy(t => t.Index)
            .Select(t => t.TeamName)
            .ToArray();

        return new()
        {
            Edit = TimelinePanel.Edit.Data,
            FilteredTags = TimelinePanel.IsTimelineBridgeFilteringActive
                ? (TimelinePanel.Bridge as SourceEditTimelineBridgeBase)?.HierarchyAssistant?.GetClipsAndTheirTagsForPrint(false)
                : null,
            SelectedTags = (TimelinePanel.Bridge as SourceEditTimelineBridgeBase)?.HierarchyAssistant?.GetClipsAndTheirTagsForPrint(true),
            TeamsOrder = rowOrder
        };
    }

    /// <summary>
    /// False when no panel is present.
    /// </summary>
    public bool IsActivePanel => TimelinePanel?.IsActivePanel ?? false;
    public ShotChartViewModel ShotChart => TimelinePanel?.ShotChart;
}

/// <summary>
/// Reloads timeline content and puts the view back at the scroll position it had before the reload.
/// </summary>
internal static class TimelineContentRefreshHelper
{
    public static async Task RefreshPreservingScroll<TTimelineViewModel>(TimelineContentViewModelWithClips<TTimelineViewModel> timelinePanel)
        where TTimelineViewModel : BaseTimelineViewModel
    {
        // Reads both offsets from this scroll object before LoadContent and writes them back to
        // the same object after it completes.
        var scroll = timelinePanel.Timeline.Scroll;
        var (horizontalOffset, verticalOffset) = (scroll.HorizontalOffset, scroll.VerticalOffset);

        await timelinePanel.LoadContent();

        scroll.HorizontalOffset = horizontalOffset;
        scroll.VerticalOffset = verticalOffset;
    }
}
