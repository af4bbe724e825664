using LanvaLix.Security;

namespace LanvaLix.Operations.PlayerTracking;

/// <summary>
/// Represents a fix applied to the issue over a player tracking data for a given frame range.
/// </summary>
public class FrameRangeFix
{
    /// <summary>
    /// The starting frame index of the fix time.
    /// </summary>
    public int StartFrame { get; set; }
    
    /// <summary>
    /// The ending frame index of the fix time.
    /// </summary>
    public int EndFrame { get; set; }
    
    /// <summary>
    /// The jersey number of the player associated with the issue, if applicable.
    /// </summary>
    public string Jersey { get; set; }
    
    /// <summary>
    /// The team index of the player associated with the issue, if applicable.
    /// 0 - Away team; 1 - Home; Null if player's unknown.
    /// </summary>
    public int? TeamIndex { get; set; }

    /// <summary>
    /// The indicator is player has a posession or not.
    /// </summary>
    public bool? BallPossession { get; set; }

    /// <summary>
    /// Indicator is no player with a ball was recognized.
    /// </summary>
    public bool? NoBallHandler { get; set; }

    /// <summary>
    /// Indicates if the ball holder was off screen during a possession.
    /// This flag suggests the user cannot confirm which player has the ball, but can evaluate if one of the visible players
    /// has the ball, or if no one does.
    /// </summary>
    public bool? BallHandlerOffScreen { get; set; }

    /// <summary>
    /// The coordinates of the ball in the video frame.
    /// </summary>
    public CVCoordinates Location { get; set; }
}
