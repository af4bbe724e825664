/*
 * Concrete video download provider for plain online media jobs; it adds nothing to the base, which
 * downloads job.Uri to job.LocalPath.
 */
using System;
using System.Net.Http;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Sync.Services;

namespace Pelberia.Client.Media.Services;

public class OnlineVideoSyncProvider : OnlineVideoSyncProviderBase<OnlineMediaSyncJob>
{
    public OnlineVideoSyncProvider(string rootPath, string tempPath, ILogDownloadStatService logDownloadStatService, Func<HttpClient> httpClientFactory, IMediaFileAnalyzer mediaFileAnalyzer) :
        base(rootPath, tempPath, logDownloadStatService, httpClientFactory, mediaFileAnalyzer)
    {
    }
}
