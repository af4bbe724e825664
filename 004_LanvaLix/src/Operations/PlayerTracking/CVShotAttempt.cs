namespace LanvaLix.Operations.PlayerTracking
{
    /// <summary>
    /// Clock, Duration and Period are plain ints with no unit or range enforced. Period defaults to
    /// 0 when it is not set.
    /// </summary>
    public class CVShotAttempt
    {
        /// <summary>
        /// The possession id of this shot attempt. Matches the possession id of the possession item in the data file.
        /// </summary>
        public string PossessionId { get; set; }
        
        /// <summary>
        /// The UTC time the shot attempt was captured in the video feed.
        /// </summary>
        public System.DateTime UTC { get; set; }
        
        /// <summary>
        /// The clock at the time of the shot attempt start.
        /// </summary>
        public int Clock { get; set; }
        
        /// <summary>
        /// The duration of the shot attempt in the current period.
        /// </summary>
        public int Duration { get; set; }
        
        /// <summary>
        /// The player that was the last one in possession of the ball to make the shot attempt.
        /// </summary>
        public CVPlayer Player { get; set; }
        
        /// <summary>
        /// The type of the shot attempt.
        /// </summary>
        public CVShotType ShotType { get; set; }
        
        /// <summary>
        /// The result of the shot attempt.
        /// </summary>
        public CVShotResult Result { get; set; }
        
        /// <summary>
        /// The period in which the shot attempt was taken.
        /// Only needed if logging was done in MovingClock or JumpBallMovingClock mode).
        /// </summary>
        public int Period { get; set; }    
    }
}
