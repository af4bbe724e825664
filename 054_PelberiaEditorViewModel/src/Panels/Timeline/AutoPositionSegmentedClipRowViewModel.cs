/*
 * Segmented clip row whose end follows the asset duration through AutoPositionClipHandler instead
 * of the user. It reports CanPosition and IsLive as false. It passes itself to the handler as the
 * ITaggingClip, so the handler calls its SetEndPosition. Dispose stops the handler before
 * disposing the base row.
 */
using System;

using Pelberia.Client.Media;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Panels.Timeline
{
    internal class AutoPositionSegmentedClipRowViewModel : ManualPositionSegmentedClipRowViewModel
    {
        private readonly AutoPositionClipHandler _handler;

        public override bool CanPosition => false;
        public override bool IsLive => false;

        public AutoPositionSegmentedClipRowViewModel(CustomerClipState model,
            ISportsContent sportsData,
            IStorageLocator storageLocator,
            Pelberia.Editor.Model.Services.Interfaces.IScopeAccessProvider scopeAccess,
            ISyncJobsRegistry syncJobsRegistry,
            IDispatcher dispatcher,
            IMvvmManager mvvmManager,
            ITaggingCommander taggingCommander,
            IAppConfigurationService appConfigurationService,
            IPlaylistRowFactory playlistRowFactory,
            IMediaAssetInfoService mediaAssetInfoService,
            IClipTrimService clipTrimService,
            string requesterId,
            UInt64 requestedEndTime)
            : base(model, sportsData, storageLocator, scopeAccess, syncJobsRegistry, dispatcher, mvvmManager,
                taggingCommander, appConfigurationService, playlistRowFactory, clipTrimService, requesterId)
        {
            // The base constructor has completed by now, so the handler can call SetEndPosition on
            // this row even if the asset stream emits during subscription.
            _handler = new AutoPositionClipHandler(model, this, mediaAssetInfoService, requestedEndTime);
        }

        public override void Dispose()
        {
            // The handler is disposed first so no further duration update reaches the row while
            // the base row tears down.
            _handler.Dispose();
            base.Dispose();
        }
    }
}
