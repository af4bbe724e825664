/*
 * Base for providers that handle one job type: CanHandle and the public entry points check the
 * runtime type, processing is skipped when Exists returns true, and progress is set to 100 either
 * way on success.
 */
using System.Diagnostics;
using Serilog;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Interfaces;

namespace Pelberia.Client.Media.Services;

public abstract class MediaSyncProviderBase<TJob> : IMediaSyncProvider where TJob : MediaSyncJob
{
    private readonly IMediaFileAnalyzer _mediaFileAnalyzer;


    public MediaSyncProviderBase(IMediaFileAnalyzer mediaFileAnalyzer)
    {
        _mediaFileAnalyzer = mediaFileAnalyzer ?? throw new ArgumentNullException(nameof(mediaFileAnalyzer));
    }

    /// <summary>
    /// A job of another type is refused without calling CanHandleInternal.
    /// </summary>
    [DebuggerStepThrough]
    public bool CanHandle(MediaSyncJob job)
    {
        return job is TJob tJob && CanHandleInternal(tJob);
    }

    protected abstract bool CanHandleInternal(TJob job);

    public Task ProcessAsync(MediaSyncJob job, CancellationToken token)
    {
        if (job is not TJob tJob)
        {
            throw new ArgumentNullException(nameof(job));
        }

        return ProcessAsyncInternal(tJob, token);
    }

    /// <summary>
    /// If ProcessInternal throws, the exception reaches the caller and progress stays where the
    /// subclass left it.
    /// </summary>
    private async Task ProcessAsyncInternal(TJob job, CancellationToken token)
    {
        if (await Exists(job).ConfigureAwait(true))
        {
            JobProgressUpdate(job, 100);
            return;
        }

        await ProcessInternal(job, token).ConfigureAwait(true);
        JobProgressUpdate(job, 100);
    }

    protected abstract Task ProcessInternal(TJob job, CancellationToken token);

    public Task RevertAsync(MediaSyncJob job)
    {
        if (job is not TJob tJob)
        {
            throw new ArgumentException("Job is null or of wrong type", nameof(job));
        }

        return RevertAsyncInternal(tJob);
    }

    private Task RevertAsyncInternal(TJob tJob)
    {
        return RevertInternal(tJob);
    }

    protected abstract Task RevertInternal(TJob job);

    /// <summary>
    /// Progress is a reactive property, so this raises a change notification when the value
    /// differs.
    /// </summary>
    protected void JobProgressUpdate(TJob job, int progress)
    {
        job.Progress = progress;
    }

    /// <summary>
    /// Returns null both when the analyzer gives no info and when it throws, logging the error in
    /// the second case.
    /// </summary>
    protected async Task<TimeSpan?> GetVideoLength(string sourceFilePath)
    {
        try
        {
            var mediaInfo = await _mediaFileAnalyzer.GetMediaInfo(sourceFilePath);
            return mediaInfo?.Duration;
        }
        catch (Exception e)
        {
            Log.Error(e, "Cannot get Video Length {File}", sourceFilePath);
            return null;
        }
    }

    protected abstract Task<bool> Exists(TJob job);
}
