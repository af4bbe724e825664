namespace TelvaRia.Model.HeatMap.Contracts;

/// <summary>
/// The LeagueAverage variants add a league average to the NoDetails and Default templates.
/// </summary>
public enum ZoneTemplateType
{
    Default,
    NoDetails,
    NoDetailsWithLeagueAverage,
    DefaultWithLeagueAverage,

    // The zone labels of the multigame shot chart: field goals made/attempted, attempts, players.
    FieldGoals,
    FieldGoalsAttempted,
    Players
}
