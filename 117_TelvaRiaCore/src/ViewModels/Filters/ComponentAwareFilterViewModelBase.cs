/*
 * Extends the filter view model base so that every data load ends by passing the loaded filter
 * model to an availability service, which updates whether that filter can be offered.
 */
using System.Threading.Tasks;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Filters;

public abstract class ComponentAwareFilterViewModelBase<TFilterModel> : FilterViewModelBase<TFilterModel>
    where TFilterModel : IDataFilter, IComponentAwareFilter
{
    private readonly IFiltersAvailabilityService _filtersAvailabilityService;

    protected ComponentAwareFilterViewModelBase(IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IAppliedGenericFilterStateProvider appliedFilterStateProvider, IDataFiltersFactory dataFiltersFactory,
        IFiltersAvailabilityService filtersAvailabilityService, IFilterFacetsService filterFacetsService = null)
        : base(filtersRoutingStateProvider,
            appliedFilterStateProvider, dataFiltersFactory, filterFacetsService)
    {
        _filtersAvailabilityService = filtersAvailabilityService;
    }

    protected override async Task LoadData()
    {
        // The base load is awaited first so the availability update sees the freshly loaded model;
        // if the base load throws, the update is skipped.
        await base.LoadData();
        _filtersAvailabilityService.UpdateFilterAvailability(Model);
    }
}
