namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents high-level game aggregation modes.
    /// </summary>
    public enum AggregatedGameType : int
    {
        /// <summary>
        /// Explicit values keep each member's integer fixed even if members are reordered.
        /// </summary>
        None = 0,
        AllRegularSeason = 1,
        AllPostseason = 2,
        AllSpringTraining = 3
    }
}
