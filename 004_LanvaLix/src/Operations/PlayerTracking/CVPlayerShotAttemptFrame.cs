/*
 * Records one frame of a shot attempt: item id, frame index, shot clock as text, an optional team
 * index and a jersey.
 */
namespace LanvaLix.Operations.PlayerTracking
{
    public class CVPlayerShotAttemptFrame
    {
        public string CVTrackingItemId { get; set; }
        public int FrameIndex { get; set; }
        public string ShotClock { get; set; }
        public int? TeamIndex { get; set; }
        public string Jersey { get; set; }
    }
}
