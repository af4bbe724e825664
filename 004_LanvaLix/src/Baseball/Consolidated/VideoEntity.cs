/*
 * Describes one video asset as a document: its identity, owner, deletion state, optional UTC start
 * and end, offsets of interest, frame rate, file and location type, variants, angle ids and event
 * numbering. It implements IApiEntity and IDocument.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Assets;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated
{
    public class VideoEntity : IApiEntity, IDocument
    {
        public string Id { get; set; }
        public uint Iid { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Deleted is a non-nullable DateTime, so it reads as DateTime.MinValue when never set, and
        /// IsDeleted is the separate flag.
        /// </summary>
        public DateTime Deleted { get; set; }
        public bool Internal { get; set; }
        public OwnerRef Owner { get; set; }
        public DateTime Updated { get; set; }

        public DateTime? UtcTimeStart { get; set; }
        public DateTime? UtcTimeEnd { get; set; }
        /// <summary>
        /// The offsets are ulong, so they cannot be negative.
        /// </summary>
        public ulong InterestedMillisOffsetStart { get; set; }
        public ulong InterestedMillisOffsetEnd { get; set; }

        public double FrameRate { get; set; }
        public VideoFileType VideoFileType { get; set; }

        public VideoLocationType VideoLocationType { get; set; }
        
        /// <summary>
        /// VideoVariants and VideoComponents stay null until they are assigned.
        /// </summary>
        public List<VideoVariant> VideoVariants { get; set; }
        public string AngleVideoId { get; set; }
        public string EndAngleVideoId { get; set; }

        public ulong MillisOffsetEnd { get; set; }
        public EventAssetType EventAssetType { get; set; }
        public int EventVideoNumber { get; set; }
        public List<VideoComponent> VideoComponents { get; set; }
    }
}
