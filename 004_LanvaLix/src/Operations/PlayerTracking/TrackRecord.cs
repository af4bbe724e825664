using System;

namespace LanvaLix.Operations.PlayerTracking;

/// <summary>
/// No rule here requires EndTime to be at or after StartTime. Duration is only derivable as EndTime
/// minus StartTime.
/// </summary>
public class TrackRecord
{
    /// <summary>
    /// The start of when that operator began its tracking issue adjustments.
    /// </summary>
    public DateTime StartTime { get; set; }
    
    /// <summary>
    /// The end of when that operator ended its tracking issue adjustments.
    /// </summary>
    public DateTime EndTime { get; set; }
    
    /// <summary>
    /// The operator for this track record.
    /// </summary>
    public Security.UserRef User { get; set; }
    
    /// <summary>
    /// The category of time spent by the operator for this track record.
    /// </summary>
    public TimeCategory TimeCategory { get; set; }
}
