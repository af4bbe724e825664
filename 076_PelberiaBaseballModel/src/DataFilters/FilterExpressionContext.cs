namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents the context in which a filter expression is generated.
    /// </summary>
    public enum FilterExpressionContext
    {
        /// <summary>
        /// Default expression generation context.
        /// </summary>
        Default,

        /// <summary>
        /// Generates expressions for basic statistical filters.
        /// </summary>
        BasicStats,

        /// <summary>
        /// Generates expressions for baserunning-related filters.
        /// </summary>
        Baserunning,
    }
}
