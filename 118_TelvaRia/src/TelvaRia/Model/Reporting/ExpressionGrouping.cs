namespace TelvaRia.Model.Reporting;

/// <summary>
/// Default is 0, so an unset grouping is Default.
/// </summary>
public enum ExpressionGrouping
{
    Default = 0,
    RootPlayer = 1,
    Lineup = 2,
    Game = 3,
    Team = 4,

    /// <summary>No grouping of its own: the player rows of the default grouping.</summary>
    None = Default,
    Player = Default,
    ByGame = Game,
    ByLineup = Lineup,

    /// <summary>Rows per game and opponent: grouped by game.</summary>
    GameOpponent = Game,

    /// <summary>The opponent's defense or offense: grouped by team.</summary>
    OpponentDefOff = Team,

    /// <summary>Counts the distinct games of the rows.</summary>
    GameIdCount = 5,

    /// <summary>The tag's filter groups are joined with "or".</summary>
    OR = 6
}
