/*
 * Base for player filters that take their source from a team filter. Loading data and treating the
 * source as valid both also need a non-empty team filter. After the base has handled a team filter
 * change, the team column is shown or hidden based on whether that filter is defensive and whether
 * the subclass is offensive.
 */
namespace TelvaRia.Core.ViewModels.Filters
{
	using ReactiveUI;
	using TelvaRia.Core.Services.StateProvider.Filters;
	using TelvaRia.Core.StateProviders;
	using TelvaRia.Data.Services.Facets;
	using TelvaRia.Model.DataFilters;
	using TelvaRia.Model.DataFilters.Team;
	using TelvaRia.Model.Extensions;
	using System;

	public abstract class PlayersFilterViewModelBase<TFilter> : TeamSourcedFilterViewModelBase<TFilter>
		where TFilter : ITeamDependentDataFilter
	{
		private bool _isTeamColumnVisible;

		protected PlayersFilterViewModelBase(IFiltersRoutingStateProvider filtersRoutingStateProvider,
			IAppliedFilterStateProvider appliedFilterStateProvider,
			IDataFiltersFactory dataFiltersFactory,
			IFilterFacetsService filterFacetsService)
		: base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filterFacetsService)
		{
		}

		public bool IsTeamColumnVisible
		{
			get => _isTeamColumnVisible;
			private set => this.RaiseAndSetIfChanged(ref _isTeamColumnVisible, value);
		}

		protected override bool CanLoadData(TeamFilter teamFilter)
		{
			// The base check runs first. IsEmpty is only read when that check passes.
			return base.CanLoadData(teamFilter) && !teamFilter.IsEmpty;
		}

		protected override bool IsSourceFilterValid(TeamFilter teamFilter)
		{
			return base.IsSourceFilterValid(teamFilter) && !teamFilter.IsEmpty;
		}

		protected override async System.Threading.Tasks.Task OnFilterStateChanged(TeamFilter filter)
		{
			await base.OnFilterStateChanged(filter);

			// The column is visible when Defensive equals IsOffensive. For example, a defensive
			// team with an offensive subclass shows it, and an offensive team with an offensive
			// subclass hides it.
			IsTeamColumnVisible = filter.Defensive ? IsOffensive : !IsOffensive;
		}

		protected abstract bool IsOffensive { get; }
	}
}
