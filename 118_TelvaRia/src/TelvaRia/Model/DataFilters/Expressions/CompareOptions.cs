/*
 * Comparison kinds numbered 0 to 9, with None as the default.
 */
namespace TelvaRia.Model.DataFilters.Expressions
{
    public enum CompareOptions
    {
        None,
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
