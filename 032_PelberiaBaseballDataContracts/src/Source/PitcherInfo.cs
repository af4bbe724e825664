/*
 * Pitcher delivery details for a pitch: arm angle, mound position, leg-kick step, delivery type,
 * throwing side and a pitch count.
 */
using LanvaLix.Baseball;
using LanvaLix.Sport;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class PitcherInfo
    {
        public ArmReleaseAngle ArmAngle {
            get;
            set;
        }

        public MoundPosition MoundPosition {
            get;
            set;
        }
        public PitcherLegKick Step {
            get;
            set;
        }
        public PitchDelivery Delivery {
            get;
            set;
        }

        public LeftRight PitchingSide {
            get;
            set;
        }
        /// <summary>
        /// PitchesCount is a plain int stored as given, not counted from pitch records here.
        /// </summary>
        public int PitchesCount {
            get;
            set;
        }
    }
}
