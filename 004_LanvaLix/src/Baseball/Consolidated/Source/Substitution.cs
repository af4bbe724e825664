namespace LanvaLix.Baseball.Consolidated.Source;

/// <summary>
/// Values are implicit. None = 0 means there was no substitution.
/// </summary>
public enum Substitution
{
    None = 0,
    DefensiveSwitch,
    SubstitutionDefensive,
    SubstitutionOffensive,
    SubstitutionPitching,
    SubstitutionUmpire,

    // Named by the data builders and converters of 077.
    PositionChange
}
