/*
 * Video span of a practice event: an asset id with unsigned start and end times.
 */
namespace LanvaLix.Editor {

    public sealed class PracticeSessionEventVideo {
        public string AssetId { get; set; }
        public uint StartTime { get; set; }
        public uint EndTime { get; set; }
    }

}
