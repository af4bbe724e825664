/*
 * Builds the timeline panel for one playlist type. Most dependencies go straight to the base
 * class, and the services only this panel uses are kept in fields. After that, the constructor
 * sets up the timeline search panel, the timeline itself, the shot chart, playback-position
 * tracking, the separate clip-cutting undo history, the panel's commands and the side pane's
 * layout. Order matters in two places: the tags info provider must be stored before the search
 * panel is built, and the clip-cutting history must exist before the undo and redo commands bind
 * to it. The bridge, the position updater and the history all join Disposables, so they are
 * released when the panel is.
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
using Pelberia.Editor.ViewModel.Services.Sacs;
using Pelberia.Editor.ViewModel.Timeline;
using Pelberia.Editor.Infrastructure.Services.Content;
using Pelberia.Editor.Services.Sport;
using Pelberia.Client.History;
using ModifierKeys = Pelberia.Client.Skia.Services.ModifierKeys;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Panels;

public sealed partial class TimelinePanelViewModel
{
    /// <summary>
    /// Takes the same arguments as the base class plus the timeline-only services listed after it.
    /// Only the first group is forwarded to base; the rest are used or stored below.
    /// </summary>
    public TimelinePanelViewModel(PlaylistType playlistType,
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
                                  IMessagingService messagingService,
                                  IFilterOptionsProviderFactory filterOptionsProviderFactory,
                                  ISearchPanelFilterPresetRepository searchPanelFilterPresetRepository,
                                  IFilterPopupService filterPopupService,
                                  ITagsInfoProvider tagsInfoProvider,
                                  IMediaControlStateProvider mediaControlState,
                                  ISacsRepository sacsRepository,
                                  ITimelineSourceEditPerspectivesProvider timelinePerspectivesProvider,
                                  ILiveVideoService liveVideoService,
                                  ISportsContentContext sportsContentContext) : base(playlistType,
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
        // These services are stored without a null check, unlike the tags info provider below, so
        // a null here shows up only when the field is first used.
        _mediaControlState = mediaControlState;
        _sacsRepository = sacsRepository;
        _schedulerProvider = schedulerProvider;
        _timelinePerspectivesProvider = timelinePerspectivesProvider;
        _liveVideoService = liveVideoService;
        _sportsContentContext = sportsContentContext;
        // Checked right away because the search panel set up on the next line captures it.
        _tagsInfoProvider = tagsInfoProvider ?? throw new ArgumentNullException(nameof(tagsInfoProvider));
        // The search panel takes its filter options from the provider for the Timeline
        // presentation view, so it offers the timeline's filters rather than another view's. It
        // also takes the saved filter presets and the popup service.
        InitTimelineSearchPanel(
            filterOptionsProviderFactory.ForView(PresentationViewType.Timeline),
            searchPanelFilterPresetRepository,
            filterPopupService);

        // The timeline starts in its loading state. Nothing in this constructor clears that flag.
        Timeline = new TimelineViewModel(schedulerProvider)
        {
            IsLoading = true
        };
        // The edit's timeline opens fitted to the view's width.
        Timeline.Timing.ScaleMode = ScaleMode.AutoScale;

        // The injected shot chart is kept as the panel's own, and the settings below are applied
        // to that same instance.
        ShotChart = shotChart;
        // The shot chart is put in Play mode when the panel is built.
        shotChart.Mode = ShotChartMode.Play;
        // The chart's sport is the current user's default sport, converted to the shot chart's own
        // sport type. It is read once here, so a later change to the default sport does not reach
        // this chart through this line.
        shotChart.Sport = contextBroker.UserContext.Current.DefaultSport.ToShotChartSport();
        // The bridge's lifetime is bound to Disposables, so it is released with this panel.
        new TimelineBaseShotChartBridge(this, shotChart, shotChartAdapterFactory).DisposeWith(Disposables);

        // IsPlayingActiveEdit is passed as a lambda, so the updater reads its current value each
        // time it checks, not the value at construction. InternalUpdatePosition is the callback
        // the updater uses to move the panel's position.
        _seekingAwarePositionUpdater = new SeekingAwarePositionUpdater(EventManager, () => IsPlayingActiveEdit, InternalUpdatePosition);
        // Adding the updater to Disposables ends its event subscriptions together with the panel.
        Disposables.Add(_seekingAwarePositionUpdater);

        // Clip cutting on the timeline keeps its own undo history, apart from the edit's.
        _clipCuttingHistory = new MultilevelHistory(schedulerProvider.MainThread).DisposeWith(Disposables);
        // The method group _clipCuttingHistory.Undo binds to the history object that exists at
        // this point, which is why the history is created on the line above. Whether the command
        // can run is read from the history's CanUndo.
        ClipCuttingHistoryUndoCommand = MvvmManager.CreateCommand(_clipCuttingHistory.Undo, () => _clipCuttingHistory.CanUndo);
        // Redo mirrors Undo and is enabled only while the clip-cutting history reports CanRedo.
        ClipCuttingHistoryRedoCommand = MvvmManager.CreateCommand(_clipCuttingHistory.Redo, () => _clipCuttingHistory.CanRedo);

        // Adding a segment is enabled only while CanTimelineHaveSegments returns true for this
        // timeline.
        AddNewSegmentCommand = MvvmManager.CreateCommand(DoAddNewSegment, CanTimelineHaveSegments);
        // Adding a bookmark runs asynchronously and is enabled only while CanTimelineHaveBookmarks
        // returns true.
        AddNewBookmarkCommand = new AsyncCommand(DoAddNewBookmarkAsync, CanTimelineHaveBookmarks);

        // Editing the auto title is enabled only when CanEditAutoTitle returns true.
        EditAutoTitleCommand = new AsyncCommand(DoEditAutoTitle, CanEditAutoTitle);
        // Both properties hold the same command instance, so running or re-evaluating either one
        // acts on the other as well.
        SelectionEditCommand = EditAutoTitleCommand;

        // This panel gets its own layout options instead of shared ones. The side pane starts
        // collapsed, with a width of 300.
        LayoutOptions = new LocalLayoutOptionsViewModel
        {
            PaneWidth = new CommonGridLength(300, false),
            IsPaneExpanded = false,
        };
    }
}
