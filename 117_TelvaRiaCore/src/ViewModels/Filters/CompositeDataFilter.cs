/*
 * Combines several heat-map shot filters into one composite filter and answers questions about
 * which child filters are active, currently available, or available to a given component. The
 * useOr flag, true by default, is set on both the shared predicate and the group itself so they
 * agree. A derived reactive list exposes the facet groups as data filters, while the single-filter
 * members in the last region are empty or return empty values.
 */
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utilities;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Core.ViewModels.Filters;

public class CompositeDataFilter : CompositeEditableFilterFacetGroup<HeatMapShot>, ICompositeFilter
{
    private readonly CompositeFilterPredicate<HeatMapShot> _filterPredicate;

    public CompositeDataFilter(IEnumerable<IFilterFacetGroup<HeatMapShot>> dataFilters, bool useOr = true)
    {
        _filterPredicate = new CompositeFilterPredicate<HeatMapShot>();

        AddGroups(dataFilters.ToArray());

        _filterPredicate.UseOr = useOr;
        UseOr = useOr;

        // The derived list follows FacetGroups as groups change, and the cast throws for any group
        // that is not an IDataFilter.
        Filters = FacetGroups.CreateDerivedCollection(facetGroup => (IDataFilter)facetGroup);
        Filters.ChangeTrackingEnabled = true;
    }

    public TFilterType GetChildFilter<TFilterType>() where TFilterType : IDataFilter
    {
        // SingleOrDefault returns the default when no group has that type and throws when two or
        // more do.
        return FacetGroups.OfType<TFilterType>().SingleOrDefault();
    }

    public IReadOnlyCollection<IDataFilter> GetActiveFilters()
    {
        // A child counts as active only when it has a selection and is valid; groups that are not
        // data filters are skipped.
        return FacetGroups
            .OfType<IDataFilter>()
            .Where(p => !p.IsEmpty && p.IsValid)
            .ToArray();
    }

    public IReadOnlyCollection<IDataFilter> GetActiveAndCurrentlyAvailableFilters()
    {
        return GetActiveFilters()
            .Where(p => p.IsAvailable)
            .ToArray();
    }

    public IReadOnlyCollection<IDataFilter> GetActiveAndAvailableFilters<T>() where T : ComponentAttribute
    {
        return GetActiveFilters()
            .Where(f => f.IsAvailableForComponent<T>())
            .ToArray();
    }

    public IReadOnlyReactiveList<IDataFilter> Filters { get; }
    IReadOnlyCollection<IDataFilter> ICompositeFilter.Filters => Filters;
    public IFilterPredicate<HeatMapShot> FilterPredicate => _filterPredicate;

    /// <summary>
    /// True when no child is invalid, so a composite with no children is valid.
    /// </summary>
    public virtual bool IsValid => !Filters.Any(f => !f.IsValid);

    public bool IsServerFilter => Filters.Any(f => f.IsServerFilter);

    public string Name => null;

    /// <summary>
    /// Checks only active filters available to the PCLA component; a single one with leaderboards
    /// disabled disables them for the whole composite.
    /// </summary>
    public bool LeaderboardsDisabled =>
        GetActiveAndAvailableFilters<PCLAFilterAttribute>().Any(f => f.LeaderboardsDisabled);

    #region Unused IDataFilter methods and properties

    public bool IsEnabled { get; set; }

    public bool IsAvailable { get; set; }

    public void Load(DataFiltersSelectionState state)
    {
    }

    public void Save(DataFiltersSelectionState state)
    {
    }

    public ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
    {
        return null;
    }

    public void Reset()
    {
    }

    public void Clear()
    {
    }

    public void CreateFacets(IReadOnlyCollection<object> values, bool preserveSelection = false)
    {
    }

    public IEnumerable<IFilterFacet<HeatMapShot>> GetSelectedOrderedFacets()
    {
        return Enumerable.Empty<IFilterFacet<HeatMapShot>>();
    }

    public void RefreshFilter(FilterRefreshContext context)
    {
    }

    #endregion
}
