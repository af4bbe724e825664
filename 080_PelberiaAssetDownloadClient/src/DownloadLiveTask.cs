/*
 * A task for an HLS stream not yet finalized, recording which segment URIs were already processed.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Asset.DownloadClient
{
    public class DownloadLiveTask : DownloadTaskBase
    {
        public List<Uri> ProcessedFiles { get; set; }

        public bool IsFinalized => HlsFinalization.IsHlsFinalized(HlsFinalization);
        public HlsFinalization HlsFinalization;
    }
}
