namespace LanvaLix.Operations.GameWorkQueue
{
    /// <summary>
    /// An enumeration defining ops video asset types
    /// </summary>
    public enum VideoAssetType
    {
        /// <summary>
        /// Other is 0 and is the default.
        /// </summary>
        Other = 0,
        Broadcast = 1,
        SACS = 2,
        Upload = 3,
        Awre = 4
    }
}
