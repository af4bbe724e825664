/*
 * Carries the same measured catcher fields as CatcherInfo, with matching names and types, but
 * drops the yes/no flags and the setup location. Because every field is a value type, a zero
 * cannot be told apart from a value that was never sent.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class CatcherInfoPhase3
    {
        public int CatcherPopTimeMillis { get; set; }
        public double CatcherBasePositionX { get; set; }
        public double CatcherBasePositionY { get; set; }
        public double CatcherBasePositionZ { get; set; }
        public double CatcherCatchPositionX { get; set; }
        public double CatcherCatchPositionY { get; set; }
        public double CatcherCatchPositionZ { get; set; }
        public long CatcherExchangeTime { get; set; }
        public double CatcherThrowPositionX { get; set; }
        public double CatcherThrowPositionY { get; set; }
        public double CatcherThrowPositionZ { get; set; }
        public double CatcherReleaseSpeedMph { get; set; }
        /// <summary>
        /// As in CatcherInfo, the three coefficients for each axis are separate properties, so
        /// copying between the two types means mapping each one by name.
        /// </summary>
        public double CatcherThrowTrajectoryXc0 { get; set; }
        public double CatcherThrowTrajectoryXc1 { get; set; }
        public double CatcherThrowTrajectoryXc2 { get; set; }
        public double CatcherThrowTrajectoryYc0 { get; set; }
        public double CatcherThrowTrajectoryYc1 { get; set; }
        public double CatcherThrowTrajectoryYc2 { get; set; }
        public double CatcherThrowTrajectoryZc0 { get; set; }
        public double CatcherThrowTrajectoryZc1 { get; set; }
        public double CatcherThrowTrajectoryZc2 { get; set; }
        public long CatcherTimeToBaseMillis { get; set; }
    }
}
