/*
 * Tag view model for games. It hands the application and applied-filter state providers to the
 * team-sourced tags base, together with the facets service registered under the GamesFilter key
 * and the Games view type. It then sets Model to a GamesFilter from the data filters factory.
 */
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Tags.Games;

public class GamesTagViewModel : TeamSourcedTagsViewModelBase<GamesFilter, BasketballGameStats>
{
    public GamesTagViewModel(IApplicationStateProvider appStateProvider, IAppliedFilterStateProvider appliedFilterStateProvider,
        IDataFiltersFactory dataFiltersFactory, ITagsStateProvider tagsStateProvider, IFilterFacetsServiceFactory filterFacetsServiceFactory)
        : base(appStateProvider, appliedFilterStateProvider, tagsStateProvider,
            filterFacetsServiceFactory.GetFilterFacetsService("GamesFilter"), TagViewType.Games)
    {
        // Model is assigned after the base constructor has finished, so base constructor code
        // cannot see it.
        Model = dataFiltersFactory.GetDataFilter<GamesFilter>();
    }
}
