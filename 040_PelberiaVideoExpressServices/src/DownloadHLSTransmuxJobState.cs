/*
 * Per-job state: the job's one download manager and its restored downloads not yet claimed.
 */
using System.Collections.Generic;
using Pelberia.Vid.Vmp4Net.Client;

namespace Pelberia.VideoExpress.Services
{
    public class DownloadHLSTransmuxJobState
    {
        public IMp4DownloadManager Manager { get; set; }
        public List<IMp4Download> Jobs { get; set; }
    }
}
