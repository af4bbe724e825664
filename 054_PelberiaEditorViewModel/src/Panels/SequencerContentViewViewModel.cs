/*
 * Wraps a SequencerPanelViewModel taken from the DI container and hands most dock-pane, drag-drop,
 * playback and printing calls straight to it. The constructor creates the inner panel first. It
 * then listens to the panel's PropertyChanged events to re-raise this class's derived properties
 * and re-check the follow-playhead command, and it builds the live preview and capture toolbar
 * pair. Init loads a clone of the edit into the panel, restores the saved follow-playhead option
 * and refreshes the toolbar properties. Unload disposes the collection given to the toolbar
 * factory and then unloads the panel.
 */
#region Imports
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Serilog;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Media;
using LanvaLix.Shared;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Model.Events;
using LanvaLix.Tagging;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;
#endregion

namespace Pelberia.Editor.ViewModel.Panels;

public sealed partial class SequencerContentViewViewModel : ReactiveViewModelWithEvents, IDockPaneContentViewModel, ILiveCaptureToolbarHost, IDragDropTarget<ItemsSelectionData<CustomerClipRowBaseViewModel>>, IDragDropTarget<FileNamesListData>, ITimelineDragDropBridge, ICustomPrintableContent, IHasActivePanel, IShotChartPanel
{
    private readonly IUserConfigurationService _userConfigurationService;
    /// <summary>
    /// Given to LiveCaptureToolbarFactory.Create and disposed in Unload. It is kept apart from the
    /// base Disposables, which hold the constructor's own subscriptions.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new();
    
    private CustomerEditState _edit;
    private IEnumerable<CustomerClipState> _clips;
    /// <summary>
    /// TryAutoPlay reads its ClipId when the playlist opens in project mode.
    /// </summary>
    internal EditFilterReference EditFilterRef;
    private SequencerPanelViewModel _timelinePanel;
    private bool _zoomLock;
    
    public SequencerContentViewViewModel(
        PlaylistType playlistType, 
        PanelPlacement placement,
        CustomerEditState edit,
        IEnumerable<CustomerClipState> clips,
        EditFilterReference editFilterRef,
        InfrastructureBroker infrastructureBroker,
        ContextBroker contextBroker,
        AppBroker appBroker,
        IDependencyInjectionContainer container): base(infrastructureBroker.EventManager)
    {
        _edit = edit;
        _clips = clips;
        EditFilterRef = editFilterRef;
        var manager = infrastructureBroker.MvvmManager;
        _userConfigurationService = contextBroker.UserConfigurationService;
        InfoDialogProvider = appBroker.InfoDialogProvider;
        // The panel must exist before the lines below run, because the subscriptions and the
        // ViewType passed to the toolbar factory both read from it.
        TimelinePanel = container.CreateInstance<SequencerPanelViewModel>(playlistType, placement, EventManager);
        // Relays the panel's property changes to OnTimelinePanelChanged. The subscription is
        // released with this view model's Disposables.
        Disposables.Add(Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => TimelinePanel.PropertyChanged += h, h => TimelinePanel.PropertyChanged -= h)
            .Subscribe(o => OnTimelinePanelChanged(o.Sender, o.EventArgs)));
        // WhenAnyValue emits the current value when subscribed, so the timeline's hotkey display
        // matches IsPartOfDefaultRecepient from the start and follows later changes.
        Disposables.Add(this.WhenAnyValue(x => x.IsPartOfDefaultRecepient)
            .Subscribe(isPartOfDefaultRecepient => TimelinePanel.Timeline.ShowHotkey = isPartOfDefaultRecepient));
        
        (LivePreviewControl, LiveCaptureControl) = LiveCaptureToolbarFactory.Create(_edit,
            playlistType,
            placement,
            ViewType,
            container,
            _subscriptions);
        
        // The command is disabled while the panel loads. OnTimelinePanelChanged re-checks it each
        // time IsLoading changes.
        ToggleFollowPlayheadCommand = manager.CreateCommand(() => ToggleFollowPlayhead(),
            () => !TimelinePanel.IsLoading);
    }
       
    public PlaylistType PlaylistType => _timelinePanel.PlaylistType;
    public string EditId => TimelinePanel.Edit?.Data.Id;
    public string EditTitle => TimelinePanel.Edit?.Data?.Title;
    /// <summary>
    /// Always false here, while the panel tracks its own loading state.
    /// </summary>
    public bool IsLoading => false;
    public SequencerPanelViewModel TimelinePanel { 
        get => _timelinePanel;
        private set => this.RaiseAndSetIfChanged(ref _timelinePanel, value);
    }

    public ILivePreviewControlViewModel LivePreviewControl { get; }

    public ILiveCaptureControlViewModel LiveCaptureControl { get; }
    /// <summary>
    /// Depends on the loaded edit's type, so it is re-raised after Init and whenever the panel
    /// finishes loading. With no edit or panel, a null edit type is passed to the rules.
    /// </summary>
    public bool IsLiveCaptureToolbarVisible => LiveCaptureToolbarRules.IsSupported(
        TimelinePanel?.Edit?.Data.EditType,
        ViewType);
    /// <summary>
    /// False when the toolbar is hidden, when TimelinePanel is null, or when the panel cannot edit.
    /// </summary>
    public bool CanManageLiveCapture => IsLiveCaptureToolbarVisible && (TimelinePanel?.CanEdit ?? false);
    public bool ZoomLock { 
        get => _zoomLock;
        set => this.RaiseAndSetIfChanged(ref _zoomLock, value);
    }
    public PresentationViewType ViewType => TimelinePanel.ViewType;

    public IDelegateCommand ToggleFollowPlayheadCommand { get; }
    
    public IInfoDialogProvider InfoDialogProvider { get; }
    
    /// <summary>
    /// Several selected incidents of the same clip are merged by Distinct. Each remaining clip
    /// becomes one entry that maps its model to a snapshot array of its tags.
    /// </summary>
    public PrintEditData GetEditPrintData() => new()
    {
        Edit = TimelinePanel.Edit.Data,
        SelectedTags = TimelinePanel.Timeline.SelectedIncidents.OfType<CustomerClipIncidentViewModel>()
            .Select(i => i.Clip).Distinct().ToDictionary(c => c.GetModel(), c => c.Tags.ToArray()),
    };
    
    private void OnTimelinePanelChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(TimelinePanel.IsLoading))
        {
            this.InvalidateCommands(ToggleFollowPlayheadCommand);
        }

        if (args.PropertyName == nameof(TimelinePanel.CanEdit))
        {
            this.RaisePropertyChanged(nameof(CanManageLiveCapture));
        }

        // Finishing a load may change the edit type, so both toolbar properties are raised again
        // at that point.
        if (args.PropertyName == nameof(TimelinePanel.IsLoading) && !TimelinePanel.IsLoading)
        {
            this.RaisePropertyChanged(nameof(IsLiveCaptureToolbarVisible));
            this.RaisePropertyChanged(nameof(CanManageLiveCapture));
        }
    }

    public void Clear()
    {
        TimelinePanel.Clear(false);
    }

    public Task Unload()
    {
        // Disposes only the toolbar subscriptions before the panel unloads. The base Disposables
        // are not touched here.
        _subscriptions.Dispose();
        return TimelinePanel.Unload();
    }

    public PanelDescriptor GetDescriptor()
    {
        return TimelinePanel.GetDescriptor();
    }
        
    private void ToggleFollowPlayhead()
    {
        TimelinePanel.ToggleFollowPlayhead(Telemetry.Keys.Activities.Sequencer.FollowPlayhead);
        // The new state is written to the in-memory options first and then saved without awaiting.
        // A failed save is only logged, so the in-memory option keeps the new value.
        _userConfigurationService.Options.Current.Update(x => x.SequencerFollowPlayhead =
                TimelinePanel.IsFollowPlayheadActive);
        _userConfigurationService.SaveGeneralOptions().Forget(ex => Log.Error(ex, 
            "Failed to save SequencerFollowPlayhead setting"));
    }

    public ItemsSelectionData<CustomerClipRowBaseViewModel> GetDragData(DragData data)
    {
        return TimelinePanel.GetDragData(data);
    }

    /// <summary>
    /// Returns null, so this panel supplies no file-name drag data.
    /// </summary>
    FileNamesListData IDragDropTarget<FileNamesListData>.GetDragData(DragData data)
    {
        return null;
    }

    public bool CanInitiateDragging(InitiateDraggingData data)
    {
        return TimelinePanel.CanInitiateDragging(data);
    }

    public Task AcceptDrop(DropData dropData, ItemsSelectionData<CustomerClipRowBaseViewModel> draggedItems)
    {
        return TimelinePanel.AcceptDrop(dropData, draggedItems);
    }

    public bool CanAcceptDrop(ItemsSelectionData<CustomerClipRowBaseViewModel> draggedData, DropData dropData)
    {
        return TimelinePanel.CanAcceptDrop(draggedData, dropData);
    }

    public DropData GetViewModelDropData(TimelineDropData viewData)
    {
        return TimelinePanel.GetViewModelDropData(viewData);
    }

    /// <summary>
    /// File drops also need the inner panel's approval. After that, a null DropData fails the
    /// property pattern, and so does a group drop or hovering over a SequencerRowViewModel. For
    /// example, a single drop on a clip row passes, but the same drop on a sequencer row does not.
    /// </summary>
    public bool CanAcceptDrop(FileNamesListData draggedData, DropData dropData)
    {
        if (!TimelinePanel.CanAcceptDrop(draggedData, dropData))
        {
            return false;
        }
        return dropData is { DropAsGroup: false } &&
               dropData.DraggedOverItem is not SequencerRowViewModel;
    }

    public Task AcceptDrop(DropData dropData, FileNamesListData draggedItems)
    {
        return TimelinePanel.AcceptDrop(dropData, draggedItems);
    }

    public async Task Init(bool isBackgroundInitialization, CancellationToken cancellation)
    {
        // The panel receives a clone made with resetIds: false, not the instance held in _edit.
        // The saved follow-playhead option is applied only after loading, and then the properties
        // that depend on the edit are raised.
        await TimelinePanel.InitViewModel((CustomerEditState)_edit.Clone(resetIds: false), _clips, cancellation);
        TimelinePanel.IsFollowPlayheadActive = _userConfigurationService.Options.Current.GeneralOptions
            .SequencerFollowPlayhead;
        this.RaisePropertyChanged(nameof(IsLiveCaptureToolbarVisible));
        this.RaisePropertyChanged(nameof(CanManageLiveCapture));
    }

    public Task Activate(CancellationToken cancellation)
    {
        TimelinePanel.Activate();
        return Task.CompletedTask;
    }

    public Task Refresh()
    {
        return TimelineContentRefreshHelper.RefreshPreservingScroll(TimelinePanel);
    }

    public void PlayItemById(string clipId, bool autoplay)
    {
        TimelinePanel.PlayItemById(clipId, autoplay);
    }

    public void TryAutoPlay()
    {
        // Project-mode playlists start the clip named by EditFilterRef with autoplay on. Every
        // other mode leaves the choice to the panel's own TryAutoPlay.
        if (PlaylistType.OpeningModes.HasFlag(PlaylistOpeningModes.Project))
        {
            PlayItemById(EditFilterRef.ClipId, true);
        }
        else
        {
            TimelinePanel.TryAutoPlay();
        }
    }
        
    public void SetParentDialog(DialogViewModel parent)
    {
        TimelinePanel.ParentDialog = parent;
    }

    [Reactive] 
    public partial bool IsPartOfDefaultRecepient { get; set; }

    [Reactive] public partial PanelPlacement Placement { get; set; }

    /// <summary>
    /// Both fall back while TimelinePanel is null: IsActivePanel gives false and ShotChart gives
    /// null.
    /// </summary>
    public bool IsActivePanel => TimelinePanel?.IsActivePanel ?? false;
    public ShotChartViewModel ShotChart => TimelinePanel?.ShotChart;
}
