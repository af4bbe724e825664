/*
 * Describes one video asset as an ApiEntity: its user and team, the game or practice session it
 * belongs to, and the server holding it. It also holds upload flags and progress, and media facts
 * such as size, length, bit rate, dimensions and frame rate. Its angle, angle index, segment
 * number, ordering, recording source and error text are kept as well.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Security;
using LanvaLix.Sport;

namespace LanvaLix.Assets
{
    public class Asset : ApiEntity
    {
        public UserRef User { get; set; }
        public MonikerRef Team { get; set; }
        public GameRef Game { get; set; }
        /// <summary>
        /// These three flags are marked Obsolete, so any use of them draws a warning; Game and
        /// PracticeSession remain as links.
        /// </summary>
        [Obsolete("Flag is not used")] public bool IsPractice { get; set; }
        [Obsolete("Flag is not used")] public bool IsGame { get; set; }
        [Obsolete("Flag is not used")] public bool IsExhibition { get; set; }
        public DocumentRef PracticeSession { get; set; }
        public ServerAssetRef Server { get; set; }
        public DateTime Created { get; set; }
        public bool Upload { get; set; }
        public bool Uploaded { get; set; }
        public float UploadProgress { get; set; }
        public long SizeOnDisk { get; set; }

        public string Name { get; set; }
        public RecordingSource Source { get; set; }
        public string AssetId { get; set; }
        public string Error { get; set; }
        public TimeSpan Length { get; set; }

        public uint SegmentNumber { get; set; }

        public IEnumerable<string> EventHistory { get; set; }

        public BasicMonikerRef Angle { get; set; }

        public int AngleIndex { get; set; }

        public long OriginalFileSize { get; set; }

        public double BitRateMbs { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public double Fps { get; set; }

        //angle player owner. sortby
        public int Order { get; set; }

        public SourceInfo SourceInfo { get; set; }
    }
}
