/*
 * Connects a content panel view model to its services, commands and reactive streams. The
 * constructor stores dependencies and builds the commands. Init calls InitSubscriptions, which
 * hooks application events, list-count and player-position streams and per-row model events, and
 * then sets up the shared bulk text overlay selection. InitSubscriptionsAfterLoad adds the data
 * aggregator's clip change streams, tag events, player content and per-edit message stats. A row's
 * model change goes through OnModelChanged into a subject that batches changes each second and
 * writes them through DataAggregator.Clips.Update on the task pool. Every subscription is added to
 * Disposables, so it ends when the panel is disposed.
 */
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Serilog;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Data.Entities;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Model.TextOverlay;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;
using Pelberia.Editor.ViewModel.Utilities;
using Pelberia.Security;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncCommand = Pelberia.Editor.Mvvm.AsyncCommand;
using CustomerClipOperation = Pelberia.Data.CustomerClipOperation;

namespace Pelberia.Editor.ViewModel.Panels
{
    public abstract partial class ContentPanelBaseViewModel : EditDataPanelBaseViewModel<CustomerClipRowBaseViewModel>, IEditViewSearchPanelViewModel, ISearchPanelFilterHost, IComponentWithParentDialog
    {

        /// <summary>
        /// Initial and maximum count are both one, so at most one caller holds it at a time, and it
        /// can be awaited asynchronously.
        /// </summary>
        private readonly SemaphoreSlim _clipInsertLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Starts as an already completed task rather than null, so the first awaiter does not
        /// wait.
        /// </summary>
        private Task _persistenceTail = Task.CompletedTask;
        private readonly object _prioritySyncJobsLock = new object();
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        private string[] _prioritySyncJobs = Array.Empty<string>();
        protected SuppressEvent SuppressActivePanelChangedEvent { get; } = new SuppressEvent();
        /// <summary>
        /// Receives every row model change from OnModelChanged; the buffered subscription in
        /// InitSubscriptions drains it in one-second batches.
        /// </summary>
        private readonly Subject<CustomerClipState> _modelChangedSubject = new();


        /// <summary>
        /// Eight dependencies are checked and throw ArgumentNullException when null: the scheduler
        /// provider, sports adapter factory, file system helper, live capture state, auto-saved
        /// edit registry, stats reporting, bulk text overlay service and tagging commander. The
        /// others are stored as given. No subscriptions are made here; they wait for Init and
        /// InitSubscriptionsAfterLoad.
        /// </summary>
        protected ContentPanelBaseViewModel(PlaylistType playlistType, PanelPlacement placement, AppBroker appBroker, InfrastructureBroker infrastructureBroker,
            DataBroker dataBroker, ContextBroker contextBroker, ISyncJobsRegistry syncJobsRegistry, ISportsContentAdapterFactory sportsContentAdapterFactory,
            BusyDispatcher busy, IPlaylistRowFactory rowFactory, IMediaPlayerStateProvider playerState, IMediaPlayerCurrentItemService mediaPlayerCurrentItem,
            ISchedulerProvider schedulerProvider, IContentHelper contentHelper, ILiveCaptureStateService liveCaptureStateService,
            IBulkTextOverlayService bulkTextOverlayService, ITextOverlayCanvasSaver textOverlayCanvasSaver, IAutoSavedEditRegistry autoSavedEditRegistry,
            ITaggingCommander taggingCommander, IEditRelatedDataHelper editRelatedDataHelper,
            IStatsReportingService statsReportingService,IFileSystemHelper fileSystemHelper,IAutoTitleService autoTitleService,IJobProgressManager jobProgressManager,IMessagingService messagingService) : base(playlistType, placement, appBroker, infrastructureBroker, dataBroker, contextBroker)
        {
            ScopeAccess = contextBroker.ScopeAccess;
            User = contextBroker.UserContext;
            Busy = busy;
            SyncJobsRegistry = syncJobsRegistry;
            Options = contextBroker.OptionsProvider;
            Configuration = contextBroker.UserConfigurationService;
            MvvmManager = infrastructureBroker.MvvmManager;
            RowFactory = rowFactory;
            PlayerState = playerState;
            MediaPlayerCurrentItem = mediaPlayerCurrentItem;
            SchedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));
            ContentHelper = contentHelper;
            SportsContentAdapterFactory = sportsContentAdapterFactory ?? throw new ArgumentNullException(nameof(sportsContentAdapterFactory));
            FileSystemHelper = fileSystemHelper ?? throw new ArgumentNullException(nameof(fileSystemHelper));
            AutoTitleService = autoTitleService;
            _liveCaptureStateService = liveCaptureStateService ?? throw new ArgumentNullException(nameof(liveCaptureStateService));
            _autoSavedEditRegistry = autoSavedEditRegistry ?? throw new ArgumentNullException(nameof(autoSavedEditRegistry));
            _editRelatedDataHelper = editRelatedDataHelper;
            _statsReportingService = statsReportingService ?? throw new ArgumentNullException(nameof(statsReportingService));
            MessagingService = messagingService;

            BulkTextOverlayService = bulkTextOverlayService ?? throw new ArgumentNullException(nameof(bulkTextOverlayService));
            TextOverlayCanvasSaver = textOverlayCanvasSaver;
            TaggingCommander = taggingCommander ?? throw new ArgumentNullException(nameof(taggingCommander));
            JobProgressManager = jobProgressManager;

            // Both group slide commands share the CanUseGroupSlides check, and both title slide
            // commands below share CanUseTitleSlides.
            AddGroupTitleSlideCommand = new AsyncCommand(DoAddGroupTextSlide, () => CanUseGroupSlides);
            AddGroupSlideFromFileCommand = new AsyncCommand(DoAddGroupImageSlideFromFile, () => CanUseGroupSlides);

            AddTitleSlideCommand = new AsyncCommand(DoAddTextSlide, () => CanUseTitleSlides);
            AddTitleSlideFromFileCommand = new AsyncCommand(DoAddImageSlideFromFile, () => CanUseTitleSlides);

            ExportEditCommand = MvvmManager.CreateCommand(DoExportEdit, () => CanExportEdit);
            ToggleFlagClipsCommand = new AsyncCommand(DoToggleFlagClips, CanToggleFlagClips);
            DeleteClipsCommand = new AsyncCommand(DoDeleteClips, CanDeleteClips);
            CueCommand = MvvmManager.CreateCommand<CuePosition>(DoCueClip, CanCue);
            MarkAsUnwatchedCommand = new AsyncCommand(DoMarkAsUnwatched, CanMarkAsUnwatched);


            Views = new ObservableCollectionEx<PlaylistView>(Dispatcher);
            // The lambda awaits DoSaveEdit, so the save runs through the manager's command as one
            // async operation.
            CreateCustomerEditCommand = MvvmManager.CreateCommand(async () => { await DoSaveEdit(); }, CanSaveEdit);

            // Enabled only when exactly one item is selected; two or more, or none, disables it.
            NewMessageCommand = MvvmManager.CreateCommand(DoNewMessage, () => GetSelectedItems().Count() == 1);
            OpenMessagingUnavailableCommand = MvvmManager.CreateCommand(DoOpenMessagingUnavailable);

            CopyClipsCommand = MvvmManager.CreateCommand(CopySelectedClips, CanCopyClips);
            PasteClipsCommand = new AsyncCommand(PasteClipsAsync, CanPasteClips);
            DuplicateClipsCommand = new AsyncCommand(DuplicateSelectedClipsAsync, CanDuplicateClips);

            // Runs CancelScheduledPrioritySyncJobs when Disposables is disposed, so pending
            // priority sync jobs are cancelled when the panel goes away.
            Disposables.Add(Disposable.Create(CancelScheduledPrioritySyncJobs));
        }

        /// <summary>
        /// Makes the subscriptions that can exist before the edit's data is loaded. Init calls it,
        /// and each subscription is added to Disposables.
        /// </summary>
        protected virtual void InitSubscriptions()
        {
            Disposables.Add(EventManager.GetEvent<ShareEditRequestEvent>().SubscribeAsync(ShareEditEventHandler));
            // Permission changes are moved to the main thread before OnApplicationLicenseChanged
            // runs.
            Disposables.Add(EventManager.GetEvent<ApplicationPermissionsChangedEvent>().AsObservable().ObserveOn(SchedulerProvider.MainThread).Subscribe(OnApplicationLicenseChanged));
            Disposables.Add(EventManager.GetEvent<ComleteTagClippingEvent>().SubscribeAsync(OnCompleteTagClipping));
            Disposables.Add(EventManager.GetEvent<RemoveEditMediaEvent>().Subscribe(RemoveMediaHandler));
            Disposables.Add(EventManager.GetEvent<TextOverlaysChangedEvent>().Subscribe(OnTextOverlaysChanged));


            Disposables.Add(PlaylistType.WhenAnyValue(p => p.CanEdit).ObserveOn(SchedulerProvider.MainThread).Subscribe(_ => OnCanEditChanged()));

            // WhenAnyValue also emits the current values on subscribe, so CanColumnTextOverlay is
            // raised once at start and again whenever CanEdit, the bulk selection or IsTransient
            // changes.
            Disposables.Add(
                this.WhenAnyValue(vm => vm.CanEdit, vm => vm.BulkTextOverlaySelection, vm => vm.IsTransient)
                .ObserveOn(SchedulerProvider.MainThread)
                .Subscribe(_ => this.RaisePropertyChanged(nameof(CanColumnTextOverlay))));

            // Throttle waits for one quiet second. For example, five clips added within half a
            // second cause a single UpdateEditClipCount call with the final count.
            ItemsSourceList.CountChanged
                .Skip(1) // because we are going to update initially when we are loading edit
                .Throttle(TimeSpan.FromSeconds(1))
                .Subscribe(UpdateEditClipCount)
                .DisposeWith(Disposables);

            // Windows with no changes are dropped. Distinct uses CustomerClipState's default
            // equality, so the same state raised several times in one second is sent to
            // Clips.Update once.
            Disposables.Add(_modelChangedSubject
                     .Buffer(TimeSpan.FromSeconds(1)) 
                     .Where(models => models.Any())  
                     .ObserveOn(SchedulerProvider.TaskPool)
                     .SubscribeAsync(async clips => await DataAggregator.Clips.Update(clips.Distinct().ToArray())));
            // Overlay changes are handled on the task pool, not the main thread.
            Disposables.Add(DataAggregator.TextOverlaysChanges.ObserveOn(SchedulerProvider.TaskPool).Subscribe(OnTextOverlayChanged));
            // SelectedView is derived from SelectedViewIndex, so its change notice is raised
            // whenever the index changes.
            this.WhenAnyValue(vm => vm.SelectedViewIndex)
                .Subscribe(_ => this.RaisePropertyChanged(nameof(SelectedView)))
                .DisposeWith(Disposables);

            // Sample emits at most once per 500 ms, with the latest position, and nothing when the
            // position did not change in that period. This limits UpdateLiveClips to about two
            // calls a second during playback.
            this.WhenAnyValue(ps => ps.PlayerState.Position)
                .Sample(TimeSpan.FromMilliseconds(500))
                .ObserveOnMainThread(SchedulerProvider)
                .Subscribe(_ => UpdateLiveClips())
                .DisposeWith(Disposables);
            Disposables.Add(EventManager.GetEvent<CopyActiveSelectionToCustomEditRequestEvent>().Subscribe(CopyActiveSelectionToCustomEditRequestEventHandler));
            Disposables.Add(EventManager.GetEvent<CopyPlayingItemToCustomEditRequestEvent>().Subscribe(CopyPlayingItemToCustomEditRequestEventHandler));
            Disposables.Add(EventManager.GetEvent<AddPlayingItemToDestinationRequestEvent>().Subscribe(AddPlayingItemToDestinationRequestEventHandler));

            // Keeps per-item handlers in step with the list. The true argument also runs the
            // removal handler for the remaining items when the subscription is disposed, so no
            // EventTagsChanged handler outlives the panel.
            ItemsSourceList.Connect()
               .OnItemAdded(item =>
               {
                   if (item is ITaggableContent taggableItem)
                   {
                       taggableItem.EventTagsChanged += OnClipEventTagsChanged;
                   }
               })
               .OnItemRemoved(item =>
               {
                   if (item is ITaggableContent taggableItem)
                   {
                       taggableItem.EventTagsChanged -= OnClipEventTagsChanged;
                   }
               }, true)
               .Transform(model =>
               {
                   // One composite per model holds both event subscriptions; DisposeMany disposes
                   // it when the item is removed or the pipeline ends, detaching both handlers.
                   var modelDisposable = new CompositeDisposable();

                   Observable.FromEvent<CustomerClipState>(
                         h => model.ModelChanged += h, h => model.ModelChanged -= h)
                     .Subscribe(OnModelChanged)
                     .DisposeWith(modelDisposable);

                   Observable.FromEvent<CustomerClipState>(
                         h => model.TextOverlayModelChanged += h, h => model.TextOverlayModelChanged -= h)
                     .Subscribe(OnTextOverlayModelChanged)
                     .DisposeWith(modelDisposable);

                   return modelDisposable;
               })
               .DisposeMany()
               .Subscribe()
               .DisposeWith(Disposables);
        }

        /// <summary>
        /// Subscribes to the streams that only make sense once the edit is loaded. It is separate
        /// from InitSubscriptions so that changes arriving during load are not applied to rows that
        /// do not exist yet.
        /// </summary>
        protected virtual void InitSubscriptionsAfterLoad()
        {
            Disposables.Add(DataAggregator.ClipArrangementChanges.ObserveOn(SchedulerProvider.MainThread).Subscribe(OnClipArrangementChanged));
            Disposables.Add(DataAggregator.ClipChanges.ObserveOn(SchedulerProvider.MainThread).Subscribe(OnClipChanged));
            Disposables.Add(DataAggregator.ClipWatchedChanges.ObserveOn(SchedulerProvider.MainThread).Subscribe(OnClipWatchedChanged));
            Disposables.Add(EventManager.GetEvent<AddTagEvent>().SubscribeAsync(AddTagEventHandler));
            // Player content changes are handled on the task pool.
            Disposables.Add(MediaPlayerCurrentItem.MediaPlayerContent.ObserveOn(SchedulerProvider.TaskPool).Subscribe(MediaPlayerContentChanged));      
            // Only stats for this edit are taken, and the true argument also emits the current
            // value. Each change rewrites every row's stats; a clip missing from the map gets the
            // default value, clearing stale counts; a row not saved yet (no id) has no stats.
            MessagingService.EditMessageStats
                .Connect(x => x.EditId == EditId, true)
                .ObserveOn(SchedulerProvider.MainThread)
                .ForEachChange(change =>
                {
                    var messageStats = change.Current;
                    foreach (var clipDTO in Items.Where(i => i.Id != null))
                    {
                        clipDTO.ClipMessageStats =
                            messageStats.ClipStats.GetValueOrDefault(clipDTO.Id);
                    }
                })
                .Subscribe()
                .DisposeWith(Disposables);
        }
        /// <summary>
        /// Pulls the stats once, outside the subscription, and applies the same mapping. For a
        /// transient edit with no EditId it returns without touching any row.
        /// </summary>
        protected void RefreshClipMessageStats()
        {
            if (EditId == null)
            {
                return;
            }

            var messageStats = MessagingService.GetMessageStatsForEdit(EditId);

            foreach (var clipDTO in Items.Where(i => i.Id != null))
            {
                clipDTO.ClipMessageStats =
                    messageStats.ClipStats.GetValueOrDefault(clipDTO.Id);
            }
        }

        /// <summary>
        /// Rows are matched by CustomerClip.Id; a change for a clip not shown in this panel is
        /// ignored.
        /// </summary>
        private void OnClipChanged(CustomerClipState changedClip)
        {
            var existingRow = Items.FirstOrDefault(i => i.GetModel().Data.CustomerClip.Id == changedClip.Data.CustomerClip.Id);
            if (existingRow is null)
            {
                return;
            }

            ApplyClipChanges(existingRow, changedClip);
        }

        /// <summary>
        /// Each change looks up its row by Id, and the watched percent is copied over. Ids with no
        /// row in this panel are skipped.
        /// </summary>
        protected virtual void OnClipWatchedChanged(ClipWatchedEntity[] clipWatchedChanges)
        {
            foreach (var clipWatchedChange in clipWatchedChanges)
            {
                var viewModel = Items.FirstOrDefault(i => i.Id == clipWatchedChange.Id);
                if (viewModel is not null)
                {
                    viewModel.WatchedPercent = clipWatchedChange.WatchedPercent;
                }
            }
        }

        /// <summary>
        /// The cache is cleared before it is refilled, so keys missing from the changed clip do not
        /// linger. The sports adapter then processes the updated model, and only after that does
        /// Sync push the changed clip to the row.
        /// </summary>
        protected virtual void ApplyClipChanges(CustomerClipRowBaseViewModel existingRow, CustomerClipState changedClip)
        {
            existingRow.GetModel().Data.CustomerClip.EventData = changedClip.Data.CustomerClip.EventData;
            existingRow.GetModel().Data.Tags = changedClip.Data.Tags;
            existingRow.GetModel().EventDataCache.Clear();
            foreach (var eventDataValuePair in changedClip.EventDataCache)
            {
                existingRow.GetModel().EventDataCache[eventDataValuePair.Key] = eventDataValuePair.Value;
            }

            SportsContentAdapterFactory.GetDefault().Process(existingRow.GetModel());
            existingRow.Sync(changedClip);
        }

        /// <summary>
        /// Events for other edits, or with no overlay list, are ignored. Rows are matched by
        /// comparing the TransientId's string form with ClipTransientId; an overlay with no
        /// matching row is skipped.
        /// </summary>
        private void OnTextOverlaysChanged(TextOverlaysEventArgs args)
        {
            if (args.EditId != EditId || args.Overlays == null) return;

            foreach (var textOverlay in args.Overlays)
            {
                Items
                    .FirstOrDefault(i =>
                        i.GetModel().TransientId.ToString() ==
                        textOverlay.ClipTransientId)?
                    .RaiseSimpleTextOverlayChanged();
            }
        }

        /// <summary>
        /// Subscriptions are made before the bulk overlay selection is created. It returns an
        /// already completed task, so overrides can add awaited work after calling the base.
        /// </summary>
        protected virtual Task Init(CustomerEditState edit)
        {
            InitSubscriptions();
            InitBulkTextOverlaySelection();
            return Task.CompletedTask; ;
        }

        /// <summary>
        /// The early return keeps the provider counter from being incremented twice for one view
        /// model when initialization runs again.
        /// </summary>
        private void InitBulkTextOverlaySelection()
        {
            if (EditBulkTextOverlaysProvider != null)
            {
                return;
            }

            // A transient edit has no stored id to share a provider under; saving it makes one.
            if (IsTransient)
                return;

            // Gets the provider for this edit and bumps its counter. The selection view model is
            // added to Disposables, so it is disposed with the panel.
            EditBulkTextOverlaysProvider = BulkTextOverlayService.GetOrCreateProviderAndIncrementCounter(Edit);
            BulkTextOverlaySelection = new BulkTextOverlaySelectionViewModel(EditBulkTextOverlaysProvider,
                Options); 
            Disposables.Add(BulkTextOverlaySelection);
        }

        /// <summary>
        /// Only queues the change; the buffered subscription does the write later, on the task
        /// pool.
        /// </summary>
        private void OnModelChanged(CustomerClipState clip)
        {
            _modelChangedSubject.OnNext(clip);
        }
    }
}
