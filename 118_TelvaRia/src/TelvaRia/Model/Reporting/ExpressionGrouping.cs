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
    Team = 4
}
