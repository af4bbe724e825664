using System.Collections.Generic;

namespace LanvaLix.Baseball.Consolidated.Source
{
    /// <summary>
    /// Runners for one event, by base and as a full list of movements.
    /// </summary>
    public class Runners
    {
        public RunnerMovement RunnerAtBat { get; set; }
        public RunnerMovement RunnerOnFirst { get; set; }
        public RunnerMovement RunnerOnSecond { get; set; }
        public RunnerMovement RunnerOnThird { get; set; }
        public RunnerConfiguration RunnerConfigurationStart { get; set; } // Holds the runners on base at the beginning of a play/event
        public RunnerConfiguration RunnerConfigurationEnd { get; set; }  // Holds the runners on base at the end of a play/event
        public List<RunnerAdvancedTags> AdvancedTags { get; set; }
        public List<RunnerMovement> AllMovements { get; set; }
        /// <summary>
        /// Nullable entries in this configuration mark empty bases.
        /// </summary>
        public RunnerConfiguration EventRunners { get; set; }
        public RunnerConfiguration PrevEventRunners { get; set; }   // The runners on base going into this event.
        /// <summary>
        /// Nullable, so there may be no on-deck entry.
        /// </summary>
        public LineupEntry? EventOnDeck { get; set; }
    }
}
