/*
 * A throw within a fielding touch: throw types, target base, a legacy accuracy list, pickoff throw
 * type and throw speed.
 */
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using System.Collections.Generic;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class Thrown
    {
        public List<ThrowType> ThrowTypes {
            get;
            set;
        }

        public RunnerLocation ThrowToBase
        {
            get;
            set;
        }

        /// <summary>
        /// Fully qualified because inside this namespace the bare name ThrowAccuracy resolves to
        /// the local Source class before any imported type.
        /// </summary>
        public List<LanvaLix.Baseball.ThrowAccuracy> LegacyThrowAccuracies {
            get;
            set;
        }

        public PickOffAttemptThrowType PickOffAttemptThrowType {
            get;
            set;
        }
        public double ThrowSpeedMph
        {
            get;
            set;
        }
    }
}
