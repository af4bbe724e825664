/*
 * A stored chance issue with optional issue and clip time windows, offensive and defensive player
 * id lists, correction and flag audit fields, and markers for segment starts and ends.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Security;

namespace LanvaLix.Operations.PlayerTracking.PTG;

public class PtgChanceIssue : ApiEntity
{
    public string HeaderId { get; set; }
    /// <summary>
    /// Each bound is nullable, so either end of the issue or clip window can be left unset.
    /// </summary>
    public TimeSpan? IssueStart { get; set; }
    public TimeSpan? IssueEnd { get; set; }
    public TimeSpan? ClipStart { get; set; }
    public TimeSpan? ClipEnd { get; set; }
    public PtgIssueType Type { get; set; }
    /// <summary>
    /// Both player id lists start empty rather than null, so items can be added to them without a
    /// null check.
    /// </summary>
    public List<string> DefPlayersIds { get; set; } = new();
    public List<string> OffPlayersIds { get; set; } = new();
    public string OffTeamId { get; set; }
    public string DefTeamId { get; set; }
    /// <summary>
    /// This is paired with CorrectedBy, and the flag timestamp is paired with FlagChangedBy.
    /// </summary>
    public DateTime? CorrectedAt { get; set; }
    public UserRef CorrectedBy { get; set; }
    public int IssueNumber { get; set; }
    public string PelberiaString { get; set; }
    public string PelberiaPossessionId { get; set; }
    public string ChanceCreatorId { get; set; }
    public string ChanceUserId { get; set; }
    public bool IsFlagged { get; set; }
    public UserRef FlagChangedBy { get; set; }
    public DateTime? FlagChangedAt { get; set; }
    public bool IsClipStartEndSetByGT { get; set; }
    public bool StartsSegment { get; set; }
    public bool EndsSegment { get; set; }
    public string AssetId { get; set; }
}
