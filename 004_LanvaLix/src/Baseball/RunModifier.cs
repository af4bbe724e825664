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
    }
}
