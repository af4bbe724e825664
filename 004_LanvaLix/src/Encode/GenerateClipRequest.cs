/*
 * Asks for a clip cut from an asset between two millisecond marks, at an optional bitrate.
 */
namespace LanvaLix.Encode
{
    public class GenerateClipRequest
    {
        public string AssetId { get; set; }
        public long MillisStart { get; set; }
        public long MillisEnd { get; set; }
        public int? TargetKbps { get; set; }
        public LegacyClipInfo LegacyClipInfo { get; set; }
    }
}
