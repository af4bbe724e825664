/*
 * Connects the generic filter base to the facets service registered as
 * "DerivedFromAfterPassFilter" and permits a data load only while the model holds no facets at
 * all. The constructor reorders its arguments to match the base signature.
 */
using System.Linq;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.DerivedFromAfterPass;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Services;
using TelvaRia.Core.Services.StateProvider.Filters;

namespace TelvaRia.Core.ViewModels.Filters.DerivedFromAfterPass;

public class DerivedFromAfterPassFilterViewModel : FilterViewModelBase<DerivedFromAfterPassFilter>
{
    public DerivedFromAfterPassFilterViewModel(
        IAppliedGenericFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory) :
        base(
            filtersRoutingStateProvider,
            appliedFilterStateProvider,
            dataFiltersFactory,
            filterFacetsServiceFactory.GetFilterFacetsService("DerivedFromAfterPassFilter"))
    {
    }

    protected override bool CanLoadData()
    {
        // True only when no group has a single facet, so facets are fetched once and then kept; a
        // model with zero facet groups counts as empty and still loads.
        return !Model.FacetGroups.SelectMany(p => p.AllFacets).Any();
    }
}
