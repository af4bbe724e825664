namespace BelvoTo.InternalBackend
{
    /// <summary>How soon a storage request is served among those waiting; the user's own requests first.</summary>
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
