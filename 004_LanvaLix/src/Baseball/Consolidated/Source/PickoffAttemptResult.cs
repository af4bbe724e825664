namespace LanvaLix.Baseball.Consolidated.Source
{
    /// <summary>
    /// Values start at 2. There is no member for 0 or 1.
    /// </summary>
    public enum PickoffAttemptResult
    {
        Out = 2,
        Error = 3,
        Attempt = 4,

        // Named by the data builders and converters of 077.
        PO_NOT_AN_ATTEMPT = 5,
        PickedOff = 6,
        Pickoff = 7,
        Throw = 8
    }
}
