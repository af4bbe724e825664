/*
 * Sends CDN download statistics, either one at a time or as a list for one URL.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Asset.DownloadClient.CdnStat;

namespace Pelberia.Client.Media.Sync.Services;

public interface ILogDownloadStatService
{
    Task Send(DownloadStat stat);
    Task Send(string url, List<DownloadStat> stats);
}
