/*
 * Tracked catcher measurements for one play: block, drop, frame and throw flags, timing values,
 * base, catch and throw positions, release speed and per-axis throw trajectory values. Every
 * member is a non-nullable value type, so a missing measurement reads as 0 or false, the same as a
 * measured zero.
 */
namespace Pelberia.Baseball.DataContracts.Source
{
    public class CatcherInfo
    {
        public bool CatcherBlock {
            get;
            set;
        }

        public bool CatcherDrop {
            get;
            set;
        }

        public bool CatcherFrame {
            get;
            set;
        }

        public bool CatcherThrow {
            get;
            set;
        }

        public long CatcherPopTimeMillis {
            get;
            set;
        }

        /// <summary>
        /// Positions come as three doubles per point, X, Y and Z, for the base, catch and throw
        /// points.
        /// </summary>
        public double CatcherBasePositionX {
            get;
            set;
        }

        public double CatcherBasePositionY {
            get;
            set;
        }

        public double CatcherBasePositionZ {
            get;
            set;
        }

        public double CatcherCatchPositionX {
            get;
            set;
        }

        public double CatcherCatchPositionY {
            get;
            set;
        }

        public double CatcherCatchPositionZ {
            get;
            set;
        }

        /// <summary>
        /// CatcherExchangeTime carries no unit in its name, unlike the Millis-suffixed pop time and
        /// time-to-base values.
        /// </summary>
        public long CatcherExchangeTime {
            get;
            set;
        }

        public double CatcherThrowPositionX {
            get;
            set;
        }

        public double CatcherThrowPositionY {
            get;
            set;
        }

        public double CatcherThrowPositionZ {
            get;
            set;
        }

        public double CatcherReleaseSpeedMph {
            get;
            set;
        }

        /// <summary>
        /// Throw trajectory is stored as three values, indexed 0 to 2, for each of the X, Y and Z
        /// axes, nine doubles in all.
        /// </summary>
        public double CatcherThrowTrajectoryXc0 {
            get;
            set;
        }

        public double CatcherThrowTrajectoryXc1 {
            get;
            set;
        }

        public double CatcherThrowTrajectoryXc2 {
            get;
            set;
        }

        public double CatcherThrowTrajectoryYc0 {
            get;
            set;
        }

        public double CatcherThrowTrajectoryYc1 {
            get;
            set;
        }

        public double CatcherThrowTrajectoryYc2 {
            get;
            set;
        }

        public double CatcherThrowTrajectoryZc0 {
            get;
            set;
        }

        public double CatcherThrowTrajectoryZc1 {
            get;
            set;
        }

        public double CatcherThrowTrajectoryZc2 {
            get;
            set;
        }

        public long CatcherTimeToBaseMillis {
            get;
            set;
        }
    }
}
