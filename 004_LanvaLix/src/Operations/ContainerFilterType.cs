namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining container filter operation type
    /// </summary>
    public enum ContainerFilterType
    {
        /// <summary>
        /// Unknown is 0, and every other value names the field the filter matches on.
        /// </summary>
        Unknown = 0,
        Name = 1,
        ServerPublicHost = 2,
        ServerPrivateHost = 3,
        JobType = 4,
        JobStatus = 5,
    }
}
