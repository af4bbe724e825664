namespace LanvaLix.Baseball
{
    /// <summary>
    /// None = 0 means the run had no modifier.
    /// </summary>
    public enum RunModifier
    {
        None = 0,
        OnTheThrow = 1,
        HitByBattedBall = 2,
        OnABalk = 3,
        OnDefensiveIndifference = 4,
        OnBatterInterference = 5,

        // Named by the data builders and converters of 077.
        Balk = 6,
        CaughtStealing = 7,
        StolenBase = 8,
        Unknown = 9
    }
}
