/*
 * Sets a clip's end position from the duration of the clip's first media asset, capped at a
 * requested end time. The constructor subscribes to that asset's info stream, and each update
 * moves the end without committing it. Listening stops once the duration reaches the requested end
 * or the asset file fails. Dispose ends any subscription still open.
 */
using System;
using System.Linq;
using System.Reactive.Linq;

using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Model.Extensions;

namespace Pelberia.Editor.ViewModel.Panels.Timeline
{
    internal class AutoPositionClipHandler : IDisposable
    {
        private readonly IMediaAssetInfoService _mediaAssetInfoService;
        private readonly UInt64 _requestedEndTime;
        private readonly ITaggingClip _clip;
        private IDisposable _assetMonitor;

        public AutoPositionClipHandler(CustomerClipState model,
            ITaggingClip clip,
            IMediaAssetInfoService mediaAssetInfoService,
            UInt64 requestedEndTime)
        {
            _mediaAssetInfoService = mediaAssetInfoService;
            _clip = clip ?? throw new ArgumentNullException(nameof(clip));
            _requestedEndTime = requestedEndTime;

            // A clip with no assets gets no subscription, so its end position is never set here.
            var firstAsset = model.Data.GetAssets().FirstOrDefault();
            if (firstAsset != null)
            {
                _assetMonitor = _mediaAssetInfoService.GetMediaAssetInfoStateObservable(firstAsset.AssetID)
                    .Subscribe(info =>
                    {
                        var done = UpdatePosition(info.State.Duration);
                        if (done || info.State.FileStatus == AssetFileStatus.Failed)
                        {
                            _assetMonitor?.Dispose();
                            _assetMonitor = null;
                        }
                    });
            }
        }

        public void Dispose()
        {
            _assetMonitor?.Dispose();
        }

        private bool UpdatePosition(double duration)
        {
            // Example: requested 30000 with duration 12000.4 gives end 12000 (Convert rounds to
            // nearest) and returns false, so listening goes on; duration 45000 gives end 30000 and
            // returns true.
            var endTime =
                Math.Min(_requestedEndTime, Convert.ToUInt64(duration));
            // commit is false, so the model's timings and CanPosition are left unchanged.
            _clip.SetEndPosition(endTime, false);
            return _requestedEndTime <= endTime; // if duration is bigger, we can finish
        }
    }
}
