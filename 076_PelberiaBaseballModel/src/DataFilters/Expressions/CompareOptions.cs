namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    /// <summary>
    /// Specifies the comparison operators supported by data filter expressions.
    /// </summary>
    public enum CompareOptions
    {
        /// <summary>
        /// Operators number from Equal = 1 to All = 9; a default value is None.
        /// </summary>
        None = 0,
        Equal,
        NotEqual,
        Greater,
        Less,
        GreaterOrEqual,
        LessOrEqual,
        In,
        Nin,
        All
    }
}
