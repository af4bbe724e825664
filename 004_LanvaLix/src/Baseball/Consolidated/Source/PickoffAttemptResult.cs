namespace LanvaLix.Baseball.Consolidated.Source
{
    /// <summary>
    /// Values start at 2. There is no member for 0 or 1.
    /// </summary>
    public enum PickoffAttemptResult
    {
        Out = 2,
        Error = 3,
        Attempt = 4
    }
}
