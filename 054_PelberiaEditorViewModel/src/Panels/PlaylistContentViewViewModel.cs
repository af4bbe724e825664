using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI.SourceGenerators;
using Pelberia.Client;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Media;
using Pelberia.Client.Security;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Media;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.HotKeys;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.Services.Tagging;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;
using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;
using LanvaLix.Editor;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels
{
    public partial class PlaylistContentViewViewModel : PlaylistPanelViewModel, IDockPaneActionContentViewModel
        , IContextDependentGridColumnPositionPersistence, ICustomPrintableContent, IContextDependentGridColumnVisibilityPersistence
    {
        private readonly IContentManagementService _contentManagementService;
        internal EditFilterReference EditFilterRef;

        private readonly System.Reactive.Disposables.CompositeDisposable _subscriptions = new();

        private readonly IEnumerable<CustomerClipState> _clips;

        public PlaylistContentViewViewModel(
            PlaylistType playlistType, PanelPlacement placement, CustomerEditState edit, IEnumerable<CustomerClipState> clips, EditFilterReference editFilterRef,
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
            Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture.ILiveCaptureStateService liveCaptureStateService,
            IBulkTextOverlayService bulkTextOverlayService,
            ITextOverlayCanvasSaver textOverlayCanvasSaver,
            IAutoSavedEditRegistry autoSavedEditRegistry,
            ITaggingCommander taggingCommander,
            IEditRelatedDataHelper editRelatedDataHelper,
            IStatsReportingService statsReportingService,
            IFileSystemHelper fileSystemHelper,
            IMediaControlStateProvider controlState,
            ITagsInfoProvider tagsConverter,
            IClipRowTagsContextMenuViewModelProvider clipContextMenuVMProvider,
            ICondensePlaybackHandlerNoContent condensePlayback,
            IHyperManagerService assetLocator,
            IContentManagementService contentManagementService,
            ShotChartViewModel shotChart,
            IShotChartAdapterFactory shotChartAdapterFactory,
            IAutoTitleService autoTitleService,
            IJobProgressManager jobProgressManager,
            IFnHotKeyManager fnHotKeyManager,
            IMessagingService messagingService,
            IDependencyInjectionContainer container) 

            : base(playlistType, placement, appBroker, infrastructureBroker, dataBroker, contextBroker, syncJobsRegistry,
                sportsContentAdapterFactory, busy, rowFactory, playerState, mediaPlayerCurrentItem, schedulerProvider,
                contentHelper, liveCaptureStateService, bulkTextOverlayService, textOverlayCanvasSaver, autoSavedEditRegistry,
                taggingCommander, editRelatedDataHelper, statsReportingService, fileSystemHelper, controlState, tagsConverter,
                clipContextMenuVMProvider, condensePlayback, assetLocator, shotChart, shotChartAdapterFactory,
                autoTitleService, jobProgressManager, fnHotKeyManager, messagingService,
                searchPanelFilterPresetRepository: container.GetService<ISearchPanelFilterPresetRepository>(),
                filterOptionsProviderFactory: container.GetService<IFilterOptionsProviderFactory>()) 
        {
            // Only the content service and the playlist type are null-checked. The edit, clips and
            // filter reference are stored as given.
            _contentManagementService = contentManagementService ?? throw new ArgumentNullException(nameof(contentManagementService));
            Edit = edit;
            _clips = clips;
            EditFilterRef = editFilterRef;

            PlaylistType = playlistType ?? throw new ArgumentNullException(nameof(playlistType));

            // The toolbar factory registers its subscriptions in _subscriptions. Unload disposes
            // them, so this panel owns their lifetime.
            var (livePreviewControl, liveCaptureControl) = LiveCaptureToolbarFactory.Create(
                edit, PlaylistType, placement, ViewType, container, _subscriptions);
            LivePreviewControl = livePreviewControl;
            LiveCaptureControl = liveCaptureControl;
        }

        public Guid EditTransientId { get; private set; }
        public ILivePreviewControlViewModel LivePreviewControl { get; }
        public ILiveCaptureControlViewModel LiveCaptureControl { get; }

        public bool IsLiveCaptureToolbarVisible =>
            LiveCaptureToolbarRules.IsSupported(Edit?.Data.EditType, ViewType);

        /// <summary>
        /// The toolbar must be supported for this edit type and view, and the user must be allowed
        /// to edit.
        /// </summary>
        public bool CanManageLiveCapture => IsLiveCaptureToolbarVisible && CanEdit;

        protected override void OnCanEditChanged()
        {
            base.OnCanEditChanged();
            // CanManageLiveCapture is computed and has no backing field, so it must be re-raised
            // whenever CanEdit changes.
            this.RaisePropertyChanged(nameof(CanManageLiveCapture));
        }

        protected override bool OnEditChanged(CustomerEditState model)
        {
            var result = base.OnEditChanged(model);
            // Both toolbar properties depend on the edit type, so they are re-raised after the
            // base class has applied the new edit.
            this.RaisePropertyChanged(nameof(IsLiveCaptureToolbarVisible));
            this.RaisePropertyChanged(nameof(CanManageLiveCapture));
            return result;
        }

        public async Task Init(bool isBackgroundInitialization, CancellationToken cancellation)
        {
            // This is captured before the cancellation check, so the id is set even when
            // initialization is cancelled straight away.
            EditTransientId = Edit.TransientId;

            if (cancellation.IsCancellationRequested) return;

            SportsContentAdapterFactory.GetDefault().Process(Edit);

            IEnumerable<CustomerClipState> clips;
            // Event tags are appended only for transient playlists that do not skip tag evaluation
            // and have at least one clip. In every other case the clips pass through unchanged,
            // and that includes null.
            if (PlaylistType.IsTransient && !PlaylistType.SkipEvaluatingTags && _clips != null && _clips.Any())
                clips = await _contentManagementService.AppendEventTags(_clips);
            else
                clips = _clips;

            await Init(clips, EditFilterRef, isBackgroundInitialization, cancellation);
        }

        public Task Activate(CancellationToken cancellation)
        {
            // Activation runs synchronously, so the returned task is always already completed.
            Activate();
            return Task.CompletedTask;
        }

        /// <summary>
        /// This reloads the whole playlist with no clip source or filter reference passed in.
        /// </summary>
        public Task Refresh() => LoadPlaylist(null, null, true, false, default);

        public void Clear() => Clear(false);

        public override Task Unload()
        {
            // Releases LiveCaptureControl + LivePreviewControl subscriptions.
            _subscriptions.Dispose();
            // Subscriptions are disposed first so toolbar handlers cannot react while the base
            // class tears the panel down.
            return base.Unload();
        }

        public Task SaveEdit() => DoSaveEdit();

        /// <summary>
        /// Try to auto play some media
        /// </summary>
        public void TryAutoPlay()
        {
            if (PlaylistType.OpeningModes.HasFlag(PlaylistOpeningModes.SelectAndPlayClipById))
            {
                PlayItemById(EditFilterRef.ClipId, true);
                return;
            } else if (PlaylistType.OpeningModes.HasFlag(PlaylistOpeningModes.Stream))
            {
                var asset = Edit.Data.GetAssets().FirstOrDefault();
                // If the edit has no assets, no stream is published and control moves on to
                // first-clip playback.
                if (asset != null)
                {
                    EventManager.GetEvent<MediaPlayerLoadContentEvent>().Publish(new MediaPlayerLoadContentEventArgs(
                        StreamPlaybackMode.Live, true)
                    {
                        Content = new StreamMediaPlaybackSource(asset, String.Empty),
                        SeekMode = new SeekToStart(false),
                        AutoPlay = false,
                        PlaylistType = PlaylistType,
                        Panel = GetDescriptor()
                    });
                }
            }

            // Only the clip-by-id mode returns early. The stream branch falls through, so a first
            // clip can still be played unless the panel is cache-only or the player already holds
            // media.
            if (CacheOnly || PlayerState.HasMedia) return;
            // The first clip is the one with the lowest Order, not the first row in the current
            // view. If there are no items, nothing is selected or played.
            var firstItem = Items.OrderBy(c => c.Order).FirstOrDefault();
            if (firstItem != null)
            {
                SelectedItem = firstItem;
                // Sync is enabled only on this path, after the first clip is selected and before
                // playback starts.
                CanSyncSelectionWithPlayback = true;
                PlayItem(false, firstItem, PlaybackRateBehaviorMode.PreservePlaybackRate, new SeekToStart(true), true, autoPlay: false);
            }

        }

        public void SetParentDialog(DialogViewModel parent)
        {
            ParentDialog = parent;
        }
        public PrintEditData GetEditPrintData()
        {
            return new PrintEditData()
            {
                Edit = Edit.Data,
                FilteredTags = Filters.Any(f => f.IsFilterApplied) ? ItemsProxy.ToDictionary(i => i.GetModel(), i => i.Tags.ToArray()) : null,
                SelectedTags = SelectedItems.ToDictionary(c => c.GetModel(), i => i.Tags.ToArray()),
            };
        }

        [Reactive]
        public partial bool IsPartOfDefaultRecepient { get; set; }

        public void PlayItemById(string clipId, bool autoplay)
        {
            // The first row whose clip id matches is used. An unknown or null id leaves the
            // selection and playback untouched.
            var clip = ItemsProxy.FirstOrDefault(i => i.GetModel().Data.CustomerClip.Id == clipId);
            if (clip != null)
            {
                SelectedItem = clip;
                PlayItem(false, clip, PlaybackRateBehaviorMode.PreservePlaybackRate, new SeekToStart(true), true, autoPlay:autoplay);
            }
        }

        /// <summary>
        /// When the edit has no type, "n/a" is used as the context key for persisted grid column
        /// settings. The type is named by its first declared name: a kind of several names prints
        /// by any one of them, so the key would move whenever a name is added.
        /// </summary>
        public override string ContextIdentifier => Edit.Data.EditType is { } type
            ? typeof(EditType).GetFields().First(f => f.IsLiteral && type.Equals(f.GetValue(null))).Name
            : "n/a";
    }
}
