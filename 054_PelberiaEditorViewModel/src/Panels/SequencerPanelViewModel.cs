/*
 * Drives the sequencer panel of a customer edit. It loads the edit's clips into row view models
 * and hands them to a timeline bridge, which arranges them as rows and incidents on a
 * TimelineViewModel. It then turns timeline and player events into playback, selection and editing
 * actions. InitViewModel awaits Init and LoadContent before it wires the timeline, player-position
 * and event-bus handlers, so those handlers run only after the bridge exists. Rows live in
 * ItemsSourceList and are seen through the sorted, filterable ItemsProxy; when filters, group
 * structure or order change, the bridge is cleared and re-arranged from ItemsProxy and the
 * timeline duration is recomputed. Copy, paste, drag-and-drop and auto-title editing work on packs
 * of rows: a group together with the clips that follow it up to the next group.
 */
using Avalonia.Controls;

using DynamicData;
using DynamicData.Kernel;

using ReactiveUI;

using Serilog;
using Serilog.Events;

using Pelberia.Client;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.ShotChart.Enums;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Helper;
using Pelberia.Client.Media;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Telemetry;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Data;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Media;
using Pelberia.Editor.Services;
using Pelberia.Editor.Model.Configuration;
using LanvaLix.Editor;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Editor.ViewModel;
using System.ComponentModel;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Panels.Rows.Filters;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;
using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Bridges;
using LanvaLix.Tagging;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.Export;
using Pelberia.Editor.ViewModel.Services.HotKeys;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.Services.SearchPanelFilters;
using Pelberia.Editor.ViewModel.Services.Tagging;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Reactive.Disposables;

using ModifierKeys = Pelberia.Client.Skia.Services.ModifierKeys;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Also serves as an IShotChartPanel; its shot chart is fed by a TimelineBaseShotChartBridge that
/// the constructor creates and ties to Disposables, so the chart link goes away with the panel.
/// </summary>
public sealed class SequencerPanelViewModel : TimelineContentViewModelWithClips<TimelineViewModel>, IShotChartPanel
{
    /// <summary>
    /// Default title offered in every group dialog here, and the group title attached to paste
    /// targets built from selected packs.
    /// </summary>
    private const string DefaultGroupTitle = "Group";
	private readonly IPlaylistRowFactory _rowFactory;
    private readonly IFnHotKeyManager _fnHotKeyManager;
    private readonly SeekingAwarePositionUpdater _seekingAwarePositionUpdater;
	private readonly ITagsInfoProvider _tagsInfoProvider;
    /// <summary>
    /// True while row metadata is being filled after a load. The filter-applied, search-text and
    /// filter-notification paths check it and skip re-arranging the bridge until the batch is done.
    /// </summary>
    private bool _suspendFiltering;
    /// <summary>
    /// Load counter. LoadContent increments it first, and work queued by
    /// RunOnUiThreadForCurrentLoad runs only if no later load has started since it was queued.
    /// </summary>
    private int _clipRowMetadataGeneration;
    /// <summary>
    /// Sync id of the clip the player last reported while playing. InternalUpdatePosition moves the
    /// timeline only while this equals PlaybackItem's sync id.
    /// </summary>
    private string? _playingClipId;
    /// <summary>
    /// Created on the first LoadContent and only cleared on later loads. It is null before that and
    /// after Dispose, so members that go through Bridge must run after loading.
    /// </summary>
    private ITimelineContentBridge<CustomerClipRowBaseViewModel>? _bridge;

    public override PresentationViewType ViewType => PresentationViewType.Sequencer;
    public override ITimelineContentBridge<CustomerClipRowBaseViewModel> Bridge => _bridge!;
    public IDelegateCommand JumpToCursorCommand { get; set; }
    public IDelegateCommand EditAutoTitleCommand { get; }
    public LocalLayoutOptionsViewModel LayoutOptions { get; }
    public ShotChartViewModel ShotChart { get; }
    public ISearchPanelFilterColumnProvider? SearchPanelFilterColumnProvider { get; private set; }

#pragma warning disable IDE0037 // Use inferred member name
    /// <summary>
    /// Every read sorts the base rows by Order into a new list, so callers always see playing
    /// order. Repeated reads inside a loop re-sort each time.
    /// </summary>
    protected internal override IReadOnlyList<CustomerClipRowBaseViewModel> Items => base.Items.OrderBy(i => i.Order).ToList();
#pragma warning restore IDE0037 // Use inferred member name

    public SequencerPanelViewModel(PlaylistType playlistType,
                                   PanelPlacement placement,
                                   AppBroker appBroker,
                                   InfrastructureBroker infrastructureBroker,
                                   DataBroker dataBroker,
                                   ContextBroker contextBroker,
                                   ISyncJobsRegistry syncJobsRegistry,
                                   ISportsContentAdapterFactory sportsContentAdapterFactory,
                                   BusyDispatcher busy,
                                   IPlaylistRowFactory rowFactory,
                                   IMediaPlayerStateProvider playerState,
                                   IMediaPlayerCurrentItemService mediaPlayerCurrentItem,
                                   ISchedulerProvider schedulerProvider,
                                   IContentHelper contentHelper,
                                   ILiveCaptureStateService liveCaptureStateService,
                                   IBulkTextOverlayService bulkTextOverlayService,
                                   ITextOverlayCanvasSaver textOverlayCanvasSaver,
                                   IAutoSavedEditRegistry autoSavedEditRegistry,
                                   ITaggingCommander taggingCommander,
                                   IEditRelatedDataHelper editRelatedDataHelper,
                                   IStatsReportingService statsReportingService,
                                   IFileSystemHelper fileSystemHelper,
                                   ITimelineContentBridgeFactory timelineAbstractFactory,
                                   ICondensePlaybackHandlerNoContent condensePlayback,
                                   ShotChartViewModel shotChart,
                                   IShotChartAdapterFactory shotChartAdapterFactory,
                                   IAutoTitleService autoTitleService,
                                   IJobProgressManager jobProgressManager,
                                   IFnHotKeyManager fnHotKeyManager,
                                   IMessagingService messagingService,
                                   IFilterOptionsProviderFactory filterOptionsProviderFactory,
                                   ISearchPanelFilterPresetRepository searchPanelFilterPresetRepository,
                                   ITagsInfoProvider tagsInfoProvider) : base(playlistType,
                                                               placement,
                                                               appBroker,
                                                               infrastructureBroker,
                                                               dataBroker,
                                                               contextBroker,
                                                               syncJobsRegistry,
                                                               sportsContentAdapterFactory,
                                                               busy,
                                                               rowFactory,
                                                               playerState,
                                                               mediaPlayerCurrentItem,
                                                               schedulerProvider,
                                                               contentHelper,
                                                               liveCaptureStateService,
                                                               bulkTextOverlayService,
                                                               textOverlayCanvasSaver,
                                                               autoSavedEditRegistry,
                                                               taggingCommander,
                                                               editRelatedDataHelper,
                                                               statsReportingService,
                                                               fileSystemHelper,
                                                               timelineAbstractFactory,
                                                               condensePlayback,
                                                               autoTitleService,
                                                               jobProgressManager,
                                                               messagingService)
    {
        _rowFactory = rowFactory;
        _fnHotKeyManager = fnHotKeyManager;
		// Only this dependency is checked for null. The search panel set up next reads it lazily
		// through a lambda.
		_tagsInfoProvider = tagsInfoProvider ?? throw new ArgumentNullException(nameof(tagsInfoProvider));
        // Runs before the Timeline exists. The column provider reads the columns and Edit through
        // lambdas, so it sees the values present when it is queried, not those present at
        // construction.
        InitSequencerSearchPanel(
            filterOptionsProviderFactory.ForView(PresentationViewType.Sequencer),
            searchPanelFilterPresetRepository);

        // Starts in the loading state; OnIsLoadingChanged later mirrors the panel's loading flag
        // onto it. Scrubbing inside content is off, and the tickline does not span the full scope.
        this.Timeline = new TimelineViewModel(schedulerProvider)
        {
            IsLoading = true,
            IsTicklineFullScope = false,
            UseAutoClock = true,
            IsScrubbingInContentAllowed = false
        };

        // The sequencer opens fitted to the view's width, as the edit's Timeline view does.
        this.Timeline.Timing.ScaleMode = ScaleMode.AutoScale;
        this.Timeline.IncidentBorders = BorderSides.None;

        ShotChart = shotChart;

        // The chart runs in play mode for the current user's default sport.
        shotChart.Mode = ShotChartMode.Play;
        shotChart.Sport = contextBroker.UserContext.Current.DefaultSport.ToShotChartSport();
        new TimelineBaseShotChartBridge(this, shotChart, shotChartAdapterFactory).DisposeWith(Disposables);

        // Player position updates pass through this updater, which calls back into
        // InternalUpdatePosition and is given IsPlayingActiveEdit as its predicate. Its Subscribe
        // call happens only in InitViewModel, after the content has loaded.
        _seekingAwarePositionUpdater = new SeekingAwarePositionUpdater(EventManager, () => IsPlayingActiveEdit, InternalUpdatePosition);
        Disposables.Add(_seekingAwarePositionUpdater);


        // One command serves both the auto-title hotkey and the generic selection-edit action.
        // CanEditAutoTitle decides when it is available; loading, edit-permission and
        // row-selection changes invalidate it.
        EditAutoTitleCommand = new AsyncCommand(DoEditAutoTitle, CanEditAutoTitle);
        SelectionEditCommand = EditAutoTitleCommand;

        // The side pane starts collapsed, with a width of 300.
        LayoutOptions = new LocalLayoutOptionsViewModel
        {
            PaneWidth = new CommonGridLength(300, false),
            IsPaneExpanded = false,
        };
    }

    protected override void InitSubscriptions()
    {
        // Base subscriptions are set up first. The two selection handlers are removed again in
        // Dispose, while the flagged-colour subscription is released through Disposables.
        base.InitSubscriptions();

        this.Timeline.IncidentSelectionChanged += TimelineViewModel_IncidentSelectionChanged;
        this.Timeline.RowSelectionChanged += TimelineViewModel_OnRowSelectionChanged;
        Disposables.Add(
            Observable.FromEvent(
                    h => this.Timeline.FlaggedRowColorsChanged += h,
                    h => this.Timeline.FlaggedRowColorsChanged -= h)
                .SubscribeAsync(SaveFlaggedRowColors));
    }

    private bool CanEditAutoTitle()
    {
        // Mirrors the rule list in DoEditAutoTitle. The command is enabled only when nothing is
        // loading, the edit is editable, and at least one of the five selection shapes matches.
        return !IsLoading && CanEdit &&
               (
                   CanEditUngroupedRow().HasValue ||
                   CanEditGroup().HasValue ||
                   CanEditSlide().HasValue ||
                   CanEditClip().HasValue ||
                   CanEditMultipleItems().HasValue
               );
    }

    private Optional<CustomerClipRowBaseViewModel[]> CanEditMultipleItems()
    {
        // Matches only when more than one bridge item is selected; a single selection falls
        // through to the other rules.
        var selectedRows = Bridge.GetSelectedItems().ToArray();
        return selectedRows.Length > 1 ? selectedRows : default;
    }

    private Optional<SequencerRowViewModel> CanEditUngroupedRow()
    {
        // Matches when exactly one timeline row is selected and it is the ungrouped row, the row
        // whose pack GetSelectedPacks starts at index 0.
        var singleSelected = Timeline.SelectedRows.SelectSingleOrDefault() as SequencerRowViewModel;

        return singleSelected?.Data is { IsUngroupedRow: true }
            ? singleSelected
            : default;
    }

    private Optional<SlideRowViewModel> CanEditGroup()
    {
        var selectedRows = Bridge.GetSelectedItems().ToList();
        // Requires exactly one selected timeline row and a group slide as the first selected
        // bridge item, so selecting a whole group row edits that group's slide.
        if (Timeline.SelectedRows.Count() == 1 && selectedRows.First() is SlideRowViewModel { IsGroup: true } groupItem)
        {
            return groupItem;
        }

        return default;
    }

    /// <summary>
    /// Matches a single selected item of segment, media or stream-clip content. Slides and groups
    /// are left to the slide and group rules.
    /// </summary>
    private Optional<CustomerClipRowBaseViewModel> CanEditClip() =>
        Bridge.GetSelectedItems().SelectSingleOrDefault() is { ContentType: MediaContentType.SegmentMedia or MediaContentType.Media or MediaContentType.StreamClip } customerClip
            ? customerClip
            : default;

    /// <summary>
    /// Matches any single selected slide, group or not. DoEditAutoTitle tries the group rule first,
    /// so a group reaches this rule only when the group rule did not match.
    /// </summary>
    private Optional<SlideRowViewModel> CanEditSlide() =>
        Bridge.GetSelectedItems().SelectSingleOrDefault() is SlideRowViewModel slideViewModel
            ? slideViewModel
            : default;

    private async Task DoEditAutoTitle()
    {
        var editor = new AutoTitleEditor(ShowAutoTitleDialog, EventManager);
        // Rules are tried in this order, so a selection that fits several shapes is handled by the
        // earliest. The ungrouped-row rule creates a new group instead of editing an existing row.
        var editedRows = await AutoTitleEditor.TryExecuteFirstMatchingRule(new AutoTitleEditingRule[]
        {
            new AutoTitleEditingRule<SequencerRowViewModel>(CanEditUngroupedRow, EditUngroupedRow),
            new AutoTitleEditingRule<SlideRowViewModel>(() => CanEditGroup(), editor.EditGroup),
            new AutoTitleEditingRule<SlideRowViewModel>(() => CanEditSlide(), editor.EditSlide),
            new AutoTitleEditingRule<CustomerClipRowBaseViewModel>(() => CanEditClip(), editor.EditClip),
            new AutoTitleEditingRule<CustomerClipRowBaseViewModel[]>(() => CanEditMultipleItems(), editor.EditMultipleItems),
        });

        // Each row returned by the chosen rule is pushed to the bridge so its incident is
        // refreshed. A null result, as from EditUngroupedRow, is treated as no rows.
        foreach (var item in editedRows ?? [])
        {
            _bridge!.OnClipChanged(item);
        }
    }

    private async Task<IEnumerable<CustomerClipRowBaseViewModel>?> EditUngroupedRow(SequencerRowViewModel ungroupedRow)
    {
        // The dialog opens with the default group title, an empty second text and the saved
        // group-slide duration. Cancelling leaves the edit untouched.
        var autoTitleParam = AutoTitleEditParam.CreateForSlide(DefaultGroupTitle, string.Empty, Options.Current.SlideOptions.GetDuration(true), isGroup: true, showDuration: true);
        var dialogResult = await ShowAutoTitleDialog(autoTitleParam, "Edit Group", false);
        if (dialogResult.HasValue)
        {
            var newGroup = CreateNewGroupFromInfoOrDefault(dialogResult.Value, DefaultGroupTitle);
            // A confirmed dialog becomes a new group inserted before all rows. Null is returned
            // because the group is added through AddRows, not by changing an existing row.
            await AddRows(InsertPosition.BeforeAll, false, new[] { newGroup });
        }

        return null;
    }

    protected override Task DoDeleteClips()
    {
        // Deletes whatever the bridge reports as selected, because timeline selection is held by
        // the bridge rather than by SelectedItems.
        var clipsToDelete = Bridge.GetSelectedItems().ToList();
        return this.DeleteClips(clipsToDelete);
    }

    protected override async Task DeleteClips(IReadOnlyCollection<CustomerClipRowBaseViewModel> clipsToDelete)
    {
        // Read before the confirmation dialog is awaited, so the playing state at the time of the
        // request decides whether playback continues on the next clip.
        var shouldAutoPlay = PlayerState.IsPlayingAndNotPausedByUser();
        // Stays true only if the edit is editable, something is selected and the user confirms. If
        // any of these fails, nothing is deleted.
        var mustConfirmDeletion = CanEdit && clipsToDelete.Any();
        if (mustConfirmDeletion)
        {
            mustConfirmDeletion = await DialogService.ConfirmDialogAsync(Strings.DeletePossessionsConfirmTitle,
                Strings.DeletePossessionsConfirmMessage);
        }

        if (mustConfirmDeletion)
        {
            await InternalDeleteAndReorderClips(clipsToDelete, shouldAutoPlay);
        }
    }

    private async Task InternalDeleteAndReorderClips(IReadOnlyCollection<CustomerClipRowBaseViewModel> itemsToDelete, bool shouldAutoPlay)
    {
        // Pending sync jobs and text overlays of the rows being deleted are released before the
        // rows leave the list.
        SyncJobsRegistry.CancelSyncJobs(itemsToDelete, false, "Media removed from Edit");
        UnregisterTextOverlayAndDisposeClips(itemsToDelete);

        // Playback is moved off a deleted clip only in autoplay mode, and only when at least one
        // row will survive. Otherwise the item simply receives its unload event below.
        if (itemsToDelete.Contains(PlaybackItem) && IsAutoplayClipMode && Items.Count > itemsToDelete.Count)
        {
            // History:  Get Next Clip while item still in list
            for (var count = 0
                 ; count < Items.Count &&
                     itemsToDelete.Contains(PlaybackItem);
                 count++)
            {
                this.GoToNextClip(initiatedByUser: false,
                                  canCycleThroughItems: true,
                                  autoPlay: shouldAutoPlay);
            }
        }

        // All removals happen in one batched edit. Each removed row also raises an unload event,
        // so a player that is showing it drops the content.
        ItemsSourceList.Edit(list =>
        {
            foreach (var item in itemsToDelete)
            {
                list.Remove(item);
                this.EventManager.Raise<MediaPlayerUnloadContentEvent, MediaPlayerContentEventArgs>(new MediaPlayerContentEventArgs
                {
                    Content = item
                });
            }
        });

        // The bridge drops the rows' incidents before the store deletion and the reorder. After
        // ConfigureAwait(false), these steps may continue off the UI thread.
        _bridge!.OnClipsDeleted(itemsToDelete.ToList());
        await DataAggregator.Clips.Delete(itemsToDelete.Select(i => i.Id)).ConfigureAwait(false); // call before updateClipsOrder this would update Order properties
        await this.UpdateClipsOrder(false, false).ConfigureAwait(false);
    }

    protected override void Dispose(bool disposing)
    {
        // Unhooks the handlers added in InitSubscriptions and disposes the timeline before the
        // base disposal runs. The bridge reference is dropped last.
        if (disposing)
        {
            this.Timeline.IncidentSelectionChanged -= TimelineViewModel_IncidentSelectionChanged;
            this.Timeline.RowSelectionChanged -= TimelineViewModel_OnRowSelectionChanged;
            this.Timeline.Dispose();
        }

        base.Dispose(disposing);
        _bridge = null;
    }

    protected override void OnSelectedItemChanged()
    {
        base.OnSelectedItemChanged();

        // Keeps SelectedItems as a one-element mirror of SelectedItem, or empty when it is null.
        // The change then reaches the bridge through OnSelectedItemsChanged.
        SelectedItems.Clear();
        if (SelectedItem != null)
        {
            SelectedItems.Add(SelectedItem);
        }
    }

    protected override void OnSelectedItemsChanged()
    {
        base.OnSelectedItemsChanged();
        // Null-conditional because selection can change before the first load has created the
        // bridge.
        _bridge?.SetSelectedItems(SelectedItems);
    }

    protected override void OnEventTagsChanged(EventTagOperation tag)
    {
        base.OnEventTagsChanged(tag);
        Bridge?.OnEventTagsChanged(tag);
    }

    protected override void OnIsLoadingChanged(bool newValue)
    {
        base.OnIsLoadingChanged(newValue);
        // Mirrors the loading flag onto the timeline when one is assigned. Command availability is
        // re-evaluated on the dispatcher because CanEditAutoTitle and CanDeleteClips both read
        // IsLoading.
        if (this.Timeline != null)
        {
            this.Timeline.IsLoading = newValue;
        }

        Dispatcher.BeginInvoke(() =>
        {
            this.InvalidateCommands(CreateCustomerEditCommand, JumpToCursorCommand, EditAutoTitleCommand);
            DeleteClipsCommand?.Invalidate();
        });
    }

    protected override void OnCanEditChanged()
    {
        base.OnCanEditChanged();
        this.InvalidateCommands(EditAutoTitleCommand, ToggleFlagClipsCommand);
        DeleteClipsCommand.Invalidate();
    }

    protected override void OnSelectionChanged()
    {
        base.OnSelectionChanged();

        // The flag and unwatched commands depend on the current selection, so they are
        // re-evaluated on the dispatcher.
        Dispatcher.BeginInvoke(() =>
        {
            this.InvalidateCommand(ToggleFlagClipsCommand);
            this.InvalidateCommand(MarkAsUnwatchedCommand);
        });
    }

    protected override InsertPosition GetIndexForNewSlide()
    {
        var selectedClips = Bridge.GetSelectedItems().ToList();
        // A selected non-group row wins over a selected group. For a group, the slide goes right
        // after the group row; for a clip, the base decides via GetInsertPositionForIndex; with
        // nothing selected, the slide goes after the last visible row.
        var item = selectedClips.FirstOrDefault(i => !i.IsGroup) ??
                    selectedClips.FirstOrDefault(i => i.IsGroup);
        if (item != null)
        {
            if (item.IsGroup)
            {
                return InsertPosition.After(ItemsProxy.IndexOf(item));
            }
            else
            {
                var index = ItemsProxy.IndexOf(item);
                return GetInsertPositionForIndex(index);
            }
        }

        return InsertPosition.After(ItemsProxy.Count - 1);
    }

    protected override InsertPosition GetIndexForNewGroupSlide()
    {
        // Group slides always go after the last visible row, whatever is selected.
        return InsertPosition.After(ItemsProxy.Count - 1);
    }

    [SuppressMessage("Performance", "SyncIAsyncCallsCheckerAnalyzer:Calling sync function from async function", Justification = "There is no async component in \"LoadContent\" until the content is loaded, \"Init()\" is the awaited part. ")]
    public async Task InitViewModel(CustomerEditState edit, IEnumerable<CustomerClipState>? clips = null, CancellationToken cancellation = default)
    {
        // Init must finish before LoadContent, which reads Edit. Cancellation is checked after the
        // load, so no handlers are wired for a cancelled load.
        await Init(edit).ConfigureAwait(false);
        await LoadContent(clips: clips, cancellation: cancellation);

        cancellation.ThrowIfCancellationRequested();

        // Activating an incident plays the bridge's activated item. Reactivating the item that is
        // already playing is ignored unless it is a reselect; a reselect goes through the replay
        // check.
        this.Timeline.IncidentActivated += (_, args) =>
        {
            var item = Bridge.GetActivatedItem();
       		if (item is null)
				return;

            if (PlaybackItem == item && !args.Reselect)
                return;

            CanSyncSelectionWithPlayback = true;
            PlayItemAndUpdateSelection(checkForReplay: true, playbackItem: item, setActivateIncident: false, initiatedByUser: true);
        };

        this.Timeline.RowActivated += () =>
        {
            // Row activation plays the row: the bridge's playable group clip when the bridge is a
            // CustomEditSequencerBridge that returns one, otherwise the item of the row's earliest
            // incident.
            var i = this.Timeline.ActivatedRow.Incidents.OrderBy(i => i.Position).FirstOrDefault();
            var item = (_bridge as CustomEditSequencerBridge)?.GetPlayableGroupClip(this.Timeline.ActivatedRow) ?? Bridge.GetItem(i);

            CanSyncSelectionWithPlayback = true;
            // The earliest incident is marked active through the no-notification setter, so the
            // IncidentActivated handler above is not entered for it.
            this.Timeline.SetIncidentActivatedWithoutNotification(i);

            // Row selection is cleared unless a group is being played. Afterwards, selection is
            // narrowed to the playing incident.
            if (item?.IsGroup != true)
            {
                this.Timeline.SelectedRows.ToList().ForEach(row => row.IsSelected = false);
            }

            PlayItemAndUpdateSelection(checkForReplay: true,
                                        playbackItem: item,
                                        setActivateIncident: false,
                                        initiatedByUser: true);
            SelectOnlyPlayingIncidentWithSelectionSynchronization();
        };

        this.Timeline.PositionedChanged += info =>
        {
            if (info.Incident != null)
            {
                PlaybackItem = Bridge.GetItem(info.Incident);
                SelectedItem = PlaybackItem;

                this.Timeline.SetPlayingClip(info.Incident.Id);

                // The item plays from the playhead's offset into the incident. With the playhead
                // at 12 and the incident starting at 10, the clip seeks to 2. Play continues only
                // if the player is already playing and the user is not scrubbing.
                var seconds = info.Position - info.Incident.Position;

                this.PlayItem(PlaybackRateBehaviorMode.DoNotModify, seekMode: new SeekToTime(PlayerState.IsPlaying && !info.IsScrubbing, seconds, info.IsScrubbing), autoPlay: PlayerState.IsPlaying && !info.IsScrubbing);
            }
        };

        this.Timeline.IncidentOrderChanged += async () =>
        {
            // Reordering on the timeline persists the new clip order on the thread pool. The
            // handler awaits it, but whoever raised the event does not wait.
            await Task.Run(async () => await this.UpdateClipsOrder(false, false));
        };

        this.Timeline.SelectionChanged += this.OnSelectionChanged;

        Disposables.Add(
            Observable.FromEvent<ScrollEventArgs>(h => this.Timeline.Scroll.Scrolled += h, h => this.Timeline.Scroll.Scrolled -= h)
                .Subscribe(o =>
                {
                    // Any manual scroll turns follow-playhead off (on the dispatcher), so the view
                    // stops tracking the playhead.
                    if (IsFollowPlayheadActive)
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            IsFollowPlayheadActive = false;
                        });
                    }
                }));

        _seekingAwarePositionUpdater.Subscribe();

        // Position changes reach the updater only while this edit is the one playing, and repeats
        // of the same position are dropped.
        Disposables.Add(
            PlayerState.WhenAnyValue(p => p.Position)
                .Where(_ => IsPlayingActiveEdit)
                .DistinctUntilChanged()
                .Subscribe(_ => _seekingAwarePositionUpdater.UpdatePosition(PlayerState.Position, CurrentPlaybackContent)));

        InitSubscriptionsAfterLoad();

        // Event-bus handlers are subscribed after the load, so copy, append and transition events
        // are handled only once a bridge exists.
        Disposables.Add(EventManager.GetEvent<CreateContentRowEvent>().SubscribeAsync(CreateContentRowEventHandler));
        Disposables.Add(EventManager.GetEvent<CopyContentRowsEvent>().SubscribeAsync(CopyContentRowsEventHandler));
        Disposables.Add(EventManager.GetEvent<AppendContentRowsToSequencerRowEvent>()
            .SubscribeAsync(AppendContentRowsToSequencerRowEventHandler));
        Disposables.Add(EventManager.GetEvent<MediaTransitionEvent>()
            .Subscribe(OnMediaTransition));
    }

    public override async Task LoadContent(IEnumerable<CustomerClipState>? clips = default, CancellationToken cancellation = default)
    {
        // A transient playlist loads only from clips passed in. Without them nothing changes, not
        // even IsLoading.
        if (PlaylistType.IsTransient && clips == null)
        {
            return;
        }

        // Bumping the generation first makes any UI work queued by the previous load stale.
        InvalidateClipRowMetadataCallbacks();
        // IsLoading is raised and lowered through the dispatcher. The finally block lowers it even
        // when loading throws or is cancelled.
        Dispatcher.BeginInvoke(() => IsLoading = true);
        var clipsCreated = new List<CustomerClipRowBaseViewModel>();
        try
        {
            clips = await GetClipsOrDefault(clips, cancellation);

            var clipsInfo = ContentPanelBaseViewModel.GetConfigurationDataFromClips(clips);

            // Search-panel columns come from configuration data gathered from these clips, and
            // they are loaded before the rows are built.
            LoadPlaylistColumnsForSearchPanel(clipsInfo);

            var contentAdapter = SportsContentAdapterFactory?.GetDefault();

            ItemsSourceList.Edit(list =>
            {
                // Inside the batched edit, the old rows' sync jobs are cancelled and their
                // overlays released before the list is cleared and refilled in clip Order.
                SyncJobsRegistry.CancelSyncJobs(list, false, "Refresh");
                UnregisterTextOverlayAndDisposeClips(list);
                list.Clear();

                foreach (var clip in clips.OrderBy(p => p.Data.CustomerClip.Order))
                {
                    contentAdapter?.Process(clip);

                    // Each row is created for this edit. Watched-percent display depends on
                    // whether the current user owns the edit.
                    var viewModel = _rowFactory.Create(clip, this.Edit)
                                               .SetIsWatchedPercentSupported(IsOwnedByCurrentUser);
                    list.Add(viewModel);
                    clipsCreated.Add(viewModel);
                }

                // Sorting the proxy by Order keeps the visible rows in playing order.
                ItemsProxy.UpdateSorting(nameof(CustomerClipRowBaseViewModel.Order));
            });

            // Tags, segment info, group parents and segment columns are filled with filtering
            // suspended. The bridge is notified later by NotifySequencerIfFiltersActive.
            RefreshClipRowMetadataAfterPopulate();

            // Media sync jobs are scheduled on the thread pool and not awaited, so loading does
            // not wait for them.
            Task.Run(() => SyncJobsRegistry.ScheduleSyncJobs(Items.Select(CreateMediaSyncRequest)), cancellation).Forget();

            RegisterTextOverlays(clipsCreated);
            RefreshClipMessageStats();

            // The bridge is created once per panel; later loads only clear it.
            if (_bridge == null)
            {
                _bridge = await TimelineAbstractFactory.Create<CustomerClipRowBaseViewModel>(this.Edit, PresentationViewType.Sequencer);
            }
            else
            {
                _bridge.Clear();
            }

            // The bridge builds its rows from the rows' view, which takes the new rows on the UI thread.
            await Dispatcher.InvokeAsync(() => ItemsProxy.BuildList());
            // The bridge is initialised from the visible rows and then arranged into timeline
            // rows. The timeline duration is then taken from the arranged rows.
            await Bridge.Init(ItemsProxy, this.Timeline);
            await Bridge.Arrange(cancellation);
            this.SetDurationByRowDuration();
            // Reapplies any active column filter or search text to the freshly built rows.
            NotifySequencerIfFiltersActive();
        }
        finally
        {
            Dispatcher.BeginInvoke(() => IsLoading = false);
        }
    }

    private void SetDurationByRowDuration()
    {
        // Duration is the longest row's total incident duration. Rows with incidents of 3 and 4,
        // plus a row with one incident of 5, give 7. With no rows, DefaultIfEmpty yields 0.
        this.Timeline.Timing.Duration = this.Timeline.Rows.Select(o => o.Incidents.Sum(p => p.Duration)).DefaultIfEmpty().Max();
    }

    private void PlayItemAndUpdateSelection(bool checkForReplay, CustomerClipRowBaseViewModel playbackItem, bool setActivateIncident = true,
                                            PlaybackRateBehaviorMode playbackRateBehaviorMode = PlaybackRateBehaviorMode.AlwaysPlayForward,
                                            bool initiatedByUser = false, bool? autoPlay = null)
    {
        // Selection sync and PlaybackItem are updated before the replay check, so even a granted
        // replay leaves this item as the playback item.
        this.SyncSelectionWithPlayback(playbackItem);
        this.PlaybackItem = playbackItem;

        // A granted replay request replaces normal playback, and the method stops here.
        if (checkForReplay && this.RequestReplayIfPossible(initiatedByUser))
        {
            return;
        }

        if (setActivateIncident)
        {
            var incidentForItem = Bridge.GetIncidentForItem(playbackItem);
            
            // In row mode, or for a group, the incident is marked active through the
            // no-notification setter; otherwise activation goes through the bridge.
            if (RowMode || playbackItem.IsGroup)
            {
                this.Timeline.SetIncidentActivatedWithoutNotification(incidentForItem);
            }
            else
            {
                _bridge!.ActivateIncident(incidentForItem);
            }
        }
        // The seek mode follows the playing direction. Keeping a negative rate, or always playing
        // backward, starts at the clip's end with play on; everything else starts at the beginning
        // and plays unless autoPlay is false. For example, DoNotModify at rate -2 gives
        // SeekToEnd(true).
        SeekMode seekMode = playbackRateBehaviorMode switch
        {
            PlaybackRateBehaviorMode.DoNotModify when PlayerState.PlaybackRate < 0 => new SeekToEnd(true),
            PlaybackRateBehaviorMode.AlwaysPlayBackward => new SeekToEnd(true),
            _ => new SeekToStart(autoPlay ?? true)
        };

        this.PlayItem(playbackRateBehaviorMode, seekMode, initiatedByUser, autoPlay);
    }

    /// <summary>
    /// True whenever the timeline has an activated row. Row mode changes how incidents are
    /// activated and how media transitions advance.
    /// </summary>
    internal bool RowMode => this.Timeline.ActivatedRow != null;

    protected override void InvalidateEditCommands()
    {
        base.InvalidateEditCommands();
        this.InvalidateCommands(CreateCustomerEditCommand, JumpToCursorCommand, EditAutoTitleCommand, ToggleFlagClipsCommand);
        DeleteClipsCommand.Invalidate();
    }

    public override bool Execute(ActionKeys action, HotKey key)
    {
        switch (action)
        {
            // Next and previous act only while this panel drives playback and is playing. They
            // wrap past the ends, then focus the incident of the new playback item.
            case ActionKeys.GoToNextClip when IsPlaybackPanel && IsPlaying:
                return InvokeAsHandled(() =>
                {
                    GoToNextClip(initiatedByUser: true, canCycleThroughItems: true);

                    //Trying to set focus to the incident for focus
                    //(incidents on the sequencer may be the result of grouped clips)
                    this.Timeline.FocusIncident(Bridge.GetIncidentForItem(PlaybackItem));
                });

            case ActionKeys.GoToPrevClip when IsPlaybackPanel && IsPlaying:
                return InvokeAsHandled(() =>
                {
                    //Trying to set focus to the incident for focus
                    //(incidents on the sequencer may be the result of grouped clips)
                    GoToPrevClip(initiatedByUser: true, canCycleThroughItems: true);
                    this.Timeline.FocusIncident(Bridge.GetIncidentForItem(PlaybackItem));
                });

            // The remaining keys require this panel to be active. Delete also needs a selection
            // and CanDeleteClips.
            case ActionKeys.DeleteClip when IsActivePanel && HasSelection && CanDeleteClips():
                return InvokeAsHandled(() => DoDeleteClips());

            case ActionKeys.AddSlide when IsActivePanel && CanEdit && CanUseTitleSlides:
                return InvokeAsHandled(() => DoAddTextSlide());

            case ActionKeys.AddToEdit when IsActivePanel && HasSelection:
                return TryHandleAddClipToEdit();

            case ActionKeys.DropFlag when IsActivePanel && CanToggleFlagClips():
                return InvokeAsHandled(() => this.DoToggleFlagClips());

            case ActionKeys.EditAutoTitle when IsActivePanel:
                return EditAutoTitleCommand.ExecuteIfCan();

            case ActionKeys.NewMessage when IsActivePanel:
                return NewMessageCommand.ExecuteIfCan();

            case ActionKeys.ExportEdit when IsActivePanel:
                return ExportEditCommand.ExecuteIfCan();

            case ActionKeys.Cut or ActionKeys.Copy or ActionKeys.Paste or ActionKeys.Duplicate when IsActivePanel:
                return TryHandleClipboardAction(action);

            case ActionKeys.SelectAll when IsActivePanel:
                return InvokeAsHandled(SelectAllRows);

            default:
                // Unhandled keys fall through to TryHandleFKey and then TryHandleDKey, but only
                // when the panel is active.
                return IsActivePanel && (TryHandleFKey(action) || TryHandleDKey(action));

        }
    }

    private void SelectAllRows()
    {
        // Sets each timeline row's own selected flag; incidents are not touched directly.
        foreach (var row in this.Timeline.Rows)
        {
            row.IsSelected = true;
        }
    }

    private Task RebuildRowsAfterGroupInsertAsync()
    {
        // Inserted copies may include groups that change the row layout, so the whole bridge is
        // re-arranged.
        return ArrangeAfterFiltersAsync();
    }

    protected override Task OnClipCopiesInsertedAsync(IReadOnlyList<CustomerClipRowBaseViewModel> rows)
    {
        return RebuildRowsAfterGroupInsertAsync();
    }

    public override bool ShowsClipboardInContextMenus => true;

    protected override bool CanCopyClips()
    {
        return HasSelectedClips();
    }

    protected override bool CanDuplicateClips()
    {
        // Duplicating needs an editable edit; copying only needs something selected.
        return CanEdit && HasSelectedClips();
    }

    private bool HasSelectedClips()
    {
        // A selection counts if a selected item is visible in the proxy, or if a selected row
        // covers at least one index. An empty pack, where start is greater than end, does not
        // count.
        return GetSelectedItems().Any(item => ItemsProxy.Contains(item)) ||
               GetSelectedPacks().Any(pack => pack.start <= pack.end);
    }

    protected override CustomerClipRowBaseViewModel[] GetSelectedRowsInOrder()
    {
        // Combines individually selected items with every index covered by selected packs,
        // deduplicated by the set, and returns them in proxy order. A pack (0, 2) plus a selected
        // item at index 4 yields rows 0, 1, 2 and 4.
        var selectedItems = GetSelectedItems().ToHashSet();
        foreach (var pack in GetSelectedPacks())
        {
            for (var i = pack.start; i <= pack.end; i++)
            {
                selectedItems.Add(ItemsProxy[i]);
            }
        }

        return ItemsProxy.Where(selectedItems.Contains).ToArray();
    }

    protected override ClipPasteTarget GetClipPasteTarget()
    {
        var packs = GetSelectedPacks();
        // With selected rows, the paste goes after the last index any pack covers, with the
        // default group title attached. A pack ending at -1 makes the paste go before all rows.
        if (packs.Count > 0)
        {
            var insertAfter = packs.Max(pack => pack.end);
            return new ClipPasteTarget(
                insertAfter < 0 ? InsertPosition.BeforeAll : InsertPosition.After(insertAfter),
                DefaultGroupTitle);
        }

        // Otherwise the paste goes after the highest visible selected item, or at the end when
        // nothing visible is selected. No group title is given.
        var indexes = GetSelectedItems()
            .Select(item => ItemsProxy.IndexOf(item))
            .Where(index => index >= 0)
            .ToArray();

        return indexes.Length == 0
            ? new ClipPasteTarget(InsertPosition.AfterAll, null)
            : new ClipPasteTarget(InsertPosition.After(indexes.Max()), null);
    }

    private List<(int start, int end)> GetSelectedPacks()
    {
        // Turns the selected sequencer rows into inclusive index ranges of ItemsProxy.
        var selectedRows = this.Timeline.Rows.OfType<SequencerRowViewModel>().Where(row => row.IsSelected).ToArray();
        var packs = new List<(int start, int end)>(selectedRows.Length);
        if (selectedRows.Length == 0)
        {
            return packs;
        }

        // Maps each row's TransientId to its proxy index. TryAdd keeps the first index if an id
        // repeats.
        var indexes = new Dictionary<Guid, int>();
        for (var index = 0; index < ItemsProxy.Count; index++)
        {
            indexes.TryAdd(ItemsProxy[index].GetModel().TransientId, index);
        }

        foreach (var row in selectedRows)
        {
            if (row.Data.IsUngroupedRow)
            {
                // The ungrouped row's pack starts at 0 and runs over the leading non-group rows.
                // If index 0 is already a group, the result is (0, -1), an empty pack.
                packs.Add(GetPackRange(0, 0));
            }
            else if (row.Data.Clip != null && indexes.TryGetValue(row.Data.Clip.TransientId, out var start))
            {
                // A group row's pack starts at its group item. A selected row whose clip is
                // missing, or not visible in the proxy, adds no pack.
                packs.Add(GetPackRange(start, start + 1));
            }
        }

        return packs;
    }

    private (int start, int end) GetPackRange(int start, int next)
    {
        // Walks from next up to the first group or the end, and returns the inclusive range that
        // stops just before it. With proxy [G, a, b, G2, c], GetPackRange(0, 1) gives (0, 2) and
        // GetPackRange(3, 4) gives (3, 4).
        while (next < ItemsProxy.Count && !ItemsProxy[next].IsGroup)
        {
            next++;
        }

        return (start, next - 1);
    }

    [SuppressMessage("Performance", "SyncIAsyncCallsCheckerAnalyzer:Calling sync function from async function", Justification = "I don't know if this sync call is intentional or not")]
    private async Task CopyContentRowsEventHandler(CopyContentRowsEventArgs args)
    {
        // Only copies addressed to this panel's descriptor are handled, and only into an editable
        // playlist.
        if (args.Destination?.Equals(GetDescriptor()) != true)
            return;
        if (!PlaylistType.CanEdit)
            return;

        // Any pending text-overlay edit is saved before rows are collected and added.
        await TextOverlayCanvasSaver.SaveTextOverlayIfDirty().ConfigureAwait(false);

        var rowViewModels = CollectClipsToInsert(args);
        if (rowViewModels == null || !rowViewModels.Any())
        {
            return;
        }

        await AddCopiedRowsWithPanelAlert(args, rowViewModels);
    }

    /// <summary>
    /// The rows a copy brings into the sequencer: clips picked under tag rows are copied under
    /// groups named after their tags, other clips are cloned for the custom edit.
    /// </summary>
    private CustomerClipRowBaseViewModel[]? CollectClipsToInsert(CopyContentRowsEventArgs args)
        => args.Selection?.ClipsPerTag is { } clipsPerTags && clipsPerTags.Any()
            ? CopyTaggedClips(args.Selection.Convert<IMediaContent, CustomerClipRowBaseViewModel>(), null)
            : args.Selection?.Clips?.OfType<CustomerClipRowBaseViewModel>().Select(row => row.CloneForCustomEdit()).ToArray();

    private async Task AddCopiedRowsWithPanelAlert(CopyContentRowsEventArgs args, CustomerClipRowBaseViewModel[] rows)
    {
        // The telemetry activity records the edit id, the row count and the panel type. Its status
        // is set to Ok only after the rows are added and the status message is sent.
        using var activity = OpenTelemetryClient.Instance.StartActivity(Telemetry.Keys.Activities.Edit.CopyClips);
        activity?.SetTag(Telemetry.Keys.Properties.EditId, Edit.Data.Id);
        activity?.SetTag(Telemetry.Keys.Properties.ItemsCount, rows.Length);
        activity?.SetTag(Telemetry.Keys.Properties.Description, this.GetType().Name);

        // The panel flashes to show where the copy went.
        RequestPanelAlert(AlertMode.Flash);

        await AddRows(args.InsertAt, false, rows);

        // The status message names the edit, prefixed by its assigned hotkey in parentheses when
        // there is one, otherwise by nothing.
        var hotKey = _fnHotKeyManager.GetHotKey(EditId);
        var description = hotKey != ActionKeys.None
            ? $"({hotKey}) "
            : string.Empty;

        SendStatusUpdate("Added to " + description + Edit.Data.Title);

        activity?.SetStatus(ActivityStatusCode.Ok);
    }

    [SuppressMessage("Performance", "SyncIAsyncCallsCheckerAnalyzer:Calling sync function from async function", Justification = "I don't know if this sync call is intentional or not")]
    private async Task AppendContentRowsToSequencerRowEventHandler(AppendContentRowsToSequencerRowEventArgs args)
    {
        // Uses the same addressing and editability checks as copies; in addition, appending from
        // this same edit is ignored.
        if (args.Destination == null || !args.Destination.Equals(GetDescriptor()) || !PlaylistType.CanEdit)
            return;

        if (EditId == args.SourceEditId)
            return;

        // Tagged selections go through CopyTaggedClips, while other clips are cloned for the
        // custom edit. Group rows are dropped either way, so only clips reach the target row.
        var toSequencerClips = args.Selection?.ClipsPerTag is { } clipsPerTags && clipsPerTags.Any()
            ? CopyTaggedClips(args.Selection.Convert<IMediaContent, CustomerClipRowBaseViewModel>(), null).Where(x => !x.IsGroup).ToArray()
            : args.Selection?.Clips?.OfType<CustomerClipRowBaseViewModel>().Select(row => row.CloneForCustomEdit()).Where(x => !x.IsGroup).ToArray();

        if (toSequencerClips is not { Length: > 0 }) return;

        await AppendClipsToGroupByRowIndex(args.RowIndex, toSequencerClips);
    }

    protected override void OnMediaPlayerContentChanged(IPlaybackContent content, CustomerClipRowBaseViewModel? clip, bool isPlaying)
    {
        // The playing indication is refreshed on every change; the rest runs only while the player
        // is playing.
        UpdatePlayingClipIndication(clip);

        if (!isPlaying)
            return;

        // Recorded before the checks below, so IsPlayingCorrectClip reflects the player even when
        // no bridge or clip exists.
        _playingClipId = clip?.SyncId;

        // Without a bridge or a clip there is nothing to highlight, so the indication is turned
        // off.
        if (_bridge == null || clip == null)
        {
            DeactivatePlayingIndication();
            return;
        }

        // Selection and PlaybackItem follow the player's clip, and then the timeline position is
        // refreshed at once through the updater.
        this.SyncSelectionWithPlayback(clip);

        if (PlaybackItem != clip)
            PlaybackItem = clip;

        _seekingAwarePositionUpdater.UpdatePosition(PlayerState.Position, CurrentPlaybackContent);
    }

    private void OnMediaTransition(MediaTransitionEventArgs args)
    {
        // Only the panel driving playback reacts, and only to transitions that started from its
        // current item.
        if (!IsPlaybackPanel)
            return;

        if (PlaybackItem?.Id != args.OriginatingPlaybackContentId)
            return;

        if (IsAutoplayClipMode)
        {
            // In row mode, playback steps along the bridge's order at the current rate. Wrapping
            // is allowed only when the media player itself caused the transition.
            if (RowMode)
            {
                if (!IsPlaying)
                    return;

                var isMediaPlayerChange = args.MediaTransitionOrigin == MediaTransitionOrigin.MediaPlayer;
                if (args.IsForward)
                {
                    GoToNextClip(
                        initiatedByUser: false,
                        playbackRateBehaviorMode: PlaybackRateBehaviorMode.DoNotModify,
                        canCycleThroughItems: isMediaPlayerChange
                    );
                }
                else
                {
                    GoToPrevClip(
                        initiatedByUser: false,
                        playbackRateBehaviorMode: PlaybackRateBehaviorMode.DoNotModify,
                        canCycleThroughItems: isMediaPlayerChange
                    );
                }
            }
            else
            {
                // Outside row mode, the next playable clip is found here, including carrying
                // leftover seek time across clips.
                OnMediaTransitionClipToClipMode(args);
            }
        }
        else
        {
            // Without autoplay, the player is told to go back to its default forward rate instead
            // of advancing.
            RaiseEventToSetMediaPlayerDefaultForwardRate();
        }
    }

    private void OnMediaTransitionClipToClipMode(MediaTransitionEventArgs args)
    {
        ulong seekIntoClip;
        var isForward = args.IsForward;

        var item = PlaybackItem;

        // Steps forward or backward, skipping groups whose slide can't be played. Only the first
        // step passes whether the media player caused the change; later steps use the default.
        // Returns null when the rows run out.
        CustomerClipRowBaseViewModel? GetNextPlayableItem(CustomerClipRowBaseViewModel? prevClip)
        {
            var isMediaPlayerChange = args.MediaTransitionOrigin == MediaTransitionOrigin.MediaPlayer;
            var nextItem = isForward ? GetNextItem(prevClip, isMediaPlayerChange) : GetPreviousItem(prevClip, isMediaPlayerChange);
            while (nextItem is not null)
            {
                if (!nextItem.IsGroup || nextItem.GetModel().CanPlayGroupSlide())
                {
                    return nextItem;
                }

                nextItem = isForward ? GetNextItem(nextItem) : GetPreviousItem(nextItem);
            }

            return null;
        }

        item = GetNextPlayableItem(item);

        // With no playable neighbour, the transition is ignored.
        if (item is null)
            return;

        IncidentViewModel? incident;

        switch (args.MediaTransitionBehaviorMode)
        {
            case MediaTransitionBehaviorMode.MoveByComputingRemainingSeekTime:
                // Leftover seek time is carried across clips. With 2500 left, a next clip of 1000
                // and then one of 3000, the loop subtracts 1000 and lands 1500 into the second
                // clip. Playing backward, it seeks to 3000 - 1500 = 1500 instead.
                seekIntoClip = (ulong)Math.Abs(args.SeekTimeIntoNextClip.TotalMilliseconds);

                while (seekIntoClip > item.Duration)
                {
                    seekIntoClip -= item.Duration!.Value;
                    item = GetNextPlayableItem(item);
                }

                SetAndSyncPlaybackSelection(item);
                var seconds = isForward ? seekIntoClip : item.Duration - seekIntoClip;

                // Playback keeps its current rate and autoplays from the computed offset.
                PlayItem(PlaybackRateBehaviorMode.DoNotModify, new SeekToTime(true, seconds!.Value), initiatedByUser: false);

                break;

            // The cue modes start the next clip at its beginning, either playing or paused.
            case MediaTransitionBehaviorMode.CueStartOfNextClipAndPlay:
                SetAndSyncPlaybackSelection(item);
                PlayItem(PlaybackRateBehaviorMode.DoNotModify, new SeekToStart(true), initiatedByUser: false);
                break;

            case MediaTransitionBehaviorMode.CueStartOfNextClipAndPause:
                SetAndSyncPlaybackSelection(item);
                PlayItem(PlaybackRateBehaviorMode.DoNotModify, new SeekToStart(false), initiatedByUser: false, autoPlay: false);
                break;

            default:
                // Any other transition mode throws.
                throw new InvalidOperationException($"Unknown {args.MediaTransitionBehaviorMode}");
        }

        // The new playback item's incident is activated through the bridge only if the timeline
        // does not already show it as active.
        incident = Bridge.GetIncidentForItem(PlaybackItem);

        if (incident != null && this.Timeline.ActivatedIncident != incident)
        {
            _bridge!.ActivateIncident(incident);
        }
    }

    private void SetAndSyncPlaybackSelection(CustomerClipRowBaseViewModel? playbackItem)
    {
        // Selection sync runs before PlaybackItem changes, the same order
        // PlayItemAndUpdateSelection uses.
        this.SyncSelectionWithPlayback(playbackItem);
        PlaybackItem = playbackItem;
    }

    private void PlayItem(PlaybackRateBehaviorMode playbackRateBehaviorMode, SeekMode seekMode, bool initiatedByUser = false, bool? autoPlay = null)
    {
        // The active-panel event is raised even when there is no playback item; content is loaded
        // only when there is one.
        this.RaiseActivePanelChangedEvent(HasSelection);
        if (PlaybackItem != null)
        {
            // The load request carries the seek mode, this panel's descriptor and its playlist
            // type. Outbound seeking is allowed only in autoplay clip mode, where transitions
            // continue into other clips.
            EventManager.Raise<MediaPlayerLoadContentEvent, MediaPlayerLoadContentEventArgs>(
                new MediaPlayerLoadContentEventArgs(StreamPlaybackMode.LocalFile, initiatedByUser)
                {
                    Content = PlaybackItem,
                    EditType = this.Edit?.Data.EditType,
                    SeekMode = seekMode,
                    Panel = GetDescriptor(),
                    PlaylistType = PlaylistType,
                    CanSeekOutbound = IsAutoplayClipMode,
                    PlaybackRateBehaviorMode = playbackRateBehaviorMode,
                    AutoPlay = autoPlay
                });

            // A normal-priority sync job is queued for the item being played.
            SyncJobsRegistry.ScheduleSyncJob(new MediaSyncRequest(PlaybackItem, SyncJobPriority.Normal));
        }
    }

    public override ItemsSelectionData<CustomerClipRowBaseViewModel> GetDragData(DragData data)
    {
        // Dragged items are taken in playing order. The drag counts as a group drag if any group
        // is among them.
        var items = Bridge.GetSelectedItems().OrderBy(vm => vm.Order).ToArray();
        var isGroupDrag = items.Any(clip => clip.IsGroup);
        return new ClipsSelectionData<CustomerClipRowBaseViewModel>(items, GetDescriptor(), isGroupDrag);
    }

    public override bool CanAcceptDrop(ItemsSelectionData<CustomerClipRowBaseViewModel> draggedData, DropData? dropData)
    {
        if (!base.CanAcceptDrop(draggedData, dropData)) return false;

        if (!PlaylistType.CanEdit || dropData == null || draggedData.IsEmpty) return false;

        // Holding Shift during the drag asks for a move instead of the default action.
        if (draggedData.ModifierKeys == ModifierKeys.Shift)
        {
            dropData.PreferredDragDropActionKind = DragDropActionKind.Move;
        }

        var data = draggedData as ClipsSelectionData<CustomerClipRowBaseViewModel>;
        var clips = data?.Clips;

        if (clips is null || clips.Length is 0)
        {
            return false;
        }

        // Everything may be dropped anywhere except inside the ungrouped row.
        return !(dropData.DropPosition is DropPosition.Inside)
               || dropData.DraggedOverItem is not SequencerRowViewModel { Data.IsUngroupedRow: true };
    }

    public override async Task AcceptDrop(DropData dropData, ItemsSelectionData<CustomerClipRowBaseViewModel> data)
    {
        var clipData = data as ClipsSelectionData<CustomerClipRowBaseViewModel>;
        var clips = clipData?.Clips;

        if (!PlaylistType.CanEdit || clips is null || clips.Length is 0) return;

        // Edit ids compare case-insensitively. Rows from this edit dragged from another panel are
        // ignored.
        var isSameEdit = Edit.Data.Id.Equals(clips[0].EditId, StringComparison.OrdinalIgnoreCase);
        var isSameSourcePanel = GetDescriptor().Equals(data.SourcePanel);

        if (isSameEdit && !isSameSourcePanel)
        {
            return;
        }

        // Within the same edit and not a move, dropping plain clips as a group asks for a group
        // title and duration. That duration is saved as the new default, and the clips are handed
        // to MoveToNewGroup.
        if (isSameEdit && dropData.PreferredDragDropActionKind != DragDropActionKind.Move)
        {
            if (dropData.DropAsGroup && !clipData.IsRow)
            {
                var orderedClips = clips.OrderBy(row => row.Order).ToArray();
                var editResult = await ShowAutoTitleDialog(AutoTitleEditParam.CreateForSlide(DefaultGroupTitle, string.Empty, Options.Current.SlideOptions.GetDuration(true), isGroup: true, showDuration: true), Strings.AddGroupTextSlide, true);

                if (editResult.HasValue)
                {
                    ulong resultDuration = editResult.Value.Duration.ValueOrDefault();
                    await SaveSlidesOptions(resultDuration);
                    await MoveToNewGroup(dropData, orderedClips, editResult.Value);
                }

                return;
            }

            var clipsToReorder = clips;
            if (clipData.IsRow)
            {
                // A row drag expands each dragged group to the group plus the non-group rows after
                // it, up to the next group. With Items [G1, a, b, G2, c] and G1 dragged, this
                // gives G1, a, b. Rows reached through several groups are deduplicated.
                clipsToReorder = clips.Where(c => c.IsGroup)
                                      .SelectMany(g => Items.SkipWhile(i => i != g).TakeWhile(i => i == g || !i.IsGroup))
                                      .Distinct()
                                      .ToArray();
            }

            // Reordering receives the clips in their current Order.
            clipsToReorder = clipsToReorder.OrderBy(row => row.Order).ToArray();
            await Reorder(dropData, clipsToReorder);
        }
        else
        {
            // Rows from another edit, or a move within this edit, are copied. The group dialog
            // appears only when dropping as a group and the first dragged row is not a group. A
            // cancelled dialog leaves editResult null, and the rows are still passed to CopyRows.
            AutoTitleEditResult? editResult = null;
            if (dropData.DropAsGroup && !clips[0].IsGroup)
            {
                var slideDuration = Options.Current.SlideOptions.GetDuration(true);
                var dialogResult = await ShowAutoTitleDialog(AutoTitleEditParam.CreateForSlide(DefaultGroupTitle, string.Empty, slideDuration, isGroup: true, showDuration: true), Strings.AddGroupTextSlide, true);

                if (dialogResult.HasValue)
                {
                    editResult = dialogResult.Value;
                    ulong resultDuration = editResult.Duration.ValueOrDefault();
                    await SaveSlidesOptions(resultDuration);
                }
            }
            await CopyRows(dropData, clipData, editResult);

            // After inserting copies or a group, Items is stale until the bridge rebuild completes.
            await RebuildRowsAfterGroupInsertAsync();
        }
    }

    private async Task SaveSlidesOptions(ulong resultDuration)
    {
        // The chosen duration replaces the saved group-slide duration and is persisted, so later
        // group dialogs start with it.
        Options.Current.SlideOptions = Options.Current.SlideOptions.With(x => x.SetDuration(resultDuration, true));

        await this.Configuration.SaveSlidesOptions();
    }

    public override bool CanAcceptDrop(FileNamesListData draggedItems, DropData? dropData = null)
    {
        if (!base.CanAcceptDrop(draggedItems, dropData)) return false;

        // Files can't be dropped as a group or onto a sequencer row.
        return dropData is not { DropAsGroup: true }
               && dropData?.DraggedOverItem is not SequencerRowViewModel;
    }

    private void TimelineViewModel_OnRowSelectionChanged()
    {
        // If the selection has moved off the playing item, selection sync is turned off. Dependent
        // commands are re-evaluated on the dispatcher.
        DisableSelectionSyncIfSelectionMovedAwayFromPlayback();

        Dispatcher.BeginInvoke(() =>
        {
            this.InvalidateCommands(EditAutoTitleCommand);
            DeleteClipsCommand.Invalidate();
        });
    }

    private void TimelineViewModel_IncidentSelectionChanged()
    {
        // Incident selection follows the same selection-sync rule; only the delete command depends
        // on it.
        DisableSelectionSyncIfSelectionMovedAwayFromPlayback();

        Dispatcher.BeginInvoke(() =>
        {
            DeleteClipsCommand.Invalidate();
        });
    }

    private async Task SaveFlaggedRowColors()
    {
        // The edit is saved only when the flagged row colours actually changed.
        if (Edit.SetSequencerFlaggedRowColors(Timeline.GetFlaggedRowColors()))
        {
            await DataAggregator.Edits.Update([Edit]);
        }
    }

    protected override Task<Optional<AutoTitleEditResult>> AddTextSlideInternal(AutoTitleEditParam autoTitleParam)
    {
        // Group slides and plain slides use different dialog titles.
        var title = autoTitleParam.IsGroup
            ? Strings.AddGroupTextSlide : Strings.AddTextSlide;

        return ShowAutoTitleDialog(autoTitleParam, title, true);
    }

    /// <summary>
    /// Requires that nothing is loading, the bridge selection is non-empty and the playlist is
    /// editable.
    /// </summary>
    public override bool CanDeleteClips() => !IsLoading && (Bridge.GetSelectedItems()?.Any() ?? false) && PlaylistType.CanEdit;

    private void GoToNextClip(bool initiatedByUser, PlaybackRateBehaviorMode playbackRateBehaviorMode = PlaybackRateBehaviorMode.AlwaysPlayForward, bool canCycleThroughItems = false,
                              bool? autoPlay = null)
    {
        var item = Bridge.GetAtNextItem(PlaybackItem);

        // Without cycling, a step that wraps to a lower Order is refused: when playing Order 5, a
        // bridge result of Order 1 leaves playback as it is. With no current item, or when the
        // bridge returns the same item, it proceeds.
        if (PlaybackItem is not null && !canCycleThroughItems && item != PlaybackItem && item?.Order < PlaybackItem.Order)
            return;

        PlayItemAndUpdateSelection(checkForReplay: false,
                                   playbackItem: item,
                                   playbackRateBehaviorMode: playbackRateBehaviorMode,
                                   initiatedByUser: initiatedByUser,
                                   autoPlay: autoPlay);
    }

    private void GoToPrevClip(bool initiatedByUser, PlaybackRateBehaviorMode playbackRateBehaviorMode = PlaybackRateBehaviorMode.AlwaysPlayForward, bool canCycleThroughItems = false,
                              bool? autoPlay = null)
    {
        var item = Bridge.GetAtPrevItem(PlaybackItem);

        // Mirror of GoToNextClip: without cycling, a step to a higher Order counts as a wrap and
        // is refused.
        if (PlaybackItem is not null && !canCycleThroughItems && item != PlaybackItem && item?.Order > PlaybackItem.Order)
            return;

        PlayItemAndUpdateSelection(checkForReplay: false,
                                   playbackItem: item,
                                   playbackRateBehaviorMode: playbackRateBehaviorMode,
                                   initiatedByUser: initiatedByUser,
                                   autoPlay: autoPlay);
    }

    protected override void OnClipArrangementChanged(CustomerClipOperation clipOperation)
    {
        bool shouldRefreshSequencer = false;

        switch (clipOperation.Action)
        {
            case CustomerClipOperation.OperationState.Added:
            {
                // Additions for other edits are ignored.
                if (clipOperation.EditId != EditId)
                    return;

                // Clips already present by TransientId are skipped so a repeated Added
                // notification does not create duplicate rows; the rest are cloned, keeping their
                // saved ids, before their rows are created.
                var newItems = clipOperation.Clips
                                            .Where(c => !Items.Any(r => r.GetModel().TransientId == c.TransientId))
                                            .Select(clip => RowFactory.Create((CustomerClipState)clip.Clone(false), this.Edit)
                                                                      .SetIsWatchedPercentSupported(IsOwnedByCurrentUser)).ToList();

                if (newItems.Any())
                {
                    // New rows get tag and segment info, group parents and overlays before the
                    // sequencer is re-arranged. Their sync jobs start on the thread pool.
                    ItemsSourceList.AddRange(newItems);
                    FillTagsInfo(newItems);
                    RefreshGroupParentsIfNeeded();
                    RegisterTextOverlays(newItems);
                    _ = Task.Run(() => SyncJobsRegistry.ScheduleSyncJobs(newItems.Select(CreateMediaSyncRequest)));
                    shouldRefreshSequencer = true;
                }
            }
            break;

            case CustomerClipOperation.OperationState.Removed:
            {
                // Removals are matched by clip id, without an edit check; unknown ids remove
                // nothing.
                var removedItems = Items.Where(x => clipOperation.ClipIds.Contains(x.GetModel().Data.CustomerClip.Id)).ToList();

                if (removedItems.Any())
                {
                    ItemsSourceList.RemoveMany(removedItems);
                    shouldRefreshSequencer = true;
                }
            }
            break;

            case CustomerClipOperation.OperationState.Reordered:
            {
                if (clipOperation.EditId != EditId)
                    return;

                // A reorder is applied only when it lists as many clips as this panel holds; a
                // count mismatch is ignored.
                if (Items.Count != clipOperation.Order.Count)
                    return;

                foreach (var item in Items)
                {
                    if (clipOperation.Order.TryGetValue(item.GetModel().Data.CustomerClip.Id, out var newOrder))
                    {
                        item.Order = (int)newOrder;
                    }
                    else
                    {
                        // Ids missing from the new order keep their old Order, and a warning is
                        // logged.
                        Logger.Warning(
                            $"Clip with id = {item.GetModel().Data.CustomerClip.Id} not found when reorder operation is processed");
                    }
                }
                RefreshGroupParentsIfNeeded();
                // Order is 1-based. When the proxy has no sort and an item's Order differs from
                // its index + 1 (for example Order 3 at index 0), the proxy list is rebuilt.
                if (!ItemsProxy.HasSort && ItemsProxy.Any(i => i.Order != ItemsProxy.IndexOf(i) + 1))
                {
                    ItemsProxy.BuildList();
                }

                // Each row announces its Order change only after all orders are set, so bindings
                // see the final order.
                Items.ForEach(item => item.RaiseOrderChanged());
                shouldRefreshSequencer = true;
            }
            break;
        }

        if (shouldRefreshSequencer)
        {
            // Any added, removed or reordered rows end in one filtered re-arrange.
            RefreshSequencerAfterFilters();
        }
    }

    protected override void ApplyClipChanges(CustomerClipRowBaseViewModel existingRow, CustomerClipState changedClip)
    {
        // Visibility is taken before the change, so a row entering or leaving the filter triggers
        // a re-arrange.
        var wasVisible = ItemsProxy.Contains(existingRow);
        base.ApplyClipChanges(existingRow, changedClip);
        FillTagsInfo(new[] { existingRow });
        // Group parents are refreshed only when the changed clip is a group.
        if (changedClip.Data?.CustomerClip?.IsGroup ?? false)
        {
            RefreshGroupParentsIfNeeded();
        }

        _bridge?.OnClipChanged(existingRow);
        RefreshSequencerFilteringForRow(existingRow, wasVisible);
    }

    protected override IExportCollector GetExportCollector()
    {
        // Export collects rows from the bridge, with the flag passed as false.
        return new TimelineExportCollector<CustomerClipRowBaseViewModel>(_bridge, false);
    }

    private bool IsPlayingCorrectClip()
    {
        return _playingClipId == PlaybackItem?.SyncId;
    }

    private void InternalUpdatePosition()
    {
        // The timeline is updated only when the player's clip is the one this panel plays, so a
        // late update for an earlier clip can't move the playhead.
        if (!IsPlayingCorrectClip())
        {
            return;
        }

        var incident = Bridge.GetIncidentForItem(PlaybackItem);

        if (incident == null)
        {
            // A playing group without an incident resets the playhead to 0; other items without an
            // incident leave it where it is.
            if (PlaybackItem?.IsGroup ?? false)
            {
                Timeline.SetPosition(0);
            }

            return;
        }

        // The playhead position comes from GetPositionForIncident. The incident is activated if
        // needed and marked as playing before the playhead is set.
        var position = GetPositionForIncident(incident);

        if (Timeline.ActivatedIncident != incident)
        {
            _bridge!.ActivateIncident(incident);
        }

        this.Timeline.SetPlayingClip(incident.Id);

        this.Timeline.SetPosition(position);

        // Follow-playhead scrolls the view to the playhead, except while the user is dragging it.
        if (IsFollowPlayheadActive && !IsPlayheadDragging)
        {
            this.Timeline.SkipToTarget();
        }
    }

    public void TryAutoPlay()
    {
        // Auto-play happens only when the player has no media. It loads the first clip by Order,
        // paused at its start.
        if (PlayerState.HasMedia)
        {
            return;
        }

        var item = Items.OrderBy(c => c.Order).FirstOrDefault();

        if (item is not null)
        {
            PlaybackItem = item;
            SelectedItem = item;
            CanSyncSelectionWithPlayback = true;
            PlayItem(playbackRateBehaviorMode: PlaybackRateBehaviorMode.AlwaysPlayForward, seekMode: new SeekToStart(false), initiatedByUser: true, autoPlay: false);
        }
    }

    public void PlayItemById(string clipId, bool autoplay)
    {
        var item = Items.FirstOrDefault(x => x.Id == clipId);
        // An unknown id does nothing.
        if (item == null) return;

        SelectedItem = item;
        // Auto-enabled when user explicitly selects a clip to include it in selection sync
        CanSyncSelectionWithPlayback = true;
        PlayItem(false, true, PlaybackRateBehaviorMode.AlwaysPlayForward, false, autoplay, item);
    }

    protected override void OnPlaybackSelection(CustomerClipRowBaseViewModel? item, bool initiatedByUser = false, bool forceSelection = false, bool? autoPlay = null)
    {
        base.OnPlaybackSelection(item, initiatedByUser, forceSelection, autoPlay);
        // After the base handling, the item is loaded from its start, playing unless autoPlay is
        // false.
        this.PlayItem(PlaybackRateBehaviorMode.AlwaysPlayForward, seekMode: new SeekToStart(autoPlay ?? true), initiatedByUser: initiatedByUser, autoPlay: autoPlay);
    }

    private void InitSequencerSearchPanel(
        IFilterOptionsProvider filterOptionsProvider,
        ISearchPanelFilterPresetRepository searchPanelFilterPresetRepository)
    {
        // The filters get two FilterApplied subscriptions. RefreshSequencerWhenApplied re-arranges
        // the bridge unless filtering is suspended, and the other adds the row-group column filter
        // to the proxy.
        InitSearchPanel(searchPanelFilterPresetRepository);

        SearchPanelFilterColumnProvider = new PlaylistViewSearchPanelFilterColumnProvider(
            () => GetSearchPanelColumns(_tagsInfoProvider),
            Filters,
            filterOptionsProvider,
            () => Edit);

        RefreshSequencerWhenApplied(Filters);
        Disposables.Add(
            Observable.FromEventPattern(
                    h => Filters.FilterApplied += h,
                    h => Filters.FilterApplied -= h)
                .Subscribe(_ => ApplySequencerColumnFilterIncludingRowGroups()));
    }

    private void ApplySequencerColumnFilterIncludingRowGroups()
    {
        // A null filter means there is nothing to add. Otherwise it is stored in the proxy filter
        // under the filter collection as key, replacing any earlier entry.
        var filter = SequencerSearchFilterSupport.GetColumnFilterIncludingRowGroups(Filters);
        if (filter == null)
        {
            return;
        }

        ItemsProxy.Filter!.AddOrUpdate(Filters, filter);
    }

    protected override Func<CustomerClipRowBaseViewModel, bool> GetFilter()
    {
        // Search text is matched against the playlist columns loaded for the current edit.
        return SequencerSearchFilterSupport.CreateSearchTextFilter(
            FilterText,
            PlaylistColumns,
            InfrastructureBroker.Container);
    }

    private void LoadPlaylistColumnsForSearchPanel(IDictionary<string, string> configurationData)
    {
        // Columns depend on the user, the edit type and the clips' configuration data.
        PlaylistColumns = PlaylistViewsProvider
            .GetView(User, Edit.Data.EditType, configurationData)
            .Columns;
    }

    protected override void ApplySearchText()
    {
        // Search-text changes re-arrange the bridge unless a metadata batch is running.
        base.ApplySearchText();
        if (!_suspendFiltering)
        {
            RefreshSequencerAfterFilters();
        }
    }

    private void RefreshSequencerWhenApplied(FilterViewModelCollection filters)
    {
        Disposables.Add(
            Observable.FromEventPattern(
                    h => filters.FilterApplied += h,
                    h => filters.FilterApplied -= h)
                .Where(_ => !_suspendFiltering)
                .Subscribe(_ => RefreshSequencerAfterFilters()));
    }

    private void RefreshSequencerAfterFilters()
    {
        // Re-arranging is skipped while filtering is suspended, before a bridge exists, or during
        // loading, since LoadContent does its own arrange. The task is not awaited.
        if (_suspendFiltering || _bridge == null || IsLoading)
        {
            return;
        }

        _ = ArrangeAfterFiltersAsync();
    }

    private async Task ArrangeAfterFiltersAsync()
    {
        // Rebuilds the bridge from the current proxy in order: clear, init, arrange, then
        // recompute the duration.
        _bridge!.Clear();
        await Bridge.Init(ItemsProxy, this.Timeline);
        await Bridge.Arrange();
        SetDurationByRowDuration();
    }

    protected override Task UpdateBridgeAfterRowsAdded(CustomerClipRowBaseViewModel[] rows)
    {
        // A new group changes the pack structure, so a full re-arrange replaces the base's update.
        return rows.Any(row => row.IsGroup)
            ? ArrangeAfterFiltersAsync()
            : base.UpdateBridgeAfterRowsAdded(rows);
    }

    private void NotifySequencerIfFiltersActive()
    {
        if (_suspendFiltering)
        {
            return;
        }

        // Filters are reapplied and the bridge re-arranged only when a column filter is active or
        // the search text is not blank.
        if (HasActiveColumnFilters || !string.IsNullOrWhiteSpace(FilterText))
        {
            DoFilter();
            RefreshSequencerAfterFilters();
        }
    }

    private void InvalidateClipRowMetadataCallbacks()
    {
        _clipRowMetadataGeneration++;
    }

    private void RefreshClipRowMetadataAfterPopulate()
    {
        // Filtering stays suspended for the whole batch and is restored in finally, even if
        // filling throws.
        _suspendFiltering = true;
        try
        {
            FillTagsInfo(Items);
            EnsureBulkTextOverlayUserTagCategoryColumns(Items, _tagsInfoProvider);
            RefreshGroupParentsIfNeeded();
			// The bridge is not notified here because LoadContent notifies it after arranging.
			RefreshSegmentColumnData(notifySequencerBridge: false);
		}
        finally
        {
            _suspendFiltering = false;
        }
    }

    private void RefreshGroupParentsIfNeeded()
    {
        if (Items.Any(i => i.IsGroup))
        {
            RefreshGroupParents();
        }
    }

    private void FillTagsInfo(IEnumerable<CustomerClipRowBaseViewModel> clips)
    {
        foreach (var clip in clips)
        {
            // Each clip gets tag info from the provider and segment info from the current edit.
            clip.FillTagInfo(_tagsInfoProvider);
            clip.FillSegmentInfo(Edit);
        }
    }

    private void RefreshSegmentColumnData(bool notifySequencerBridge = true)
    {
        // Segment filter values are refreshed only when TrySetEdit reports success.
        if (SegmentFilterColumnSupport.TrySetEdit(Filters, Edit))
        {
            GetOrCreateSegmentFilter().UpdateValues();
        }

        // Every row is re-checked against the filters on the UI thread, and then the bridge is
        // notified if asked.
        RunOnUiThreadForCurrentLoad(() =>
        {
            foreach (var item in Items)
            {
                ItemsProxy.CheckItemForFiltering(item);
            }

            if (notifySequencerBridge)
            {
                NotifySequencerIfFiltersActive();
            }
        });
    }

    private SegmentFilterViewModel GetOrCreateSegmentFilter()
	{
		return SegmentFilterColumnSupport.GetOrCreateSegmentFilter(Filters);
	}

    private void RunOnUiThreadForCurrentLoad(Action action)
    {
        // On the UI thread the action runs at once. Otherwise it is queued and dropped if a new
        // load started in the meantime, which the generation comparison detects.
        var generation = _clipRowMetadataGeneration;
        if (Dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (generation == _clipRowMetadataGeneration)
                {
                    action();
                }
            });
        }
    }

    private void RefreshSequencerFilteringForRow(CustomerClipRowBaseViewModel row, bool wasVisible)
    {
        // Re-arranges only if the row's visibility flipped; a row that stays visible or hidden
        // needs no re-arrange.
        ItemsProxy.CheckItemForFiltering(row);
        if (wasVisible != ItemsProxy.Contains(row))
        {
            RefreshSequencerAfterFilters();
        }
    }

    protected override void RefreshGroupParents()
    {
        AssignGroupParents();
    }

    protected override void AddRowInternal(CustomerClipRowBaseViewModel row)
    {
        // Rows added one at a time get only tag and segment info here.
        FillTagsInfo(new[] { row });
    }

    protected override void OnClipEventTagsChanged(ITaggableContent taggableContent)
    {
        base.OnClipEventTagsChanged(taggableContent);

        // Tag info and overlay columns are updated even while loading; filtering waits until
        // loading is over.
        if (taggableContent is CustomerClipRowBaseViewModel clip)
        {
            FillTagsInfo(new[] { clip });
            EnsureBulkTextOverlayUserTagCategoryColumns(new[] { clip }, _tagsInfoProvider);
        }

        if (IsLoading)
        {
            return;
        }

        // Filtering runs on the UI thread for the current load. A clip row is re-filtered, and the
        // bridge is re-arranged if its visibility changes.
        RunOnUiThreadForCurrentLoad(() =>
        {
            if (taggableContent is CustomerClipRowBaseViewModel clip)
            {
                var wasVisible = ItemsProxy.Contains(clip);
                RefreshSequencerFilteringForRow(clip, wasVisible);
                return;
            }

            ItemsProxy.CheckItemForFiltering(taggableContent as CustomerClipRowBaseViewModel);
        });
    }

    /// <summary>The app's info bubbles, shown next to the shot chart expander.</summary>
    public Pelberia.Editor.ViewModel.Dialogs.IInfoBubbleProvider InfoBubbleProvider => AppBroker.InfoBubbleProvider;
}
