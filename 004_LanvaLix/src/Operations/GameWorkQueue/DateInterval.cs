namespace LanvaLix.Operations.GameWorkQueue
{
    /// <summary>
    /// An enumeration defining date intervals for game work queue filters
    /// </summary>
    public enum DateInterval
    {
        /// <summary>
        /// None is 0. StartDateEndDate means an explicit range rather than a relative interval.
        /// </summary>
        None = 0,
        Yesterday = 1,
        Today = 2,
        Tomorrow = 3,
        Within24Hours = 4,
        Within48Hours = 5,
        Within7Days = 6,
        StartDateEndDate = 7
    }
}
