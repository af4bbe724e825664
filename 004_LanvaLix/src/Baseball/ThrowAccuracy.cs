namespace LanvaLix.Baseball
{
    /// <summary>
    /// NotOnTarget (7) sits alongside the specific miss directions 3 to 6.
    /// </summary>
    public enum ThrowAccuracy
    {
        Unknown = 0,
        NoThrow = 1,
        OnTarget = 2,
        WideLeft = 3,
        WideRight = 4,
        High = 5,
        Low = 6,
        NotOnTarget = 7,
    }
}
