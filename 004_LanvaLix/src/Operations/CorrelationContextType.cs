namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining correlation context type
    /// </summary>
    public enum CorrelationContextType
    {
        /// <summary>
        /// Video Asset
        /// </summary>
        VideoAsset = 0
    }
}
