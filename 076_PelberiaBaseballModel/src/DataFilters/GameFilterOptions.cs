namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents game location and outcome filters that may be combined.
    /// </summary>
    [Flags]
    public enum GameFilterOptions : int
    {
        None = 0,
        Home = 1 << 0,
        Away = 1 << 1,
        Neutral = 1 << 2,
        Wins = 1 << 3,
        Losses = 1 << 4,
        /// <summary>
        /// All is a separate bit (32), not the union of the other flags.
        /// </summary>
        All = 1 << 5
    }
}
