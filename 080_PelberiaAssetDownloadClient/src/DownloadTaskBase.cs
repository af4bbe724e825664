/*
 * Shared shape of every download task: source, output folder, optional time frame and quality,
 * file list, the running Task and its cancellation source. GetDownloadTask picks the concrete kind
 * from the playlist's finalization state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Asset.DownloadClient
{
    public abstract class DownloadTaskBase
    {
        /// <summary>
        /// A fresh GUID string per task; AssetDownloader2 uses it as the key of its active-download
        /// map.
        /// </summary>
        internal string Id { get; set; } = Guid.NewGuid().ToString();

        internal static DownloadTaskBase GetDownloadTask(Uri uri,
                                                        string outputFolder,
                                                        TimeFrame timeFrame,
                                                        List<DownloadTaskFile> segmentsDelta,
                                                        HlsFinalization hlsFin,
                                                        VideoQuality? videoQuality)
        {
            DownloadTaskBase result;

            // A finalized playlist yields a plain DownloadTask; otherwise a DownloadLiveTask whose
            // ProcessedFiles starts with every URI in the delta, and which keeps the finalization
            // info.
            if (HlsFinalization.IsHlsFinalized(hlsFin))
                result = new DownloadTask()
                {
                    Source = uri,
                    OutputPath = outputFolder,
                    TimeFrame = timeFrame,
                    Files = segmentsDelta,
                };
            else
                result = new DownloadLiveTask()
                {
                    Source = uri,
                    OutputPath = outputFolder,
                    TimeFrame = timeFrame,
                    Files = segmentsDelta,
                    ProcessedFiles = new List<Uri>(segmentsDelta.Select(x => x.Uri)),
                    HlsFinalization = hlsFin
                };

            result.VideoQuality = videoQuality;
            return result;
        }

        public Task DownloadTask { get; set; }

        /// <summary>
        /// Code outside the assembly cannot reach this source and cancels through
        /// AssetDownloader2.Cancel instead.
        /// </summary>
        internal CancellationTokenSource Cancellation { get; set; }

        public Uri Source { get; set; }

        public string OutputPath { get; set; }

        public TimeFrame TimeFrame { get; internal set; }

        public List<DownloadTaskFile> Files { get; set; }
        public VideoQuality? VideoQuality { get; set; }
    }
}
