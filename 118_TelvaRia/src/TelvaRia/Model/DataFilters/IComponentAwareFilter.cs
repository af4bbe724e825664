/*
 * Refreshes a filter from a refresh context supplied by the caller.
 */
namespace TelvaRia.Model.DataFilters;

public interface IComponentAwareFilter
{
    void RefreshFilter(FilterRefreshContext context);
}
