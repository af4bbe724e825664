using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.DataContracts.Source
{
    /// <summary>
    /// One pickoff attempt: the target base and the kind of attempt.
    /// </summary>
    public class PickoffAttempt
    {
        public RunnerLocation ToLocation {
            get;
            set;
        }

        public PickoffType Event
        {
            get;
            set;
        }

        //not deducible from the pickoff type; eg: a PitcherToBaseCS is possible
        //a catcher can cause a pickoff attempt (instead of a pitcher)
        public bool IsCatcher {
            get;
            set;
        }

        /// <summary>
        /// Same type as ToLocation, carried separately so that older consumers still get their
        /// value.
        /// </summary>
        public RunnerLocation LegacyToLocation
        {
            get;
            set;
        }
    }
}
