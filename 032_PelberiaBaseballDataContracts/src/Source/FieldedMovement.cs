/*
 * Fielder movement on a play: independent direction flags, so MovingIn and MovingLeft can both be
 * set, plus top speed and distance covered.
 */
namespace Pelberia.Baseball.DataContracts.Source
{
    public class FieldedMovement
    {
        public bool Comebacker {
            get;
            set;
        }

        public bool MovingIn {
            get;
            set;
        }

        public bool MovingBack {
            get;
            set;
        }

        public bool MovingLeft {
            get;
            set;
        }

        public bool MovingRight {
            get;
            set;
        }

        /// <summary>
        /// Speed and distance are doubles named in mph and feet, reading 0 when unmeasured.
        /// </summary>
        public double MaxSpeedMph
        {
            get;
            set;
        }

        public double TotalDistanceCoveredFeet
        {
            get;
            set;
        }
    }
}
