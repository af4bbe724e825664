/*
 * Configures a players tag view model for BallHandlersFilter. The constructor passes the state
 * providers and filter factory to PlayersTagViewModelBase, along with a facets service looked up
 * by the filter's type name and the BallHandlers view type, and then sets the model to a filter
 * obtained from the factory.
 */
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.BallHandlers;

namespace TelvaRia.Core.ViewModels.Tags.BallHandlers
{
  public class BallHandlersTagViewModel : PlayersTagViewModelBase<BallHandlersFilter>
  {
    public BallHandlersTagViewModel(
      IApplicationStateProvider appStateProvider,
      IAppliedFilterStateProvider appliedFilterStateProvider,
      IDataFiltersFactory dataFiltersFactory,
      ITagsStateProvider tagsStateProvider,
      IFilterFacetsServiceFactory filterFacetsServiceFactory)
      : base(
        appStateProvider,
        appliedFilterStateProvider,
        tagsStateProvider,
        filterFacetsServiceFactory.GetFilterFacetsService(nameof(BallHandlersFilter)),
        dataFiltersFactory,
        TagViewType.BallHandlers)
    {
      base.Model = dataFiltersFactory.GetDataFilter<BallHandlersFilter>();
    }

    /// <summary>
    /// Fixed at true for every instance of this tag type.
    /// </summary>
    protected override bool IsOffensive { get; } = true;
  }
}
