/*
 * One file of a download: its URI, status and CDN stat. Status and stat sit in volatile fields, so
 * a write on a download thread is seen by readers on other threads without locks.
 */
using System;
using Pelberia.Asset.DownloadClient.CdnStat;

namespace Pelberia.Asset.DownloadClient
{
    public class DownloadTaskFile
    {
        private volatile DownloadStatus _status;
        private volatile DownloadStat _stat;
        public DownloadStatus Status 
        {
            get => _status;
            set => _status = value;
        }

        // For mp4: "http://x.com/cdnprefix/assetId" for m3u8: "http://x.com/cdnprefix/assetId/segment.ts"
        public Uri Uri { get; set; }

        public DownloadStat Stat
        {
            get => _stat;
            set => _stat = value;
        }

    }
}
