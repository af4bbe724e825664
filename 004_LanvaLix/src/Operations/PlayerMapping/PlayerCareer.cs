using System.Collections.Generic;

namespace LanvaLix.Operations.PlayerMapping;

/// <summary>
/// PlayerCareer tracks a player's career timeline across teams and leagues.
/// It captures the progression of a player's journey through different organizations.
/// </summary>
public class PlayerCareer : ApiEntity
{
    /// <summary>
    /// Items represents the sequential list of teams/leagues the player has been associated with.
    /// This tracks his ecology progression.
    /// </summary>
    public List<PlayerCareerItem> Items { get; set; }
}
