namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// How soon a backend request should run next to the others waiting: the user's own requests
    /// first, background work last.
    /// </summary>
    public enum OperationPriority
    {
        Low,
        Normal,
        AboveNormal,
        High,
        USER,
        HIGH = High,
    }
}
