/*
 * Locates an MP4 segment of a game by its duration and its segment and sequence start times.
 */
namespace LanvaLix.Editor {

    public class Mp4SegmentSettings {
        public DocumentRef Game { get; set; }

        public uint Duration { get; set; }

        public ulong SegmentStartTime { get; set; }

        public uint SequenceStartTime { get; set; }
    }

}
