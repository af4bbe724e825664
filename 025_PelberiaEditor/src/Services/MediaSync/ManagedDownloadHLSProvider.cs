/*
 * Extends the HLS download provider with a broader existence check, so a job can count as
 * satisfied without downloading. Exists tries three sources in order and returns true at the first
 * that succeeds. The first is the permanent local store's asset presence for the requested quality
 * and time range. The second is a linked original video, and the last is the base check. Both
 * stored dependencies serve only that check, and all other work stays in the base class.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Sync.Services;
using Pelberia.Client.Media;
using Pelberia.Data.Web;
using Pelberia.Asset.DownloadClient;
using Serilog;
using System.Net.Http;

namespace Pelberia.Editor.Services.MediaSync;

public class ManagedDownloadHLSProvider : DownloadHlsProvider
{
  private readonly ILocalStoragePathBuilder _permanentStoreLocalProvider;
  private readonly IOriginalVideoLinkProvider _originalVideoLinkProvider;

  /// <summary>
  /// This is true for every non-null job, because the parameter's static type is already
  /// DownloadHyperMediaSyncJob or a subtype.
  /// </summary>
  protected override bool CanHandleInternal(DownloadHyperMediaSyncJob job)
    => typeof(DownloadHyperMediaSyncJob).IsAssignableFrom(job.GetType());

  public ManagedDownloadHLSProvider(IRemoteStoragePathBuilder remoteStoragePathBuilder, 
                                     ILocalStoragePathBuilder cacheStoreLocalProvider, 
                                     ILocalStoragePathBuilder permanentStoreLocalProvider,
                                     ILogDownloadStatService logDownloadStatService,
                                     IOriginalVideoLinkProvider originalVideoLinkProvider,
                                     IMediaFileAnalyzer mediaFileAnalyzer,
                                     IOnline online)
    : base(remoteStoragePathBuilder, cacheStoreLocalProvider, permanentStoreLocalProvider, logDownloadStatService, originalVideoLinkProvider, mediaFileAnalyzer, online)
  {
    _permanentStoreLocalProvider = permanentStoreLocalProvider;
    _originalVideoLinkProvider = originalVideoLinkProvider;
  }

  protected override async Task<bool> Exists(DownloadHyperMediaSyncJob job)
  {
    var timeFrame = TimeFrame.FromMilliseconds((long)job.Start, (long)job.End);
    string permanentStorageRootPath = _permanentStoreLocalProvider.GetRootPath();

    if (Directory.Exists(permanentStorageRootPath))
    {
      try
      {
        var downloader = new AssetDownloader(permanentStorageRootPath);
          
        // A job whose Start equals End passes null instead of a time frame.
        var percentage = await downloader.GetLocalAssetPresencePercent(
            assetUrl: null,
            assetId: job.Asset.AssetID,
            evalLocal: true,
            timeFrame: job.Start != job.End ? timeFrame : null,
            desiredBandwidth: (int)job.PreferredVideoQuality);

        // Only a presence near 100 percent counts. A partial local copy, such as 60 percent, falls
        // through to the next checks.
        if (percentage.Item1.NearEqualTo(100.0f))
        {
          return true;
        }
      }
      catch(Exception ex)
      {
        // A failure of the local presence check is logged as a warning and does not fail Exists,
        // so the remaining checks still run.
        Log.Warning(ex, "Download asset error");
      }
    }

    // If not locally available, also check if the original video is available
    if (_originalVideoLinkProvider.LinkVideoExists(job.AssetId))
    {
      return true;
    }
     
    return await base.Exists(job);
  }
}
