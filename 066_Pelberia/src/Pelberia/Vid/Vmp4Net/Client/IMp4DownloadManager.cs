/*
 * Describes a factory that tries to create a download from a clip URL and filename, which may
 * yield null, and restores previously existing downloads.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;

namespace Pelberia.Vid.Vmp4Net.Client
{
    public interface IMp4DownloadManager
    {
        /// <summary>
        /// Try create new download for clipUrl
        /// </summary>
        Task<IMp4Download?> TryCreateDownload(string clipUrl, string filename, CancellationToken cancellationToken = default);
        List<IMp4Download> RestoreDownloads();
    }
}
