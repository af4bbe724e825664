/*
 * Describes encoded media assets for one game and camera angle: EncodedAssets holds the game id,
 * the angle name and id, an optional angle index and a storage server name, and it lists
 * EncodedAsset entries that each carry an id, a file name, a size and optional video properties.
 */
using LanvaLix.Baseball.Consolidated.Source;
using System.Collections.Generic;

namespace LanvaLix.Operations
{
    public class EncodedAssets
    {
        public uint iGameID { get; set; }

        public string strAngle { get; set; }

        public uint AngleId { get; set; }

        /// <summary>
        /// Nullable, so a missing index stays distinct from index 0.
        /// </summary>
        public uint? AngleIndex { get; set; }

        public string storageServerName { get; set; }

        public List<EncodedAsset> Assets { get; set; }
    }

    public class EncodedAsset
    {
        public string AssetId { get; set; }
        public string FileName { get; set; }
        public ulong FileSize { get; set; }

        /// <summary>
        /// Each media property is nullable on its own, so any of them may be absent while the
        /// others are set.
        /// </summary>
        public double? Bitrate { get; set; }
        public int? VideoWidth { get; set; }
        public int? VideoHeight { get; set; }
        public double? VideoDuration { get; set; }
        public string VideoFormat { get; set; }

    }
}
