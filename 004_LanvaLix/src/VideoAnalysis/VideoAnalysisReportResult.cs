/*
 * Holds the result of comparing analysed events against logged ones. Each EventMatch pairs a
 * logged and an analysed EventInfo at a position, with a match type, validity and handedness
 * checks, and matches are also grouped by match type. PitchPickoffInfo counts pitch and pickoff
 * outcomes, and Handedness counts valid and invalid side calls for batters and pitchers.
 */
namespace LanvaLix.VideoAnalysis
{
    using System.Collections.Generic;
    using Sport;

    public class VideoAnalysisReportResult
    {
        public List<EventMatch> Matches { get; set; }
        public PitchPickoffInfo PitchPickoff { get; set; }
        public Handedness BatterHandedness { get; set; }
        public Handedness PitcherHandedness { get; set; }
        public List<EventMatchGroup> Groups { get; set; }
    }

    public class EventMatchGroup
    {
        public MatchType Type { get; set; }

        public List<EventMatch> Events { get; set; }
    }

    /// <summary>
    /// Valid plus invalid is the number of checks made: ValidCount 8 with InvalidCount 2 means 8 of
    /// 10 checks held.
    /// </summary>
    public class Handedness
    {
        public int ValidCount { get; set; }
        public int InvalidCount { get; set; }
    }

    /// <summary>
    /// The four paired counts form a 2x2 table of pitch and pickoff outcomes, with separate false
    /// positive and false negative counts for each type.
    /// </summary>
    public class PitchPickoffInfo
    {
        public int PitchPitch { get; set; }
        public int PitchPickoff { get; set; }
        public int PickoffPitch { get; set; }
        public int PickoffPickoff { get; set; }
        public int PitchFalsePositive { get; set; }
        public int PickoffFalsePositive { get; set; }
        public int PitchFalseNegative { get; set; }
        public int PickoffFalseNegative { get; set; }
    }

    public class EventMatch
    {
        public ulong Position { get; set; }

        public EventInfo Logged { get; set; }

        public EventInfo Analysed { get; set; }

        public double EventConfidence { get; set; }
        public double EventTypeConfidence { get; set; }

        public bool BatterHandednessIsValid { get; set; }
        public bool PitcherHandednessIsValid { get; set; }
        public MatchType MatchType { get; set; }

        public bool IsValid { get; set; }
    }

    public class EventInfo
    {
        public Baseball.Consolidated.Source.EventType EventType { get; set; }

        public ulong Millis { get; set; }

        public bool IsWarmup { get; set; }

        public LeftRight? PitcherSide { get; set; }

        public LeftRight? BatterSide { get; set; }

        public int EventNumInGame { get; set; }

        public double EventConfidence { get; set; }

        public double EventTypeConfidence { get; set; }
    }

    /// <summary>
    /// A single count of waiting jobs, held as a long.
    /// </summary>
    public class WaitingJobsCount
    {
        public long Count { get; set; }
    }
}
