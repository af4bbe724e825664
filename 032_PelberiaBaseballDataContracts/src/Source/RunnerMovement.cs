/*
 * One runner's movement on a play: who moved, start and end locations, a legacy RunType and a
 * RunKind, the event number in the game, lead distances and top speed.
 */
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class RunnerMovement
    {
        public LineupEntry Player
        {
            get;
            set;
        }

        public RunnerLocation LocationStart {
            get;
            set;
        }

        public RunnerLocation LocationEnd {
            get;
            set;
        }

        /// <summary>
        /// LegacyEvent and RunKind are both stored; neither is derived from the other or from the
        /// locations.
        /// </summary>
        public RunType LegacyEvent {
            get;
            set;
        }

        public RunKind RunKind {
            get;
            set;
        }

        public int EventNumInGame {
            get;
            set;
        }

        /// <summary>
        /// Primary and secondary lead distances are doubles named in feet, reading 0 when unset.
        /// </summary>
        public double LeadDistanceFeetPrimary {
            get;
            set;
        }

        public double LeadDistanceFeetSecondary {
            get;
            set;
        }

        public double MaxSpeedMph
        {
            get;
            set;
        }
    }
}
