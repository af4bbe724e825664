using System.Linq;

namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining filter for game job chain queries
    /// </summary>
    public enum GameJobChainFilter
    {
        /// <summary>
        /// Unknown is 0, so callers pass an explicit choice of how abandoned chains are treated.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Excludes abandoned chains from the results
        /// </summary>
        ExcludeAbandonedChains = 1,

        /// <summary>
        /// Includes abandoned chains from the results
        /// </summary>
        IncludeAbandonedChains = 2,

        /// <summary>
        /// Query abandoned chains
        /// </summary>
        AbandonOnly = 3
    }
}
