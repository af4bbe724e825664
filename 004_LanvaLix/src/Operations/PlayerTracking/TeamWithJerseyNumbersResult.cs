using System.Collections.Generic;

namespace LanvaLix.Operations.PlayerTracking;

// Represents a team in the game and the players in the game
public class TeamWithJerseyNumbersResult
{
    // represents index of this team; 0 represents team that started on the away side of the court
    // if last period is played on the same side of the court as the start of the game, this indexes will remain the same to make possession ID generation easier
    // for the teams that start playing on the far side of the court from the camera, Player CoordinateX will be negative
    public int TeamIndex { get; set; }

    /// <summary>
    /// Jersey entries are nullable, so a player without a recognised number still takes a slot.
    /// </summary>
    public List<int?> Jerseys { get; set; }
}
