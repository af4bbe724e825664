/*
 * One runner's movement in an event: who moved, from which base to which and how, with speeds,
 * lead distances and timing, run-scoring flags, steal and hold details, and the fielder Touches
 * along the way. EventNumInGame and Index are plain integers stored as given.
 */
using System.Collections.Generic;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class RunnerMovement
    {
        /// <summary>
        /// Player is a LineupEntry while Runner below is a separate Runner object; the two are set
        /// independently.
        /// </summary>
        public LineupEntry Player { get; set; }
        public double MaxSpeedMph { get; set; }
        public double LeadDistanceFeetPrimary { get; set; }
        public double LeadDistanceFeetSecondary { get; set; }
        public long RunnerMovementTimeMillis { get; set; }
        public RunnerLocation LocationStart { get; set; }
        public RunnerLocation LocationEnd { get; set; }
        public RunnerMovementHow How { get; set; }
        public RunnerMovementHowAttributes HowAttributes { get; set; }
        public RunnerSlide Slide { get; set; }
        public RunnerSlideAttributes SlideAttributes { get; set; }
        /// <summary>
        /// LegacyEvent keeps the movement as a RunType, alongside RunKind and Modifier.
        /// </summary>
        public RunType LegacyEvent { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Score, Rbi and Earned are independent booleans; none is derived from another here.
        /// </summary>
        public bool Score { get; set; }             
        public bool Rbi { get; set; }             
        public bool Earned { get; set; }
        public RunKind RunKind { get; set; }
        public RunModifier Modifier { get; set; }
        public RunnerHold RunnerHold { get; set; }
        public StealType StealType { get; set; }
        public TagAttempt TagAttempt { get; set; }
        /// <summary>
        /// Fully qualified to pick the LanvaLix.Baseball type over the Source ThrowAccuracy class
        /// of the same name.
        /// </summary>
        public LanvaLix.Baseball.ThrowAccuracy ThrowAccuracy { get; set; }
        public ReasonForAttempt ReasonForAttempt { get; set; }
        public RunnerDetails RunnerDetails { get; set; }
        public ResultDescription ResultDescription { get; set; }
        public HoldingRunner HoldingRunner { get; set; }
        public ThrowReception ThrowReception { get; set; }
        public Runner Runner { get; set; }
        public string Description { get; set; }
        public int EventNumInGame { get; set; }
        public int Index { get; set; }
        /// <summary>
        /// Null until assigned, so the list must be created before touches are added.
        /// </summary>
        public List<Touch> Touches { get; set; }
    }
}
