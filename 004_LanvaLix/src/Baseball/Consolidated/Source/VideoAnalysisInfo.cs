/*
 * Results of a video analysis of an event: its Id, confidence scores for event, event type,
 * pitcher and batter side, delivery and arm angle, a warmup flag and the model version, both
 * strings nullable.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class VideoAnalysisInfo
    {
        public string? VideoAnalysisEventId { get; set; }
        public double EventConfidence { get; set; }
        public double EventTypeConfidence { get; set; }
        public double PitcherSideConfidence { get; set; }
        public double BatterSideConfidence { get; set; }
        public double PitchDeliveryConfidence { get; set; }
        public double ArmAngleConfidence { get; set; }
        public bool IsWarmup { get; set; }
        public string? ModelVersion { get; set; }
    }
}
