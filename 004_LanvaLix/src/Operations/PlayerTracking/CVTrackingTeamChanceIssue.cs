using LanvaLix.Security;

namespace LanvaLix.Operations.PlayerTracking;

/// <summary>
/// Represents an issue identified in player tracking data.
/// </summary>
public class CVTrackingShotAttemptIssue : CVTrackingIssue
{
    /// <summary>
    /// Reference to shot attempt found in a possession.
    /// </summary>
    public CVShotAttempt ShotAttemptFromPossession { get; set; }
}

/// <summary>
/// Represents a team chance issue identified in player tracking data.
/// </summary>
public class CVTrackingTeamChanceIssue : CVTrackingIssue
{
    /// <summary>
    /// Reference to team chance found in a possession.
    /// </summary>
    public string ChanceId { get; set; }
}
