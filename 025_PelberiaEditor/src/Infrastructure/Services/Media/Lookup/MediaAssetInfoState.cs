/*
 * Plain settable record of one media asset's lookup result, holding its id, a resolved flag,
 * location, file status, timestamps, duration, name and segment groups, with no logic or
 * validation of its own.
 */
using System;

namespace Pelberia.Editor.Infrastructure.Services.Media.Lookup
{
    public class MediaAssetInfoState
    {
        public string AssetId { get; set; }

        public bool Unresolved { get; set; }

        public AssetLocation Location { get; set; }

        public AssetFileStatus FileStatus { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime LastModifiedDate { get; set; }

        public double Duration { get; set; }
        public string Name { get; set; }


        public Pelberia.Asset.DownloadClient.AssetDownloader.SegmentGroup[] Segments { get; set; }
    }
}
