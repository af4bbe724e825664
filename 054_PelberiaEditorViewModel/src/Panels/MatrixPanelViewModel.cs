/*
 * Loads an edit's clips into rows, hands them to a timeline-content bridge that arranges them into
 * a matrix grid, and keeps that grid in step with search-panel filters, tag changes and batched
 * clip add/delete notifications. The constructor wires the filters, the segment-filter rebinding,
 * the grid and the CSV export command. InitViewModel then runs Init, LoadContent, attaches the
 * grid's event handlers and finally subscribes to clip arrangement changes. Two pieces of shared
 * state guard the flow: _suspendFiltering keeps bulk updates from forwarding each filter change,
 * and _clipRowMetadataGeneration drops UI callbacks queued by an earlier load. The panel is
 * read-only for clips, while selections can be copied, dragged, cued, exported or opened as a
 * transient edit.
 */
using DynamicData;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using Serilog;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Matrix;
using Pelberia.Editor.ViewModel.Panels.Rows;
using Pelberia.Editor.ViewModel.Panels.Rows.Filters;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.Export;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.Services.SearchPanelFilters;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;
using LanvaLix.Editor;
using System;
using System.Collections;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelberia.Client;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Data;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Services;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Panels
{
    /// <summary>
    /// Matrix view of an edit, built on the shared timeline-content base with MatrixViewModel as
    /// the grid and CustomerClipSelectionViewModel as the bridge's selection type.
    /// </summary>
    public class MatrixPanelViewModel :
        TimelineContentViewModelBase<MatrixViewModel, CustomerClipSelectionViewModel>
    {
        /// <summary>
        /// Edit ids whose Add operations OnClipsArrangementChanged accepts; by default only this
        /// panel's own edit, and virtual so a derived panel can return more.
        /// </summary>
        protected virtual string[] InputEditIds => new[] {EditId};

        /// <summary>
        /// Handed to the grid in the constructor as EmptyText, NoDataText and NoMatchingDataText;
        /// UpdateFilterState keeps the grid's IsFilterActive current for choosing between them.
        /// </summary>
        private const string NoTagsEmptyText = "This Edit has no clips containing tags. Please begin tagging clips in the Edit in order to use the Matrix view.";
        private const string NoMatchingDataEmptyText = "No matching data";
        private const string NoDataEmptyText = "No data";

        /// <summary>
        /// Not readonly because LoadContent creates it on the first load and reuses it, cleared, on
        /// later loads; it is null until then, which is why the filter and tag handlers call it
        /// with ?.
        /// </summary>
        private ITimelineContentBridge<CustomerClipSelectionViewModel> _bridge;
        /// <summary>
        /// Tells InitViewModel whether the edit can have custom perspectives and builds the
        /// perspective provider in LoadContent.
        /// </summary>
        private readonly IMatrixPerspectiveProviderFactory _matrixPerspectiveProviderFactory;
        /// <summary>
        /// Supplies VendorRoot, the base of the CSV export folder.
        /// </summary>
        private readonly IStorageLocator _storageLocator;
        private readonly ITagsInfoProvider _tagsInfoProvider;

        /// <summary>Incremented when filter / clip source is replaced; stale metadata callbacks are ignored.</summary>
        private int _clipRowMetadataGeneration;

        /// <summary>When true, filter changes are not forwarded to the Matrix bridge.</summary>
        private bool _suspendFiltering;

        public ISearchPanelFilterColumnProvider SearchPanelFilterColumnProvider { get; private set; }
        public ICommand ExportMatrixCsvCommand { get; }
        public override PresentationViewType ViewType => PresentationViewType.Matrix;

        public override ITimelineContentBridge<CustomerClipSelectionViewModel> Bridge => _bridge;

        public override bool HasSelection => Timeline != null && Timeline.SelectedIncidents.Any();

        public MatrixPanelViewModel(
            PlaylistType playlistType,
            PanelPlacement placement,
            AppBroker appBroker,
            InfrastructureBroker infrastructureBroker,
            DataBroker dataBroker,
            ContextBroker contextBroker,
            Editor.Infrastructure.Interfaces.ISyncJobsRegistry syncJobsRegistry,
            Editor.Services.Sports.ISportsContentAdapterFactory sportsContentAdapterFactory,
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
            IMatrixPerspectiveProviderFactory matrixPerspectiveProviderFactory,
            IStorageLocator storageLocator,
            IAutoTitleService autoTitleService,
            IJobProgressManager jobProgressManager,
            IMessagingService messagingService,
            IFilterOptionsProviderFactory filterOptionsProviderFactory,
            ISearchPanelFilterPresetRepository searchPanelFilterPresetRepository,
            ITagsInfoProvider tagsInfoProvider)
            : base(playlistType, placement, appBroker, infrastructureBroker, dataBroker,
                contextBroker, syncJobsRegistry, sportsContentAdapterFactory, busy, rowFactory, playerState, mediaPlayerCurrentItem,
                schedulerProvider, contentHelper, liveCaptureStateService, bulkTextOverlayService,
                textOverlayCanvasSaver, autoSavedEditRegistry, taggingCommander, editRelatedDataHelper,
                statsReportingService, fileSystemHelper, timelineAbstractFactory, condensePlayback, autoTitleService, jobProgressManager,
                messagingService)
        {
            // The fields are assigned before InitSearchPanel and the column provider are set up
            // below.
            _matrixPerspectiveProviderFactory = matrixPerspectiveProviderFactory;
            _storageLocator = storageLocator;
            // Required: the rows' tag info and the search-panel columns both read it, so a null is
            // rejected here with ArgumentNullException.
            _tagsInfoProvider = tagsInfoProvider ?? throw new ArgumentNullException(nameof(tagsInfoProvider));

            // Set up PlaylistView filters first so the provider's Filters property is initialized
            // before SearchPanelFilterColumnProvider is created.
            InitSearchPanel(searchPanelFilterPresetRepository);

            // Columns and the edit are passed as delegates, so the provider reads them when it
            // needs them and sees later changes to Edit and the tags info.
            SearchPanelFilterColumnProvider = new PlaylistViewSearchPanelFilterColumnProvider(
                () => GetSearchPanelColumns(_tagsInfoProvider),
                Filters,
                filterOptionsProviderFactory.ForView(ViewType),
                () => Edit);

            // Turns the FilterApplied event into an observable; events raised while
            // _suspendFiltering is set are dropped so bulk updates don't notify the bridge once
            // per change. The subscription ends when Disposables is disposed.
            Disposables.Add(Observable.FromEventPattern(
                    h => Filters.FilterApplied += h,
                    h => Filters.FilterApplied -= h)
                .Where(_ => !_suspendFiltering)
                .Subscribe(_ => OnMatrixSearchFiltersApplied()));

            // WhenAnyValue emits the current Edit on subscription and again on every change; when
            // TrySetEdit returns false the segment filter is left as it is.
            this.WhenAnyValue(x => x.Edit)
                .Subscribe(edit =>
                {
                    // Rebinds SegmentFilter to the Matrix edit — GetOrCreateSegmentFilter() reads `Edit`;
                    // without this, WhenFiltering uses a stale edit and filtering is a no-op.
                    if (!SegmentFilterColumnSupport.TrySetEdit(Filters, edit))
                        return;

                    // Suspending around UpdateValues drops any FilterApplied events it raises; the
                    // check below then sends at most one notification, and only when the segment
                    // filter is actually applied.
                    _suspendFiltering = true;
                    GetOrCreateSegmentFilter().UpdateValues();
                    _suspendFiltering = false;
                    if (GetOrCreateSegmentFilter().IsFilterApplied)
                        OnMatrixSearchFiltersApplied();
                })
                .DisposeWith(Disposables);

            // The grid starts in the loading state; OnIsLoadingChanged keeps its IsLoading in step
            // with the panel afterwards.
            Timeline = new MatrixViewModel(schedulerProvider)
            {
                IsLoading = true,
                EmptyText = NoTagsEmptyText,
                NoDataText = NoDataEmptyText,
                NoMatchingDataText = NoMatchingDataEmptyText
            };

            // Runs DoExportMatrixCsv asynchronously and is disposed with the panel.
            ExportMatrixCsvCommand = ReactiveCommand.CreateFromTask(DoExportMatrixCsv).DisposeWith(Disposables);

            // The provider's event-loop scheduler; batched clip arrangement changes and event-tag
            // changes are both posted to it before reaching the bridge.
            _bridgeScheduler = schedulerProvider.EventLoopSchedulerInstance;
        }

        /// <summary>
        /// Resolves the target folder and name first; on failure a message box shows the error and
        /// nothing is exported. Otherwise the export dialog is shown without being awaited, with
        /// its failures only logged, while Export is awaited with the folder, file name and the
        /// grid.
        /// </summary>
        private async Task DoExportMatrixCsv()
        {
            var (folderPath, fileName, errorMessage) = GetMatrixExportPathAndFileName();
            if (errorMessage != null)
            {
                await DialogService.MessageBoxAsync("Cannot Export to CSV", errorMessage);
                return;
            }
            
            var exportViewModel = new ExportMatrixCsvDialogViewModel(InfrastructureBroker, AppBroker, JobProgressManager, FileSystemHelper);
            DialogService.NavigateToAsync(exportViewModel).Forget(e => Log.Error(e, "Export to CSV failed"));

            await exportViewModel.Export(folderPath, fileName, Timeline);
        }

        /// <summary>
        /// Returns either (folder, file name, null) or (null, null, message). The folder is
        /// VendorRoot/&lt;user name&gt;/Matrix, the file is the edit title plus ".csv", sanitized
        /// if needed and made unique within that folder.
        /// </summary>
        private  (string? folderPath, string? fileName, string? errorMessage) GetMatrixExportPathAndFileName()
        {
            // Spaces are stripped from the user name for the folder: " Jo Ann " trims to "Jo Ann"
            // and becomes "JoAnn".
            var userName = User.Current.UserName.Trim().Replace(" ", "");

            var outputFolder = Path.Combine(_storageLocator.VendorRoot, userName, "Matrix");

            // Only the folder creation is guarded; a failure here is logged and turned into the
            // message DoExportMatrixCsv shows.
            try
            {
                if (!FileSystemHelper.DirectoryExists(outputFolder))
                {
                    FileSystemHelper.DirectoryEnsureExists(outputFolder);
                }
            }
            catch (Exception e)
            {
                Log.Logger.Warning(e, "Unable to create {ExportFolderName} user storage folder", "Matrix");
                return (null, null, "Unable to create folder Matrix for export");
            }
            
            var fileName = EditTitle + ".csv";

            // When the folder and name don't form a valid path, the name is passed through
            // GetValidFileName before the uniqueness step.
            if (!FileSystemHelper.IsValidFolderPath(outputFolder, fileName).valid)
            {
                fileName = FileSystemHelper.GetValidFileName(fileName);
            }

            // GetUniqueFileName picks a name not yet used in the folder; Path.GetFileName keeps
            // only the name part because the folder is returned separately.
            var outputFileName = FileSystemHelper.GetUniqueFileName(outputFolder, fileName);
            var outputFileNameWithoutWorkingDirectory = Path.GetFileName(outputFileName);

            return (outputFolder, outputFileNameWithoutWorkingDirectory, null);
        }

        /// <summary>
        /// Set once in InitViewModel from the perspective factory for the loaded Edit; LoadContent
        /// only builds Perspectives when it is true, so it must be set before LoadContent runs.
        /// </summary>
        private bool _hasCustomPerspectives;
        public bool HasCustomPerspectives
        {
            get => _hasCustomPerspectives;
            private set => this.RaiseAndSetIfChanged(ref _hasCustomPerspectives, value);
        }

        /// <summary>
        /// Starts as the Empty instance rather than null and is replaced by LoadContent when the
        /// edit has custom perspectives.
        /// </summary>
        private MatrixPerspectivesViewModel _perspectives = MatrixPerspectivesViewModel.Empty;
        public MatrixPerspectivesViewModel Perspectives
        {
            get => _perspectives;
            set => this.RaiseAndSetIfChanged(ref _perspectives, value);
        }

        private readonly IScheduler _bridgeScheduler;
        /// <summary>
        /// Receives every batch of partitions after OnClipsArrangementChanged has applied it to the
        /// rows and the bridge, including partitions it ignored.
        /// </summary>
        internal Subject<IEnumerable<CustomerClipOperationsPartition>> ClipArrangementsAggregated = new();

        /// <summary>
        /// Order matters: Init comes first because the following lines read Edit,
        /// HasCustomPerspectives must be set before LoadContent reads it, and the grid handlers and
        /// post-load subscriptions are only attached after a load that was not cancelled. With
        /// ConfigureAwait(false) the rest may continue off the UI thread.
        /// </summary>
        public async Task InitViewModel(CustomerEditState edit, IEnumerable<CustomerClipState> clips = default, CancellationToken cancellation = default)
        {
            await Init(edit).ConfigureAwait(false);
            HasCustomPerspectives = _matrixPerspectiveProviderFactory.GetCanHaveCustomPerspectives(Edit);
            await LoadContent(clips, cancellation);

            cancellation.ThrowIfCancellationRequested();

            Timeline.SelectionChanged += OnSelectionChanged;
            Timeline.IncidentActivated += OnTimelineIncidentActivated;
            Timeline.RowActivated += OnTimelineRowActivated;
            Timeline.ColumnActivated += OnTimelineColumnActivated;
            Timeline.SortByColumnValuesToggled += OnTimelineSortByColumnValuesToggled;

            InitSubscriptionsAfterLoad();
        }

        /// <summary>
        /// Clip arrangement changes are buffered in 300 ms windows, empty windows are skipped, and
        /// each buffer is grouped by Partition and handled on the bridge scheduler, unless the
        /// panel has been disposed. For example, five clip-added events within 300 ms reach
        /// OnClipsArrangementChanged as one call.
        /// </summary>
        protected override void InitSubscriptionsAfterLoad()
        {
            base.InitSubscriptionsAfterLoad();

            Disposables.Add(DataAggregator.ClipArrangementChanges
                    .Buffer(TimeSpan.FromMilliseconds(300))
                    .Where(buff => buff.Any())
                    .Select(buff => buff.Partition())
                    .ObserveOn(_bridgeScheduler)
                    .Where(_ => !Disposables.IsDisposed)
                    .SubscribeSafe(OnClipsArrangementChanged)
            );
        }

        /// <summary>
        /// A transient playlist with no clips given has nothing to load and returns at once.
        /// Bumping the generation first drops UI callbacks queued by a previous load, and IsLoading
        /// is set and reset through the dispatcher, with the reset in finally so it clears even
        /// when loading fails or is cancelled.
        /// </summary>
        public override async Task LoadContent(IEnumerable<CustomerClipState> clips = null, CancellationToken cancellation = default)
        {
            if (PlaylistType.IsTransient && clips == null)
                return;

            InvalidateClipRowMetadataCallbacks();

            Dispatcher.BeginInvoke(() => { IsLoading = true; });
            try
            {
                clips = await GetClipsOrDefault(clips, cancellation);

                // The search-panel columns come from configuration data taken from the loaded
                // clips, so they follow the content actually loaded.
                LoadPlaylistColumnsForSearchPanel(ContentPanelBaseViewModel.GetConfigurationDataFromClips(clips));

                // Binds the segment filter to the loaded Edit before rows are built; the result is
                // not needed here.
                SegmentFilterColumnSupport.TrySetEdit(Filters, Edit);

                // Populating rows, filling tag info and refreshing the segment column can all
                // raise filter changes; the flag suppresses them, and finally restores it even if
                // one of these throws.
                _suspendFiltering = true;
                try
                {
                    // As the other panels do: the proxy the bridge reads holds the new rows once
                    // notifications resume here, not when the main thread rebuilds it later.
                    using (ItemsProxy.SuspendNotifications())
                    {
                        PopulateClips(Edit, clips);
                    }
                    // Runs after PopulateClips because it walks Items, which now holds the new
                    // rows.
                    FillTagsInfo(Items);
                    // The bridge isn't initialised for this load yet, so no notification is sent
                    // here; NotifyMatrixBridgeIfSearchFiltersActive sends one at the end. If this
                    // runs off the UI thread, the per-row filter check is queued for the UI
                    // thread.
                    RefreshSegmentColumnData(notifyMatrixBridge: false);
                }
                finally
                {
                    _suspendFiltering = false;
                }

                // One bridge per panel, created for the Matrix view type on the first load; later
                // loads clear and reuse it.
                if (_bridge == null)
                {
                    _bridge = await TimelineAbstractFactory.Create<CustomerClipSelectionViewModel>(Edit,
                        PresentationViewType.Matrix);
                }
                else
                {
                    _bridge.Clear();
                }

                // The bridge is cast with as, so a bridge without perspective support yields null
                // here. The provider uses the edit type, sport id and the first row's GameRef,
                // which is null when no row has one.
                if (HasCustomPerspectives)
                {
                    Perspectives = new MatrixPerspectivesViewModel(
                        _bridge as IMatrixBridgeWithPerspectives,
                        _matrixPerspectiveProviderFactory.Create(Edit.Data.EditType.Value, Edit.Data.Sport.Id,
                            Items.Where(c => c.GameRef != null).Select(c => c.GameRef).FirstOrDefault()));
                }

                // The rows are already in the proxy when Init reads it; Arrange then lays out the
                // grid with the caller's cancellation token.
                await _bridge.Init(ItemsProxy, Timeline);

                await _bridge.Arrange(cancellation, true);

                // After arranging, the grid's filter flag is synced and, if any filter is active,
                // the bridge gets one FilterApplied so the new layout respects it.
                UpdateFilterState();
                NotifyMatrixBridgeIfSearchFiltersActive();
            }
            finally
            {
                Dispatcher.BeginInvoke(() => { IsLoading = false; });
            }
        }

        /// <summary>
        /// The view is chosen by user, edit type and the clips' configuration data; only its column
        /// set is kept, for the search panel.
        /// </summary>
        private void LoadPlaylistColumnsForSearchPanel(IDictionary<string, string> configurationData)
        {
            var view = PlaylistViewsProvider.GetView(User, Edit.Data.EditType, configurationData);
            PlaylistColumns = view.Columns;
        }

        /// <summary>
        /// The base applies the text first; the bridge is told afterwards unless a bulk update is
        /// running.
        /// </summary>
        protected override void ApplySearchText()
        {
            base.ApplySearchText();
            if (!_suspendFiltering)
                OnMatrixSearchFiltersApplied();
        }

        /// <summary>
        /// Always refreshes the grid's filter flag; the bridge call is skipped until the bridge
        /// exists and carries AppliedTimelineFilters.Empty rather than the search panel's own
        /// filters.
        /// </summary>
        private void OnMatrixSearchFiltersApplied()
        {
            UpdateFilterState();
            _bridge?.FilterApplied(AppliedTimelineFilters.Empty);
        }

        /// <summary>
        /// True when a column filter is active or the search text has non-whitespace characters;
        /// text of only spaces counts as no filter.
        /// </summary>
        private bool IsAnyFilterActive => HasActiveColumnFilters || !string.IsNullOrWhiteSpace(FilterText);

        /// <summary>
        /// Keeps <see cref="MatrixViewModel.IsFilterActive"/> in sync with
        /// the current filter state so the empty-state text and suppression logic
        /// stay correct after every filter change.
        /// </summary>
        private void UpdateFilterState()
        {
            // Does nothing while Timeline is not a MatrixViewModel, including when it is null.
            if (Timeline is not MatrixViewModel matrix)
                return;

            matrix.IsFilterActive = IsAnyFilterActive;
        }

        /// <summary>
        /// Sends nothing while suspended or when no filter is active, so an unfiltered load costs
        /// no extra bridge call.
        /// </summary>
        private void NotifyMatrixBridgeIfSearchFiltersActive()
        {
            if (_suspendFiltering)
                return;

            if (IsAnyFilterActive)
                OnMatrixSearchFiltersApplied();
        }

        /// <summary>
        /// Creates the segment filter in Filters on first use and returns the same one afterwards.
        /// </summary>
        private SegmentFilterViewModel GetOrCreateSegmentFilter() =>
            SegmentFilterColumnSupport.GetOrCreateSegmentFilter(Filters);

        /// <summary>
        /// Any callback queued by RunOnUiThreadForCurrentLoad with an older value is skipped once
        /// this increments.
        /// </summary>
        private void InvalidateClipRowMetadataCallbacks() =>
            _clipRowMetadataGeneration++;

        /// <summary>
        /// Each row gets tag info from the provider and segment info from the loaded Edit; used for
        /// the whole list on load and for a single row when its tags change.
        /// </summary>
        private void FillTagsInfo(IEnumerable<CustomerClipRowBaseViewModel> clips)
        {
            foreach (var clipRowViewModel in clips)
            {
                clipRowViewModel.FillTagInfo(_tagsInfoProvider);
                // Match <see cref="ClipListPanelViewModel.FillSegmentInfo"/> — use the loaded Edit, not
                // PlaylistEdit (often unset on Matrix), or <see cref="GetSegmentEditContext"/> never resolves.
                clipRowViewModel.FillSegmentInfo(Edit);
            }
        }

        /// <summary>
        /// Returns early when the segment filter can't be bound to Edit. Otherwise its values are
        /// refreshed, then every row's filter membership is re-checked on the UI thread, optionally
        /// followed by one bridge notification.
        /// </summary>
        private void RefreshSegmentColumnData(bool notifyMatrixBridge = true)
        {
            if (!SegmentFilterColumnSupport.TrySetEdit(Filters, Edit))
                return;

            GetOrCreateSegmentFilter().UpdateValues();
            RunOnUiThreadForCurrentLoad(() =>
            {
                foreach (var clip in Items)
                    ItemsProxy.CheckItemForFiltering(clip);

                if (notifyMatrixBridge)
                    NotifyMatrixBridgeIfSearchFiltersActive();
            });
        }

        /// <summary>Runs <paramref name="action"/> on the UI thread only if <see cref="_clipRowMetadataGeneration"/> still matches.</summary>
        private void RunOnUiThreadForCurrentLoad(Action action)
        {
            // The generation is captured before deciding: on the UI thread the action runs at
            // once; otherwise it is queued and skipped if a load started meanwhile. Example:
            // captured 3, LoadContent bumps it to 4, the queued action sees 4 and does nothing.
            var generation = _clipRowMetadataGeneration;
            if (Dispatcher.CheckAccess())
            {
                action();
                return;
            }

            Dispatcher.BeginInvoke(() =>
            {
                if (generation == _clipRowMetadataGeneration)
                    action();
            });
        }

        /// <summary>
        /// Tag info is refreshed even while loading, but the filter re-check waits for the load to
        /// finish. A clip row whose visibility flips, e.g. a new tag makes it match the filter, so
        /// it was hidden and is now shown, triggers one bridge notification.
        /// </summary>
        protected override void OnClipEventTagsChanged(ITaggableContent taggableContent)
        {
            base.OnClipEventTagsChanged(taggableContent);

            if (taggableContent is CustomerClipRowBaseViewModel clipRow)
            {
                FillTagsInfo(new[] { clipRow }); //update tags info, add event to Matrix View data
            }

            // Scanned/live playlists can fire tagging updates before Matrix LoadContent finishes; skip any extra UI churn.
            if (IsLoading)
                return;

            RunOnUiThreadForCurrentLoad(() =>
            {
                var wasVisible = taggableContent is CustomerClipRowBaseViewModel r && ItemsProxy.Contains(r);
                ItemsProxy.CheckItemForFiltering(taggableContent as CustomerClipRowBaseViewModel);
                if (taggableContent is CustomerClipRowBaseViewModel exportRow &&
                    wasVisible != ItemsProxy.Contains(exportRow))
                    OnMatrixSearchFiltersApplied();
            });
        }

        /// <summary>
        /// Runs on the bridge scheduler. Add operations from other edits are ignored; the others'
        /// new clips become rows with watched percent off, go into the source list, and reach the
        /// bridge in one OnClipsAdded per partition. Delete operations match rows by customer clip
        /// id and reach the bridge in one OnClipsDeleted. Other actions are left alone, and every
        /// partition is published at the end.
        /// </summary>
        private void OnClipsArrangementChanged(IEnumerable<CustomerClipOperationsPartition> partitions)
        {
            foreach (var partition in partitions)
            {
                switch (partition.Action)
                {
                    case CustomerClipOperation.OperationState.Add:
                        var rowsToAdd = new List<CustomerClipRowBaseViewModel>();
                        foreach (var clipOperation in partition.Operations)
                        {
                            if (!InputEditIds.Contains(clipOperation.EditId))
                                continue;

                            /*  Protect from duplicates:
                                When user has a timeline open and runs Clip Search, in this case DataAggregator receives clips added events
                                for each search result and hence we need to ignore this because search results are not persistent updates
                                that should be applied permanently and shown without new search. 
                             */
                            var clipRowViewModels = clipOperation.Clips
                                .Where(c => Items.All(r => r.GetModel().TransientId != c.TransientId))
                                .Select(clip =>
                                    RowFactory.Create(clip.Clone(), Edit).SetIsWatchedPercentSupported(false))
                                .ToList();

                            if (clipRowViewModels.Any())
                            {
                                ItemsSourceList.AddRange(clipRowViewModels);
                                rowsToAdd.AddRange(clipRowViewModels);
                            }
                        }

                        if (rowsToAdd.Any())
                        {
                            _bridge.OnClipsAdded(rowsToAdd, true);
                        }

                        break;
                    case CustomerClipOperation.OperationState.Delete:
                        var rowsToDelete = new List<CustomerClipRowBaseViewModel>();
                        foreach (var clipOperation in partition.Operations)
                        {
                            // Except clips added from this edit, also delete clips added from tagged items in other edits (across other event data)
                            // E.g. user taggs clip, save it to current event data, goes to another edit and tag the same clip
                            // that brings a new clip. Changes to correlate both clips happen only in PlaylistSaveservice thus
                            // current Matrix view doesn't know about deleted clips operation. We handle this here.

                            var clipRowViewModels = Items.Where(row => clipOperation.ClipIds.Contains(row.GetModel().Data.CustomerClip.Id))
                                .ToList();

                            if (clipRowViewModels.Any())
                            {
                                ItemsSourceList.RemoveMany(clipRowViewModels);
                                rowsToDelete.AddRange(clipRowViewModels);
                            }
                        }

                        if (rowsToDelete.Any())
                        {
                            _bridge.OnClipsDeleted(rowsToDelete);
                        }

                        break;
                }
            }

            // Published after rows and the bridge are updated, so subscribers see the changes
            // already applied.
            ClipArrangementsAggregated.OnNext(partitions);
        }

        /// <summary>
        /// The base runs first; the bridge update is queued on the bridge scheduler, in order with
        /// the arrangement batches, and skipped once the panel is disposed or while no bridge
        /// exists.
        /// </summary>
        protected override void OnEventTagsChanged(EventTagOperation tag)
        {
            base.OnEventTagsChanged(tag);

            _bridgeScheduler.Schedule(() =>
            {
                if (Disposables.IsDisposed)
                    return;

                _bridge?.OnEventTagsChanged(tag);
            });
        }

        /// <summary>
        /// Opens a transient edit named after the activated row, column or cell, holding the
        /// currently selected rows, not only the activated item; nothing happens when nothing is
        /// selected.
        /// </summary>
        private void OnTimelineActivated(string title)
        {
            var selectedRows = Bridge.GetSelectedItems().ToList();

            if (!selectedRows.Any())
                return;

            OpenTransientEditWithClips(title, selectedRows);
        }

        /// <summary>
        /// Every hotkey needs this panel to be active; AddClipToEdit also needs a selection. Other
        /// keys are tried as F keys, then as D keys, and the result says whether the key was
        /// handled.
        /// </summary>
        public override bool Execute(ActionKeys action, Client.Skia.Services.HotKey key)
        {
            return action switch
            {
                ActionKeys.AddClipToEdit when IsActivePanel && HasSelection => TryHandleAddClipToEdit(),
                ActionKeys.Matrix_SelectAll when IsActivePanel => InvokeAsHandled(SelectAllCells),
                ActionKeys.CopyToClipboard
                    when IsActivePanel => TryHandleClipboardAction(action),
                ActionKeys.Export when IsActivePanel => ExportEditCommand.ExecuteIfCan(),
                _ => (IsActivePanel && (TryHandleFKey(action) || TryHandleDKey(action)))
            };
        }

        public override bool ShowsClipboardInContextMenus => true;

        /// <summary>
        /// Copy needs at least one selected clip in the bridge; paste and duplicate are never
        /// offered.
        /// </summary>
        protected override bool CanCopyClips() => Bridge?.GetSelectedItems().Any() ?? false;
        protected override bool CanPasteClips() => false;
        protected override bool CanDuplicateClips() => false;

        /// <summary>
        /// Selected rows sorted by their Order; an empty array while no bridge exists.
        /// </summary>
        protected override CustomerClipRowBaseViewModel[] GetSelectedRowsInOrder()
        {
            return Bridge?.GetSelectedItems()
                .OrderBy(vm => vm.Order)
                .ToArray() ?? Array.Empty<CustomerClipRowBaseViewModel>();
        }

        /// <summary>
        /// The selection is snapshotted with ToList before deselecting, so changing IsSelected
        /// doesn't alter the sequence being enumerated; then only enabled tag-perspective cells are
        /// selected, other incident types stay unselected.
        /// </summary>
        private void SelectAllCells()
        {
            Timeline.SelectedIncidents.ToList().ForEach(incident => incident.IsSelected = false); // deselect all
            foreach (var cell in Timeline.Incidents.OfType<MatrixCellViewModel<MatrixEditTagPerspectiveNode>>().Where(cell => cell.IsEnabled)) // select all enabled cells
            {
                cell.IsSelected = true;
            }
        }

        /// <summary>
        /// Activation handlers differ only in where the title comes from; a missing item, row or
        /// column passes a null title.
        /// </summary>
        private void OnTimelineIncidentActivated(object sender, BaseTimelineViewModel.IncidentActivatedEventArgs args)
        {
            var clipRowViewModel = Bridge.GetActivatedItem();
            OnTimelineActivated(clipRowViewModel?.Title);
        }

        private void OnTimelineRowActivated()
        {
            var row = Timeline.ActivatedRow;
            OnTimelineActivated(row?.Title);
        }

        private void OnTimelineColumnActivated()
        {
            var column = Timeline.ActivatedColumn;
            OnTimelineActivated(column?.Title);
        }

        /// <summary>
        /// The toggle only tells the bridge that sorting changed.
        /// </summary>
        private void OnTimelineSortByColumnValuesToggled()
        {
            Bridge.OnSortingChanged();
        }


        /// <summary>
        /// Mirrors the panel's loading state onto the grid, which may be null before the
        /// constructor creates it.
        /// </summary>
        protected override void OnIsLoadingChanged(bool newValue)
        {
            base.OnIsLoadingChanged(newValue);
            
            if (Timeline != null)
            {
                Timeline.IsLoading = newValue;
            }
        }

        /// <summary>
        /// Dragged clips are the selection in Order; the group flag is true when whole rows are
        /// selected, and clips per tag and rows are null when the bridge reports no selection.
        /// </summary>
        public override ItemsSelectionData<CustomerClipRowBaseViewModel> GetDragData(DragData data)
        {
            var clipsToDrag = Bridge.GetSelectedItems()
                .OrderBy(vm => vm.Order)
                .ToArray();

            var selection = Bridge.GetSelection();

            return new ClipsSelectionData<CustomerClipRowBaseViewModel>(
                clipsToDrag,
                GetDescriptor(),
                Timeline.SelectedRows.Any(),
                selection?.GetClipsPerTag(),
                selection?.Rows,
                GetSelectionTitle());
        }

        /// <summary>
        /// isGroup is true if any item is a group; items that are not TData are dropped from the
        /// data.
        /// </summary>
        protected override ClipsSelectionData<TData> CreateSelectionData<TData>(IEnumerable<CustomerClipRowBaseViewModel> items)
        {
            var isGroup = items.Any(clip => clip.IsGroup);

            return new ClipsSelectionData<TData>(
                items.OfType<TData>().ToArray(),
                GetDescriptor(),
                isGroup,
                GetSelectionClipsPerTag<TData>(),
                GetSelectionRows(),
                GetSelectionTitle());
        }

        /// <summary>
        /// One selected tag cell gives "A &amp; B" from its two tags. Otherwise exactly one row
        /// with no column, or one column with no row, gives that row's or column's title when every
        /// selected tag cell lies in it, which also holds with no tag cells selected. Any other
        /// case returns null.
        /// </summary>
        private string GetSelectionTitle()
        {
            var tagsSelected = Timeline.SelectedIncidents.OfType<TagsCellViewModel>().ToList();

            if (tagsSelected.Count == 1)
            {
                var tags = tagsSelected[0].Tags;
                return tags.Item1.Text +" & "+ tags.Item2.Text;
            }

            var rowsSelectedCount = Timeline.SelectedRows.Count();
            var columnsSelectedCount = Timeline.SelectedColumns.Count();

            if (rowsSelectedCount == 1 && columnsSelectedCount == 0)
            {
                var rowSelected = Timeline.SelectedRows.First();

                if (tagsSelected.All(x => rowSelected.Incidents.Contains(x)))
                {
                    return rowSelected.Title;
                }
            }
            else if (rowsSelectedCount == 0 && columnsSelectedCount == 1)
            {
                var columnSelected = Timeline.SelectedColumns.First();

                if (tagsSelected.All(x => columnSelected.Incidents.Contains(x)))
                {
                    return columnSelected.Title;
                }
            }

            return default;
        }

        /// <summary>
        /// Dropping clips or files onto the matrix is refused and accepting a drop does nothing.
        /// </summary>
        public override Task AcceptDrop(DropData dropData, ItemsSelectionData<CustomerClipRowBaseViewModel> data)
        {
            return Task.CompletedTask;
        }

        public override bool CanAcceptDrop(ItemsSelectionData<CustomerClipRowBaseViewModel> draggedData,
            DropData dropData)
        {
            return false;
        }

        public override Task AcceptDrop(DropData dropData, FileNamesListData draggedItems)
        {
            return Task.CompletedTask;
        }

        public override bool CanAcceptDrop(FileNamesListData draggedData, DropData dropData = null)
        {
            return false;
        }

        /// <summary>
        /// Deletion is never offered.
        /// </summary>
        public override bool CanDeleteClips() => false;

        // The matrix only shows clips: nothing is deleted, flagged or given a text overlay here.
        protected override Task DeleteClips(IReadOnlyCollection<CustomerClipRowBaseViewModel> clipsToDelete) => Task.CompletedTask;

        /// <summary>
        /// Flagging, text overlays and marking as unwatched always get an empty set; cueing uses
        /// the selection in order.
        /// </summary>
        protected override IEnumerable<CustomerClipRowBaseViewModel> GetClipsToToggleFlag(bool newState) => Enumerable.Empty<CustomerClipRowBaseViewModel>();

        protected override IEnumerable<CustomerClipRowBaseViewModel> GetClipsToAddTextOverlay() => Enumerable.Empty<CustomerClipRowBaseViewModel>();

        protected override IEnumerable<CustomerClipRowBaseViewModel> GetClipsForCue() => GetSelectedRowsInOrder();

        /// <summary>
        /// Left empty: clip operations are handled in batches by OnClipsArrangementChanged instead.
        /// </summary>
        protected override void OnClipArrangementChanged(CustomerClipOperation clipOperation)
        {
        }

        /// <summary>
        /// Export collects from the bridge, with the collector's flag set to false.
        /// </summary>
        protected override IExportCollector GetExportCollector()
        {
            return new TimelineExportCollector<CustomerClipSelectionViewModel>(_bridge, false);
        }

        protected override IEnumerable<CustomerClipRowBaseViewModel> GetClipsForMarkAsUnwatched() => Enumerable.Empty<CustomerClipRowBaseViewModel>();

        /// <summary>
        /// Uses the selection, or every row currently in the proxy when nothing is selected; with
        /// no rows at all no edit is opened.
        /// </summary>
        public void RequestCreateEdit(string title)
        {
            var selectedRows = Bridge.GetSelectedItems().ToList();

            if (selectedRows.Count == 0)
                selectedRows = ItemsProxy.ToList();

            if (selectedRows.Count > 0)
                OpenTransientEditWithClips(title, selectedRows);
        }
    }
}
