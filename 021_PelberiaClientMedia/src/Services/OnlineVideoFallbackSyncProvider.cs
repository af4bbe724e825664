/*
 * Downloads video jobs that carry a fallback source: once a job is registered in a private set,
 * its URI and local path come from FallbackUri and FallbackLocalPath instead of Uri and LocalPath.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Sync.Services;

namespace Pelberia.Client.Media.Services;

public class OnlineVideoFallbackSyncProvider : OnlineVideoSyncProviderBase<OnlineMediaFallbackSyncJob>
{
    private readonly object _jobRegisterLock = new object();
    /// <summary>
    /// Holds job hash codes, not jobs, so two jobs with equal hash codes share one entry.
    /// </summary>
    private readonly HashSet<int> _jobFallbackRegister = new HashSet<int>();

    public OnlineVideoFallbackSyncProvider(string rootPath, string tempPath, ILogDownloadStatService logDownloadStatService, Func<HttpClient> httpClientFactory, IMediaFileAnalyzer mediaFileAnalyzer) :
        base(rootPath, tempPath, logDownloadStatService, httpClientFactory, mediaFileAnalyzer)
    {
    }
    protected override bool CanHandleInternal(OnlineMediaFallbackSyncJob job)
    {
        return job != null && base.CanHandleInternal(job);
    }

    protected override string GetPathForJob(OnlineMediaFallbackSyncJob job)
    {
        return IsRegistered(job) ? job.FallbackLocalPath : job.LocalPath;
    }

    protected override Uri GetUriForJob(OnlineMediaFallbackSyncJob job)
    {
        return IsRegistered(job) ? job.FallbackUri : job.Uri;
    }

    /// <summary>
    /// Registration happens before the base download, so even the first processing pass fetches
    /// FallbackUri into FallbackLocalPath. Uri and LocalPath are returned only for calls made
    /// before the job is first processed.
    /// </summary>
    protected override async Task ProcessInternal(OnlineMediaFallbackSyncJob job, CancellationToken token)
    {
        if (!IsRegistered(job))
            Register(job);

        await base.ProcessInternal(job, token);
    }

    private bool IsRegistered(OnlineMediaFallbackSyncJob job)
    {
        lock (_jobRegisterLock)
            return _jobFallbackRegister.Contains(job.GetHashCode());
    }
    private bool Register(OnlineMediaFallbackSyncJob job)
    {
        lock (_jobRegisterLock)
            return _jobFallbackRegister.Add(job.GetHashCode());
    }
}
