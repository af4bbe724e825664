/*
 * Extends the HLS upload provider to mirror upload state into the stored asset record. It
 * registers the asset before the base upload runs. It then copies progress for non-live uploads,
 * the last error message, and completion flags plus size on disk into the asset through the
 * updater service.
 */
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Asset.UploadService.Client;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Sync.Services;
using LanvaLix.Assets;

namespace Pelberia.SourceManager.VMS.Services.Providers
{
    public class UploadHlsAssetProvider : UploadHlsProvider
    {
        private readonly IAssetUpdaterService _assetUpdaterService;
        private readonly ILocalStoragePathBuilder _localStoragePathBuilder;
        public UploadHlsAssetProvider(
            IAssetUpdaterService assetUpdaterService,
            ILocalStoragePathBuilderFactory localStoragePathBuilderFactory,
            IUploadManager uploadManager,
            IMediaFileAnalyzer mediaFileAnalyzer
        ) : base(localStoragePathBuilderFactory, uploadManager, mediaFileAnalyzer)
        {
            _assetUpdaterService = assetUpdaterService;
            // The same factory also goes to the base class; this builder is kept here only to
            // measure size on disk when the upload completes.
            _localStoragePathBuilder = localStoragePathBuilderFactory.Create(true);
        }
        protected override async Task ProcessInternal(UploadHyperMediaSyncJob job, CancellationToken token)
        {
            await _assetUpdaterService.RegisterAsset(job.AssetId);
            await base.ProcessInternal(job, token);
        }
        protected override void OnProgressUpdate(ProgressChangedEventArgs args, UploadHyperMediaSyncJob job)
        {
            base.OnProgressUpdate(args, job);
            // Live uploads do not touch the asset's upload progress.
            if (!args.Upload.IsLive)
            {
                _assetUpdaterService.UpdateAsset(job.AssetId, asset =>
                {
                    // Once the asset is marked Uploaded, late progress events cannot overwrite its
                    // final value of 100.
                    if (asset.Uploaded)
                    {
                        return;
                    }
                    asset.UploadProgress = args.ProgressPercent;
                });
            }
        }
        protected override void OnError(System.Exception err, UploadHyperMediaSyncJob job)
        {
            base.OnError(err, job);
#pragma warning disable CS4014
            _assetUpdaterService.UpdateAsset(job.AssetId, asset => asset.Error = err.Message);
#pragma warning restore CS4014
        }
        protected override void OnStatusChanged(StatusChangedEventArgs args, UploadHyperMediaSyncJob job)
        {
            base.OnStatusChanged(args, job);
            // Only the transition to Completed updates the asset; other statuses are left to the
            // base class.
            if (args.NewStatus == AssetUploadStatus.Completed)
            {
                // The size is measured before the update is queued, and the callback only captures
                // the result.
                long size = _localStoragePathBuilder.GetAssetSizeOnDisk(job.AssetId);
#pragma warning disable CS4014
                _assetUpdaterService.UpdateAsset(
                    job.AssetId,
                    asset =>
                    {
                        Log.Information("Asset {AssetId} upload completed", job.AssetId);
                        asset.Upload = false;
                        asset.Uploaded = true;
                        asset.UploadProgress = 100;
                        // Completion clears any error message left by an earlier OnError.
                        asset.Error = string.Empty;
                        // A zero size keeps the SizeOnDisk value that was already stored.
                        if (size != 0)
                        {
                            asset.SizeOnDisk = size;
                        }
                    });
#pragma warning restore CS4014
            }
        }
    }
}
