using System;
using System.Collections.Generic;

namespace LanvaLix.Operations.PlayerTracking;

/// <summary>
/// Represents a single tracking item in the player tracking system, containing information about a player's position and movement.
/// </summary>
public class CVTrackingItem : ApiEntity
{
    /// <summary>
    /// Reference to the tracking header.
    /// </summary>
    public string CVTrackingHeaderId { get; set; }
    
    /// <summary>
    /// Video frame index.
    /// </summary>
    public int FrameIndex { get; set; }
    
    /// <summary>
    /// Current UTC time in UnixTime.
    /// </summary>
    public long FrameTimestamp { get; set; }
    
    /// <summary>
    /// Current video time in TimeSpan from the video start.
    /// </summary>
    public TimeSpan GameClock { get; set; }
    
    /// <summary>
    /// Current time on the shot clock.
    /// </summary>
    public TimeSpan? ShotClock { get; set; }
    
    /// <summary>
    /// Current wall clock time.
    /// </summary>
    public DateTime? WallClock { get; set; }
    
    /// <summary>
    /// Current UTC time.
    /// </summary>
    public DateTime? UTC { get; set; }
    
    /// <summary>
    /// Period of the game.
    /// </summary>
    public int Period { get; set; }
    
    /// <summary>
    /// Period's type of the game.
    /// </summary>
    public PeriodType PeriodType { get; set; }
    
    /// <summary>
    /// Indicator if the game clock is stopped.
    /// </summary>
    public bool GameClockStopped { get; set; }
    
    /// <summary>
    /// Competitors participating in the game.
    /// </summary>
    public List<CVCompetitor> Competitors { get; set; }
    
    /// <summary>
    /// List of players on the court.
    /// </summary>
    public List<CVPlayerTrackingItem> Players { get; set; }
    
    /// <summary>
    /// Coordinates of the ball.
    /// </summary>
    public CVCoordinates BallLocation { get; set; }
    
    /// <summary>
    /// Projection matrix for mapping coordinates on screen to court coordinates.
    /// </summary>
    public List<decimal> ProjectionMatrix { get; set; }
    
    /// <summary>
    /// Attempt to shoot (shot or free throw).
    /// </summary>
    public CVShotAttempt ShotAttempt { get; set; }
    
    /// <summary>
    /// Indicates whether this is a correction item.
    /// </summary>
    public bool IsCorrection { get; set; }
}
