using System.Collections.Generic;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class Runners
    {
        //these configurations are not deducible (ie, if a player is on 3rd, you don't know he was already on base)
        //but saving it with the data means we don't need to trace every play back to find out the start/end runners
        public RunnerConfiguration RunnerConfigurationStart {
            get;
            set;
        }
        public RunnerConfiguration RunnerConfigurationEnd {
            get;
            set;
        }

        /// <summary>
        /// Both lists may be null when no data was recorded.
        /// </summary>
        public List<RunnerAdvancedTags> AdvancedTags {
            get;
            set;
        }

        public List<RunnerMovement> AllMovements {
            get;
            set;
        }

        /// <summary>
        /// Likely to match RunnerConfigurationStart, but nothing here enforces that, so both should
        /// be filled.
        /// </summary>
        public RunnerConfiguration PrevEventRunners {
            get;
            set;
        }
    }
}
