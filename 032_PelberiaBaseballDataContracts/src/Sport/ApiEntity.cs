using System;
using LanvaLix;

namespace Pelberia.Baseball.DataContracts.Sport
{
    public class GhostRunnerA : Player { }
    public class GhostRunnerB : Player { }
    public class GhostRunnerC : Player { }
}

namespace Pelberia.Baseball.DataContracts
{
    /// <summary>
    /// A video clip tied to an event. The millisecond offsets mark the part of interest within the
    /// source video, and the variants hold the playable endpoints read by GetVideoUrl.
    /// </summary>
    public class VideoEntity: IApiEntity, IDocument
    {
        public string Id { get; set; }
        public uint Iid { get; set; }
 
        public ulong InterestedMillisOffsetStart { get; set; }
        public ulong InterestedMillisOffsetEnd { get; set; }
        public string AngleVideoId { get; set; }
        public LanvaLix.Sport.EventAssetType EventAssetType { get; set; }
        public int EventVideoNumber { get; set; }
        public DateTime? UtcTimeStart { get; set; }
        public DateTime? UtcTimeEnd { get; set; }
        public OwnerRef Owner { get; set; }
        public DateTime Updated { get; set; }
        public LanvaLix.Baseball.Consolidated.Source.VideoFileType VideoFileType { get; set; }
        public LanvaLix.Baseball.Consolidated.Source.VideoLocationType VideoLocationType { get; set; }

        public System.Collections.Generic.List<Source.VideoVariant> VideoVariants { get; set; }
        public System.Collections.Generic.List<Assets.VideoComponent> VideoComponents { get; set; }
    }

    

}
