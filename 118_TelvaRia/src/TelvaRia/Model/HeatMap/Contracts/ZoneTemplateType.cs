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
    Players,

    // The templates the heat map legend and zones layer (116) use.
    None,
    Large,
    Shooting,
    ShootingLeagueAverage,
    ShootingWithoutDefaults,
    ShootingWithoutDefaults_LeagueAverage
}
