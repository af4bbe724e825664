namespace TelvaRia.Model.DataFilters.Possession;

/// <summary>
/// Values start at 1, so a zero value matches neither member.
/// </summary>
public enum PossessionFilterItem
{
    Possession = 1,
    NonPossession = 2,

    /// <summary>Events with a field goal attempt.</summary>
    FgAttempt = 3
}
