namespace LanvaLix.Operations.Containers
{
    /// <summary>
    /// An enumeration defining service asset resolver types
    /// </summary>
    public enum ServiceAssetResolverType
    {
        /// <summary>
        /// There is no zero member, so an unset resolver type is unnamed.
        /// </summary>
        Stream = 1,
        Static = 2
    }
}
