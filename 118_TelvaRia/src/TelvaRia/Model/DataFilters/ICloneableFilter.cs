/*
 * Covariant clone contract that returns a filter of the implementing type.
 */
namespace TelvaRia.Model.DataFilters;

public interface ICloneableFilter<out TFilter> where TFilter : IFilter
{
    TFilter CloneFilter();
}
