/*
 * Returns filter-related view models by asking the Splat dependency resolver for each requested
 * type. Every call goes to the container again, so whether a caller gets a new object or a shared
 * one depends on how that type is registered.
 */
namespace TelvaRia.Core.ViewModels.Filters
{
	using Leaderboards;
	using Splat;
	using ToolsAndFilters;

	public class FiltersViewModelFactory : IFiltersViewModelFactory
	{
		private readonly IReadonlyDependencyResolver _dependencyResolver;

		public FiltersViewModelFactory(IReadonlyDependencyResolver dependencyResolver)
		{
			_dependencyResolver = dependencyResolver;
		}

		public DataFiltersSelectionViewModel GetDataFiltersSelectionViewModel() => GetFromContainer<DataFiltersSelectionViewModel>();

		public TaggingViewModel GetTaggingViewModel() => GetFromContainer<TaggingViewModel>();

		public LeaderboardsFilterViewModel GetLeaderboardsFilterViewModel() => GetFromContainer<LeaderboardsFilterViewModel>();

		public IFiltrationSummaryViewModel GetFiltrationSummaryViewModel() => GetFromContainer<IFiltrationSummaryViewModel>();

		public IToolsAndFiltersViewModel GetToolsAndFiltersViewModel() => GetFromContainer<IToolsAndFiltersViewModel>();

		/// <summary>
		/// The resolved object is cast directly. An object of the wrong type would throw
		/// InvalidCastException.
		/// </summary>
		private T GetFromContainer<T>() => (T)_dependencyResolver.GetService(typeof(T));
	}
}
