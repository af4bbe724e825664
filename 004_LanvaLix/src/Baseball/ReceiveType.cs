namespace LanvaLix.Baseball
{
    /// <summary>
    /// None = 0 is the default when no receive is logged.
    /// </summary>
    public enum ReceiveType
    {
        None = 0,
        Standard = 1,
        Stretch = 2,
        Scoop = 3,
        Pick = 4,
        Jump = 5,
        Missed = 6,
    }
}
