using System.Collections.Generic;
using LanvaLix.Security;

namespace LanvaLix.Operations.PlayerTracking;

/// <summary>
/// Represents the header of a CV tracking data file.
/// </summary>
public class CVTrackingHeader : ApiEntity
{
    /// <summary>
    /// The game reference for this tracking data.
    /// </summary>
    public DocumentRef Game { get; set; }
    
    /// <summary>
    /// The URL to the video asset used for tracking.
    /// </summary>
    public string VideoUrl { get; set; }
    
    /// <summary>
    /// The video frames per second.
    /// </summary>
    public int VideoFps { get; set; }
    
    /// <summary>
    /// The metadata about the court, if applicable.
    /// </summary>
    public CourtMetadata CourtMetadata { get; set; }
    
    /// <summary>
    /// The team index for the away team.
    /// </summary>
    public int AwayTeamIndex { get; set; }
    
    /// <summary>
    /// The team index for the home team.
    /// </summary>
    public int HomeTeamIndex { get; set; }
    
    /// <summary>
    /// The screen boundary coordinates for the tracking data.
    /// </summary>
    public ScreenBoundary ScreenBoundary { get; set; }
    
    /// <summary>
    /// The location info about the players shown in the tracking data to evaluate.
    /// </summary>
    public List<PlayerScreenshotLocationInfo> PlayersLocationInfo { get; set; }

    /// <summary>
    /// The frameIndex of the last frame of data we got for this match
    /// started from 0 for the first frame
    /// </summary>
    public int LastFrameIndex { get; set; }

    /// <summary>
    /// The timestamp of the last video frame of data we got for this match
    /// </summary>
    public long LastFrameTimestamp { get; set; }
}

/// <summary>
/// FrameTimestamp and FrameIndex are both nullable, so a sample may be located by either one.
/// BoundingBox uses the same list form as CVCoordinates.
/// </summary>
public class PlayerScreenshotLocationInfo
{
    public long? FrameTimestamp { get; set; }
    public int? FrameIndex { get; set; }
    public List<decimal> BoundingBox { get; set; }
    public PlayerScreenshotInfo PlayerScreenshotInfo { get; set; }
}

/// <summary>
/// Identifies a player by ID or by team and jersey. All three are optional.
/// </summary>
public class PlayerScreenshotInfo
{
    public string PlayerId { get; set; }
    public int? TeamIndex { get; set; }
    public string JerseyNumber { get; set; }
}

/// <summary>
/// Represents the metadata about the court for tracking data.
/// </summary>
public class CourtMetadata
{
    /// <summary>
    /// The length of the court.
    /// </summary>
    public int Length { get; set; }
    
    /// <summary>
    /// The width of the court.
    /// </summary>
    public int Width { get; set; }
    
    /// <summary>
    /// The rule type for the court.
    /// </summary>
    public string RuleType { get; set; }
}
