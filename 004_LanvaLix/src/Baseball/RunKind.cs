namespace LanvaLix.Baseball
{
    /// <summary>
    /// Values are explicit, so reordering members keeps their numbers.
    /// </summary>
    public enum RunKind
    {
        None = 0,
        Score = 1,
        To = 2,
        OutAt = 3,
        DoubledOff = 4,
        Steal = 5,
        BatterInterference = 6,
        CaughtStealing = 7,
    }
}
