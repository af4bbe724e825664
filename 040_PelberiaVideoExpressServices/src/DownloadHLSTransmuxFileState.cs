/*
 * Result of initializing one transmux file: its job's shared state, the claimed download, byte
 * counts, final and temp paths, and whether the final file already exists.
 */
using System;
using Pelberia.Vid.Vmp4Net.Client;

namespace Pelberia.VideoExpress.Services
{
    public class DownloadHLSTransmuxFileState
    {
        public DownloadHLSTransmuxJobState JobState { get; set; }

        public IMp4Download Mp4Download { get; set; }

        public long DownloadedSize { get; set; }

        public long TotalSize { get; set; }

        public string OutputFilePath { get; set; }

        public string OutputFileTempPath { get; set; }

        public bool Complete { get; set; }

        public Exception Error { get; set; }
    }
}
