/*
 * Contract for a cancellable asynchronous download that reports integer progress and returns a
 * DownloadStat; both parameters are optional.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Asset.DownloadClient.CdnStat;

namespace Pelberia.Asset.DownloadClient
{
    public interface IDownloader
    {
        Task<DownloadStat> DownloadAsync(CancellationToken ct = default, System.IProgress<int> progress = null);
    }
}
