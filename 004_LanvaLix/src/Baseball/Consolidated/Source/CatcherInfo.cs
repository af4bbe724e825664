/*
 * Holds catcher details for an event. These are yes/no flags for blocks, drops, framing, lost
 * track, picks and throws, a setup zone, and measured figures for pop time, exchange time, time to
 * base, base, catch and throw positions, release speed and throw trajectory. Every measured field
 * is a value type, so an unset figure reads as zero rather than absent.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class CatcherInfo
    {
        public bool CatcherBlock { get; set; }

        public bool CatcherBlockMiss { get; set; }

        public bool CatcherDrop { get; set; }

        public bool CatcherFrame { get; set; }

        public bool CatcherLostTrack { get; set; }

        public bool CatcherPick { get; set; }

        public bool CatcherThrow { get; set; }

        /// <summary>
        /// Pop time is an int, while exchange time and time to base are longs, so code that moves
        /// values between them must convert types.
        /// </summary>
        public int CatcherPopTimeMillis { get; set; }

        public PitchZoneGroup CatcherSetupLocation { get; set; }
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
        /// The throw trajectory is stored as nine separate doubles, three per axis named c0 to c2,
        /// not as an array.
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
