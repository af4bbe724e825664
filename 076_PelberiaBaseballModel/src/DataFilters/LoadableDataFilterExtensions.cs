/*
 * Decides whether a filter's loaded data is stale by comparing its stored loaded token with a
 * token built from the current filter, clearing the data when they differ.
 */
using Pelberia.Common.FilteringModel;

namespace Pelberia.Baseball.Model.DataFilters;

public static class LoadableDataFilterExtensions
{
    public static bool IsTokenChanged(this ILoadableDataFilter loadableFilter, IDataFilter filter)
    {
        return loadableFilter.IsTokenChanged(loadableFilter.CreateLoadedToken(filter));
    }
    public static bool IsTokenChanged(this ILoadableDataFilter loadableFilter, object? token)
    {
        // Static object.Equals, so two null tokens count as unchanged.
        return !Equals(loadableFilter.LoadedToken, token);
    }

    public static void ClearDataIfChanged(this ILoadableDataFilter loadableFilter, IDataFilter filter)
    {
        if (loadableFilter.IsTokenChanged(filter)) loadableFilter.ClearLoadedData();
    }

    /// <summary>
    /// A facet without token support cannot tell whether it is stale, so its data is always
    /// cleared.
    /// </summary>
    public static void ClearDataIfChanged(this ILoadableFacet loadableFilter, IDataFilter filter)
    {
        if (loadableFilter is ILoadableDataFilter loadableDataFilter)
            loadableDataFilter.ClearDataIfChanged(filter);
        else
            loadableFilter.ClearLoadedData();
    }

    public static bool ShouldLazyUpdateState(this IDataFilter filter)
    {
        // Filters that do not implement the lazy-update interface give false.
        return (filter as ILazyUpdateStateDataFilter)?.LazyUpdateState ?? false;
    }
}
