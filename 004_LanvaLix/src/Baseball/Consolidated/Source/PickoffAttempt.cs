/*
 * Describes a pickoff throw: its time, the throwing and receiving fielders as both lineup entries
 * and defensive positions, the target, throw type and result. It also holds separate pitcher and
 * catcher attempt types with an IsCatcher flag, plus the throw details and the catch. None of
 * these paired values are checked against each other.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class PickoffAttempt
    {
        public long PickoffAttemptTimeMillis { get; set; }

        public LineupEntry FromFielder { get; set; }

        public LineupEntry ToFielder { get; set; }

        public RunnerLocation ToLocation { get; set; }

        public PickoffAttemptThrowType AttemptThrowType { get; set; }

        public PickoffAttemptResult AttemptResult { get; set; }

        public PickoffAttemptTypeCatcher AttemptTypeCatcher { get; set; }

        public PickoffAttemptTypePitcher AttemptTypePitcher { get; set; }

        public PickoffType Event { get; set; }

        public bool IsCatcher { get; set; }

        public DefensePosition PlayerMakingThrow { get; set; }

        public DefensePosition PlayersReceivingThrow { get; set; }

        public ThrowDetails ThrowDetails { get; set; }

        /// <summary>
        /// LegacyToLocation shares the type of ToLocation but is stored independently.
        /// </summary>
        public RunnerLocation LegacyToLocation { get; set; }
        
        public CatchDescription CatchDescription { get; set; }
    }
}
