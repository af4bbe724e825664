/*
 * Records one baseball event detected from video of a game: its start timestamp in an asset from a
 * given camera angle, its event type, pitcher and batter sides, warmup flag, pitch delivery and
 * arm angle. Each detected value comes with its own confidence score, and the sides, delivery and
 * arm angle are nullable so they can be left unset. A version string for the producing model and a
 * deletion flag with a time are kept alongside.
 */
namespace LanvaLix.VideoAnalysis
{
    using System;
    using LanvaLix.Baseball;
    using LanvaLix.Baseball.Consolidated.Source;
    using LanvaLix.Sport;

    public class AnalysedBaseballEvent:IApiEntity, IDocument
    {
        public DateTime Updated { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime Deleted { get; set; }

        public OwnerRef Owner { get; set; }

        public bool Internal { get; set; }

        public string Id { get; set; }

        public uint Iid { get; set; }

        public string GameId { get; set; }

        public string AssetId { get; set; }

        public string JobId { get; set; }

        public VideoCameraAngle AssetAngle { get; set; }

        public ulong EventStartTimestamp { get; set; }

        public double EventConfidence { get; set; }

        public AnalysedBaseballEventType EventType { get; set; }

        public double EventTypeConfidence { get; set; }

        public LeftRight? PitcherSide { get; set; }

        public double PitcherSideConfidence { get; set; }

        public LeftRight? BatterSide { get; set; }

        public double BatterSideConfidence { get; set; }

        public bool IsWarmup { get; set; }

        public PitchDelivery? PitchDelivery { get; set; }

        public double PitchDeliveryConfidence { get; set; }

        public ArmReleaseAngle? ArmAngle { get; set; }

        public double ArmAngleConfidence { get; set; }
        
        public string ModelVersion { get; set; }
    }
}
