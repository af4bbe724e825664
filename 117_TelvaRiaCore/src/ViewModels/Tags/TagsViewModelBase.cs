/*
 * Tag view model base that, when navigated to, runs base navigation and then fills its Model with
 * facets from the given facets service. Loading is skipped when CanLoadData refuses and runs while
 * the view model is busy. API failures are shown through the message box service, with separate
 * texts for general, timeout and invalid-data errors.
 */
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels.Tags;

public class TagsViewModelBase<TFilterModel, TFilterValue> : CommonTagsViewModelBase<TFilterModel, TFilterValue>
    where TFilterModel : IDataFilter, ICloneableFilter<TFilterModel>, new()
{
    private readonly IFilterFacetsService _filterFacetsService;

    public TagsViewModelBase(ITagsStateProvider tagsStateProvider, IFilterFacetsService filterFacetsService, TagViewType viewType)
        :this(tagsStateProvider, filterFacetsService, viewType, null)
    {
    }

    public TagsViewModelBase(ITagsStateProvider tagsStateProvider, IFilterFacetsService filterFacetsService, TagViewType viewType, IDataFiltersFactory dataFiltersFactory)
        : base(tagsStateProvider, viewType, dataFiltersFactory)
    {

        _filterFacetsService = filterFacetsService;
    }

    public override async Task OnNavigatedTo()
    {
        await base.OnNavigatedTo();
        await LoadDataIfPossible();
    }

    protected async Task LoadDataIfPossible()
    {
        if (!CanLoadData()) return;

        // The busy scope ends when the method returns, after the awaited load has finished or its
        // error has been handled.
        using var busy = MakeBusy(string.Empty);

        await MessageBoxService.ExecuteAndHandleApiErrors(
            () => LoadData(),
            "An error occurred, could not populate data tags.",
            "An error occurred, could not populate data tags. Connection has timed out.",
            "An error occurred, could not populate data tags. Invalid data."
            );
    }

    protected virtual Task LoadData()
    {
        return _filterFacetsService.PopulateFilter(Model);
    }
}
