/*
 * Logical joins, with None as the default value 0.
 */
namespace TelvaRia.Model.DataFilters;

public enum LogicalOperator
{
    None,
    And,
    Or
}
