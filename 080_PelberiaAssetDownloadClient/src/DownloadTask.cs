/*
 * A download task for finished work: a finalized playlist or a single non-playlist file.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Asset.DownloadClient
{
    public class DownloadTask : DownloadTaskBase
    {
        /// <summary>
        /// The single file entry starts as Completed before any bytes are transferred.
        /// </summary>
        internal static DownloadTaskBase NonPlayList(Uri uri, string outputFolder, TimeFrame timeFrame)
        {
            return new DownloadTask()
            {
                Source = uri,
                OutputPath = outputFolder,
                Files = new List<DownloadTaskFile>(){ new DownloadTaskFile(){ Uri = uri, Status = DownloadStatus.Completed } },
                TimeFrame = timeFrame
            };
        }
    }
}
