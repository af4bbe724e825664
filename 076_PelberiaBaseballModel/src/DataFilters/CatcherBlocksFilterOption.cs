namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents catcher-block event grouping options.
    /// </summary>
    public enum CatcherBlocksFilterOption : int
    {
        None = 0,
        /// <summary>
        /// The only selectable value besides None; AllBlocks is fixed at 1.
        /// </summary>
        AllBlocks = 1,
    }
}
