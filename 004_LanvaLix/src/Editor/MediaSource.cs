/*
 * One media source: an identifier, its source type, and MP4 or hyper-asset segment settings that
 * may be null.
 */
namespace LanvaLix.Editor {

    public class MediaSource {
        public string MediaIdentifier { get; set; }
        public MediaSourceType SourceType { get; set; }
        public Mp4SegmentSettings Mp4SegmentSettings { get; set; }
        public HyperAssetSegmentSettings HyperAssetSegmentSettings { get; set; }
    }

}
