/*
 * Operators that join the two sides of a BinaryExpressionLegacy node.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public enum Operator
    {
        And,
        Or,
        AndNot
    }
}
