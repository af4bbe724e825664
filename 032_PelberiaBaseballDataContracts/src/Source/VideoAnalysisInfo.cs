namespace Pelberia.Baseball.DataContracts.Source
{
    /// <summary>
    /// Results from the automated video analysis for one event; each confidence value is expected
    /// to lie between 0 and 1.
    /// </summary>
    public class VideoAnalysisInfo
    {
        /// <summary>
        /// Video analysis identification for a video event
        /// </summary>
        public string VideoAnalysisEventId {
            get;
            set;
        }

        /// <summary>
        /// 0-1, confidence the video analysis has in an event
        /// 0: uncertainty
        /// 1: certainty
        /// </summary>
        public double EventConfidence {
            get;
            set;
        }

        /// <summary>
        /// 0-1, confidence the video analysis has in an event being the type it is
        /// 0: uncertainty about an event type
        /// 1: certainty about an event type
        /// </summary>
        public double EventTypeConfidence {
            get;
            set;
        }

        /// <summary>
        /// 0-1, confidence the video analysis has in detecting a pitcher's throwing side
        /// 0: uncertainty about a pitcher's side
        /// 1: certainty about a pitcher's side
        /// </summary>
        public double PitcherSideConfidence {
            get;
            set;
        }

        /// <summary>
        /// 0-1, confidence the video analysis has in detecting a batter's hitting side
        /// 0: uncertainty about a batter's side
        /// 1: certainty about a batter's side
        /// </summary>
        public double BatterSideConfidence {
            get;
            set;
        }

        /// <summary>
        /// 0-1, confidence the video analysis has in detecting a pitch's kind (game vs practice)
        /// 0: uncertainty about a pitch being a game or a practice
        /// 1: certainty about a pitch being a game or a practice
        /// </summary>
        public double PitchDeliveryConfidence {
            get;
            set;
        }

        /// <summary>
        /// 0-1, confidence the video analysis has in detecting an arm angle
        /// 0: uncertainty about an arm angle
        /// 1: certainty about an arm angle
        /// </summary>
        public double ArmAngleConfidence {
            get;
            set;
        }

        /// <summary>
        /// true if a pitch's kind is warm-up
        /// </summary>
        public bool IsWarmup {
            // Relates to PitchDeliveryConfidence, though the two are set independently.
            get;
            set;
        }

        /// <summary>
        /// Version of the video analysis model
        /// </summary>
        public string ModelVersion {
            // Store this with the scores, since confidences from different model versions may not
            // be comparable.
            get;
            set;
        }
    }
}
