using System.Linq;
using System.Text;

namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining job type
    /// </summary>
    public enum JobType
    {
        /// <summary>
        /// Unknown job type
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Line-up preparation job
        /// </summary>
        LineupPrep = 1,

        #region Logging
        /// <summary>
        /// Phase 1 logging
        /// </summary>
        Phase1Logging = 5,

        /// <summary>
        /// Used to separate the Basic PI game events from P1 native normal game events
        /// </summary>
        BIPLogging = 28,

        /// <summary>
        /// Phase 1.5 logging
        /// </summary>
        Phase1_5Logging = 37,

        /// <summary>
        /// Phase 2 logging
        /// </summary>
        Phase2Logging = 6,

        /// <summary>
        /// Phase 3 logging
        /// </summary>
        Phase3Logging = 7,

        /// <summary>
        /// Phase 4 logging job
        /// </summary>
        Phase4Logging = 30,

        /// <summary>
        /// Phase 5 logging job
        /// </summary>
        Phase5Logging = 31,

        /// <summary>
        /// Send to QA
        /// </summary>
        SendToQa = 10,
        #endregion Logging

        #region Encoding
        /// <summary>
        /// Encoding job
        /// </summary>
        Encoding = 11,
        #endregion Encoding

        /// <summary>
        /// PBP (Play-by-play) and Box Score Processing job
        /// </summary>
        PbpBox = 12,

        #region Quality Assurance
        /// <summary>
        /// Phase 0 QA job
        /// </summary>
        Phase0Qa = 13,

        /// <summary>
        /// Phase A QA job
        /// </summary>
        PhaseAQA = 19,

        /// <summary>
        /// Phase C QA job
        /// </summary>
        PhaseCQA = 24,

        /// <summary>
        /// Phase D QA job
        /// </summary>
        PhaseDQA = 32,

        /// <summary>
        /// Phase E QA job
        /// </summary>
        PhaseEQA = 33,

        /// <summary>
        /// Phase B QA job
        /// </summary>
        PhaseBQA = 18,

        /// <summary>
        /// Auditor sending their project to user ops with issues
        /// </summary>
        ConflictResolution = 16,

        /// <summary>
        /// Post-game QA job
        /// </summary>
        PostGameQA = 25,
        #endregion Quality Assurance

        /// <summary>
        /// Stat calculation job
        /// </summary>
        StatCalc = 14,

        /// <summary>
        /// Publish job
        /// </summary>
        Publish = 15,

        /// <summary>
        /// Automated Quality Assurance job
        /// </summary>
        AutomatedQA = 17,

        /// <summary>
        /// External data QA job
        /// </summary>
        ExternalDataQA = 21,

        /// <summary>
        /// Values are explicit and the enum is not in numeric order, with related jobs scattered
        /// (22, 27, 23, 26). Check the full list before choosing a number. The highest used value
        /// is 42.
        /// </summary>
        VideoSync = 22,

        VideoSyncQA = 27,

        VideoAnalysis = 23,

        VideoAnalysisQA = 26,

        /// <summary>
        /// Time on ice video asset management job
        /// </summary>
        TimeOnIceVideo = 34,

        /// <summary>
        /// Home team jersey check asset management job
        /// </summary>
        HomeJerseyCheck = 35,

        /// <summary>
        /// Away team jersey check asset management job
        /// </summary>
        AwayJerseyCheck = 36,

        /// <summary>
        /// Encoding finalize
        /// </summary>
        EncodingFinalize = 20,

        /// <summary>
        /// Bench Camera Encoding Post Processing Job
        /// </summary>
        BenchCameraPrep = 29,

        // Computer Vision
        /// <summary>
        /// Computer vision Quality Assurance job
        /// </summary>
        CVQA = 38,

        /// <summary>
        /// Computer vision corrections Quality Assurance job
        /// </summary>
        CVCorrectionsQA = 39,

        /// <summary>
        /// Video post-process analysis job
        /// </summary>
        VideoAnalysisPostProcessing = 40,

        /// <summary>
        /// Values 41 and 42 are the newest. The next free value is 43.
        /// </summary>
        AutomatedDataIntegrityValidation = 41,

        DataIntegrityManualReview = 42,

        // Jobs of the internal (offline) logger, named by the baseball data provider.
        GameMapping = 43,
        GameAnalysisComputing = 44,
        PracticeSessionAnalysisComputing = 45,

        // Named by the data builders and converters of 077.
        TaggingService4 = 46,
        TaggingService4Level2 = 47,
        TaggingService4Level3 = 48,
        UnifiedTagging = 49
    }
}
