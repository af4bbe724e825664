namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining tag types
    /// </summary>
    public enum TagType
    {
        /// <summary>
        /// Logger tag
        /// </summary>
        Logger = 1
    }
}
