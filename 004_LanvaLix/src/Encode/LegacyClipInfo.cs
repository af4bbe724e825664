/*
 * Identifies a clip by game Iid and a possession or segment event id.
 */
namespace LanvaLix.Encode
{
    public class LegacyClipInfo
    {
        public string GameIid { get; set; }
        public string PossessionEventId { get; set; }
        public string SegmentEventId { get; set; }
    }
}
