namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// What the video analysis found for one event: the model version, its event id and how
    /// confident it was about each part. Confidences of different model versions are not
    /// comparable.
    /// </summary>
    public sealed class VideoAnalysisInfo
    {
        public VideoAnalysisInfo(string modelVersion, string videoAnalysisEventId, int eventNumInGame, bool isWarmup,
            double eventConfidence, double eventTypeConfidence, double pitcherSideConfidence, double batterSideConfidence,
            double pitchDeliveryConfidence, double armAngleConfidence)
        {
            ModelVersion = modelVersion;
            VideoAnalysisEventId = videoAnalysisEventId;
            EventNumInGame = eventNumInGame;
            IsWarmup = isWarmup;
            EventConfidence = eventConfidence;
            EventTypeConfidence = eventTypeConfidence;
            PitcherSideConfidence = pitcherSideConfidence;
            BatterSideConfidence = batterSideConfidence;
            PitchDeliveryConfidence = pitchDeliveryConfidence;
            ArmAngleConfidence = armAngleConfidence;
        }

        public string ModelVersion { get; }

        public string VideoAnalysisEventId { get; }

        public int EventNumInGame { get; }

        public bool IsWarmup { get; }

        public double EventConfidence { get; }

        public double EventTypeConfidence { get; }

        public double PitcherSideConfidence { get; }

        public double BatterSideConfidence { get; }

        public double PitchDeliveryConfidence { get; }

        public double ArmAngleConfidence { get; }
    }
}
