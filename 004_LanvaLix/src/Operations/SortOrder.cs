namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining queue sort order states
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// Unspecified
        /// </summary>
        Unspecified = 0,
        
        /// <summary>
        /// Asc
        /// </summary>
        Asc = 1,

        /// <summary>
        /// Desc
        /// </summary>
        Desc = 2
    }
}
