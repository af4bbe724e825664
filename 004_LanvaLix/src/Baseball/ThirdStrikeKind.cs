namespace LanvaLix.Baseball;

/// <summary>
/// None = 0 is used when the plate appearance had no third strike.
/// </summary>
public enum ThirdStrikeKind 
{
    None = 0,
    Swing = 1,
    Called = 2,
    FoulTip = 3,
    FoulBunt = 4,
    MissedBunt = 5,
    AutomaticStrike = 6,

    // Named by the data builders and converters of 077.
    Bunt = 7,
    Foul = 8,
    Looking = 9,
    Swinging = 10,
    Unknown = 11
}
