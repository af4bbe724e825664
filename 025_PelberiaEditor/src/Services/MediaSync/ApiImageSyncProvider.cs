/*
 * Fetches image bytes from the data provider by the job's slide id and writes them to the file
 * destination the base provider derives for the job. It accepts only jobs typed as images, and the
 * base class drives it through CanHandleInternal and ProcessInternal.
 */
using Pelberia.Client.Media.Services;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Sync.Services;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure.Services.HyperStore.Syncing;
using Serilog;

namespace Pelberia.Editor.Services.MediaSync;

public class ApiImageSyncProvider : FileSyncProvider<AssetMediaSyncJob>
{
  protected override bool CanHandleInternal(AssetMediaSyncJob job)
    => job.Type == Client.Media.MediaSyncJobType.Image;

  private IDataProvider DataProvider { get; set; }

  public ApiImageSyncProvider(
    string rootPath,
    string tempPath,
    IDataProvider dataProvider,
    ILogDownloadStatService logDownloadStatService,
    IMediaFileAnalyzer mediaFileAnalyzer)
    : base(rootPath, tempPath, logDownloadStatService, mediaFileAnalyzer)
  {
    DataProvider = dataProvider;
  }

  protected override async Task ProcessInternal(AssetMediaSyncJob job, CancellationToken token)
  {
    using var doneEvent = new ManualResetEvent(false);

    // Progress moves from 40 to 70 to 100: it is set before the fetch, after data arrives, and
    // after the file is written.
    job.Progress = 40;

    var data = await DataProvider.Clips.GetSlide(job.SlideId);
    if (data != null && data.Length > 0)
    {
      job.Progress = 70;
      // FileMode.Create replaces any file already at the destination.
      using(var outputStream = new FileStream(GetFileDestination(job), FileMode.Create, FileAccess.Write))
      {
        outputStream.Write(data, 0, data.Length);
        outputStream.Close();
      }
    }
    else
    {
      // Null or zero-length data fails the job here, before any file is created.
      throw new System.Exception("Image cannot be acquired");
    }
    job.Progress = 100;

    doneEvent.Set();
    WaitHandle.WaitAny(new[] { token.WaitHandle, doneEvent });
  }
}
