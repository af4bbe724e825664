/*
 * Holds one player mapping candidate as references to a player, team, league and season. It also
 * carries a comment, who skipped it, who claimed it and when, a priority, conference and
 * competition IDs and a permission flag, and it inherits the rest from ApiEntity.
 */
using System;

using LanvaLix.Sport;

namespace LanvaLix.Basketball;

public class PlayerMappingCandidate : ApiEntity
{
    public PlayerRef Player { get; set; }

    public TeamRef Team { get; set; }

    public MonikerRef League { get; set; }

    public BasicMonikerRef Season { get; set; }

    public string Comment { get; set; }

    public string[] SkippedBy { get; set; }

    public DocumentRef ClaimedBy { get; set; }

    /// <summary>
    /// Not nullable, so if nothing sets it, it reads as DateTime.MinValue rather than null.
    /// </summary>
    public DateTime ClaimedAt { get; set; }

    public uint Priority { get; set; }

    public string ConferenceId { get; set; }

    public string CompetitionId { get; set; }

    public bool HasPermission { get; set; }
}
