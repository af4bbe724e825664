using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaLix.Security;

namespace LanvaLix.Operations.PlayerTracking;

/// <summary>
/// Represents an issue identified in player tracking data.
/// </summary>
public class CVTrackingIssue : ApiEntity
{
    /// <summary>
    /// The ID of the CV tracking header this issue belongs to.
    /// </summary>
    public string CVTrackingHeaderId { get; set; }
    
    /// <summary>
    /// The starting frame index of the issue.
    /// </summary>
    public int StartFrame { get; set; }
    
    /// <summary>
    /// The ending frame index of the issue.
    /// </summary>
    public int EndFrame { get; set; }
    
    /// <summary>
    /// The type of issue (e.g., tracklet ID switch, player connection).
    /// </summary>
    public CVIssueType Type { get; set; }
    
    /// <summary>
    /// The tracklet ID associated with the issue, if applicable.
    /// </summary>
    public string TrackletId { get; set; }
    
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
    /// The current status of the issue.
    /// </summary>
    [DefaultValue(CVIssueStatus.Pending)]
    public CVIssueStatus Status { get; set; }
    
    /// <summary>
    /// The user who corrected this issue.
    /// </summary>
    public UserRef CorrectedBy { get; set; }
    
    /// <summary>
    /// The timestamp when this issue was corrected.
    /// </summary>
    public DateTime? CorrectedAt { get; set; }
    
    /// <summary>
    /// The user who last changed the flag's value for this issue.
    /// </summary>
    public UserRef FlagChangedBy { get; set; }
    
    /// <summary>
    /// The timestamp when the flag's value was last changed for this issue.
    /// </summary>
    public DateTime? FlagChangedAt { get; set; }
    
    /// <summary>
    /// Represents all the fixes to the original issue data.
    /// </summary>
    public List<FrameRangeFix> Fixes { get; set; }

    /// <summary>
    /// The sequential number of the issue within the tracking data, used for reporting purposes.
    /// </summary>
    public int IssueNumber { get; set; }

    /// <summary>
    /// Indicates if the issue has been flagged by QA reviewer as requiring attention.
    /// </summary>
    public bool IsFlagged { get; set; }

    /// <summary>
    /// List of track records associated with the issue, capturing time and categories spent by operators.
    /// </summary>
    public List<TrackRecord> TrackRecords { get; set; }
    
    /// <summary>
    /// Index that a CV issue was generated on.
    /// </summary>
    public int RunIndex { get; set; }
}
