namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents catcher-throw event grouping options.
    /// </summary>
    public enum CatcherThrowsFilterOption : int
    {
        None = 0,
        /// <summary>
        /// The only selectable value besides None; AllThrows is fixed at 1.
        /// </summary>
        AllThrows = 1,
    }
}
