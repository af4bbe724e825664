/*
 * Pairs a filter with the logical operator that joins it.
 */
namespace TelvaRia.Model.DataFilters;

public interface ITagDataFilter
{
    IFilter Filter { get; }

    LogicalOperator Operator { get; }
}
