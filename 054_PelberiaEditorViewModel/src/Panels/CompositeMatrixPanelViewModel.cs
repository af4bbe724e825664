/*
 * A matrix panel that also tracks a set of customer edit states handed in at construction. It adds
 * those edits' data ids to the ids reported by the base panel's InputEditIds. It also answers
 * TryHandleAddClipToEdit with false instead of using the base behaviour. All other dependencies
 * and behaviour come from MatrixPanelViewModel, to which the constructor forwards every argument
 * except inputEdits.
 */
using System.Linq;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.Services.Tagging;
using LanvaLix.Editor;
using Unit = System.Reactive.Unit;

namespace Pelberia.Editor.ViewModel.Panels
{
    public class CompositeMatrixPanelViewModel : MatrixPanelViewModel
    {
        /// <summary>
        /// Holds the array reference passed to the constructor, and InputEditIds is the only place
        /// here that reads it.
        /// </summary>
        private readonly CustomerEditState[] _inputEdits;

        /// <summary>
        /// Base ids come first, followed by one entry per input edit in array order. An edit with
        /// null Data contributes a null id; for example, base "a" plus edits with id "x" and with
        /// no Data give "a", "x", null. The array is rebuilt on each read, and _inputEdits must not
        /// be null, because Select throws on a null source.
        /// </summary>
        protected override string[] InputEditIds =>
            base.InputEditIds.Concat(_inputEdits.Select(e => e.Data?.Id)).ToArray();

        /// <summary>
        /// Every parameter except inputEdits goes to the base constructor in the same order it is
        /// received.
        /// </summary>
        public CompositeMatrixPanelViewModel(PlaylistType playlistType, PanelPlacement placement, CustomerEditState[] inputEdits,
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
            IMatrixPerspectiveProviderFactory matrixPerspectiveProviderFactory,
            IStorageLocator storageLocator,
            IAutoTitleService autoTitleService,
            IJobProgressManager jobProgressManager,
            IMessagingService messagingService,
            IFilterOptionsProviderFactory filterOptionsProviderFactory,
            ISearchPanelFilterPresetRepository searchPanelFilterPresetRepository,
            ITagsInfoProvider tagsInfoProvider) :
            base(playlistType,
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
                matrixPerspectiveProviderFactory,
                storageLocator,
                autoTitleService,
                jobProgressManager,
                messagingService,
                filterOptionsProviderFactory,
                searchPanelFilterPresetRepository,
                tagsInfoProvider)
        {
            _inputEdits = inputEdits;
        }

        /// <summary>
        /// Returns false on every call, so this panel never reports that it handled adding a clip
        /// to an edit.
        /// </summary>
        protected override bool TryHandleAddClipToEdit() => false;
    }
}
