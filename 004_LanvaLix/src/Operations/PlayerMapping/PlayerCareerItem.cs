using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Operations.PlayerMapping;

/// <summary>
/// Represents a single team and league entry in a player's career timeline.
/// </summary>
public class PlayerCareerItem
{
    /// <summary>
    /// A reference to the player.
    /// </summary>
    public PlayerRef Player { get; set; }

    /// <summary>
    /// A reference to the team for this career item.
    /// </summary>
    public TeamRef Team { get; set; }

    /// <summary>
    /// A reference to the season for this career item.
    /// </summary>
    public BasicMonikerRef Season { get; set; }

    /// <summary>
    /// A reference to the league for this career item.
    /// </summary>
    public MonikerRef League { get; set; }

    /// <summary>
    /// The order of the career item in the player's timeline.
    /// </summary>
    public ushort Order { get; set; }

    /// <summary>
    /// The player's shirt number for this career item.
    /// </summary>
    public List<PlayerJersey> JerseyHistory { get; set; } = new();
}
