/*
 * Builds every filter view model from the factory, keeps the ones marked IncludeInList as the
 * visible list, and wraps all of them in one composite filter model. The selected filter is kept
 * in step with the routing provider's current filter in both directions. When a team filter or
 * another filter is applied, the composite is sent to the tag-reports provider. A reset request
 * clears the listed filters, and a change of view or report set refreshes their availability.
 * Saving and loading go through the persistence service over all filters, not only the listed
 * ones.
 */
using Pelberia.Common;
using Pelberia;

namespace TelvaRia.Core.ViewModels.Filters
{
	using Avalonia.Threading;
	using Common;
	using ReactiveUI;
	using TelvaRia.Core.Extensions;
	using TelvaRia.Core.Services;
	using TelvaRia.Core.Services.StateProvider.Filters;
	using TelvaRia.Core.StateProviders;
	using TelvaRia.Model;
	using TelvaRia.Model.DataFilters;
	using TelvaRia.Model.DataFilters.Persistance;
	using TelvaRia.Model.Extensions;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reactive;
	using System.Reactive.Linq;
	using System.Threading.Tasks;

	public class DataFiltersSelectionViewModel : ViewModelBase
	{
		private readonly IFiltersRoutingStateProvider _filtersRoutingStateProvider;
		private readonly List<IFilterViewModel<IDataFilter>> _allDataFilters;
		private readonly IAppStatePersistanceService _appStatePersistanceService;
		private readonly IFiltersAvailabilityService _filtersAvailabilityService;
		private IFilterViewModel<IDataFilter> _selectedFilter;

		public ICompositeFilter Model { get; }
		public IList<IFilterViewModel<IDataFilter>> DataFilters { get; }

		public IFilterViewModel<IDataFilter> SelectedFilter
		{
			get => _selectedFilter;
			set
			{
				// A disabled filter is ignored and the old selection stays, with no change
				// notification. Null is still accepted and clears the selection.
				if (value != null && !value.IsEnabled)
					return;

				this.RaiseAndSetIfChanged(ref _selectedFilter, value);
			}
		}

		public DataFiltersSelectionViewModel(IFilteringItemsFactory factory,
			IFiltersRoutingStateProvider filtersRoutingStateProvider,
			IAppliedFilterStateProvider appliedFilterStateProvider,
			ITagReportsStateProvider tagReportsStateProvider,
			IDataFiltersFactory dataFiltersFactory,
			IAppStatePersistanceService appStatePersistanceService,
			IApplicationStateProvider applicationStateProvider,
			IFiltersAvailabilityService filtersAvailabilityService)
		{
			_filtersRoutingStateProvider = filtersRoutingStateProvider;

			var allFilters = factory.CreateFilterViewModels();
			// Each filter view model is disposed together with this view model, so they share its
			// lifetime.
			allFilters.DoNow(f => f.DisposeWith(this));
			_allDataFilters = allFilters.ToList();
			_appStatePersistanceService = appStatePersistanceService;
			_filtersAvailabilityService = filtersAvailabilityService;

			// Only the listed subset is used for reset and availability. _allDataFilters and the
			// composite Model hold every filter, including those not shown in the list.
			DataFilters = allFilters.Where(filter => filter.IncludeInList).ToList();

			Model = dataFiltersFactory.GetCompositeFilter(allFilters.ToList());

			// Together with the next subscription this forms a two-way sync with the routing
			// provider. An echo of the same value ends at RaiseAndSetIfChanged, which raises
			// nothing when the value is unchanged.
			this.ObservableForProperty(vm => vm.SelectedFilter)
				.SafeSubscribe(e => OnSelectedFilterChanged(e.Value))
				.DisposeWith(this);

			_filtersRoutingStateProvider.CurrentFilter.AsObservable(this)
				.SafeSubscribe(filter => OnCurrentFilterStateProviderChanged(filter))
				.DisposeWith(this);

			// Team args are mapped to their Filter, or null when the args are null, so both
			// streams have one type and can be merged. Only the arrival of a value matters,
			// because the subscriber always sends the whole Model.
			var teamFilterApplied = appliedFilterStateProvider.ApplyTeamFilter
				.AsObservable(this)
				.Select(args => args?.Filter);

			var otherFilterApplied = appliedFilterStateProvider.ApplyFilter.AsObservable(this);

			teamFilterApplied
				.Merge(otherFilterApplied)
				.SafeSubscribe(_ => tagReportsStateProvider.CompositeFilter.Send(Model))
				.DisposeWith(this);

			appliedFilterStateProvider.ResetAllFilters.AsObservable(this)
				.SubscribeDispatched(_ => OnResetAllFilters())
				.DisposeWith(this);

			// This runs after all the subscriptions above are in place, and it covers every
			// filter, including those not in the list.
			allFilters
				.ToList()
				.ForEach(f => f.OnInitialized());

			// A view change and a report-set selection both lead to the same availability refresh.
			applicationStateProvider.CurrentView.AsObservable(this).Merge(tagReportsStateProvider.ReportsSetSelected.AsObservable(this))
				.SafeSubscribe(_ => OnCurrentViewChanged())
				.DisposeWith(this);
		}

		/// <summary>
		/// The composite Model is passed along with all filters, so the service can store the
		/// composite's state next to each filter's state.
		/// </summary>
		public void SaveFilters(DataFiltersSelectionState filtersState)
		{
			_appStatePersistanceService.SaveFilters(filtersState, _allDataFilters, Model);
		}

		/// <summary>
		/// The service's task is returned without awaiting it. The caller reads the OperationResult
		/// to learn the outcome.
		/// </summary>
		public Task<OperationResult> LoadFilters(DataFiltersSelectionState filtersState)
		{
			return _appStatePersistanceService.LoadFilters(_allDataFilters, filtersState);
		}

		private void OnSelectedFilterChanged(IFilterViewModel<IDataFilter> filter)
		{
			_filtersRoutingStateProvider.CurrentFilter.Send(filter);
		}

		private void OnCurrentFilterStateProviderChanged(IFilterViewModel<IDataFilter> filter)
		{
			SelectedFilter = filter;
		}

		/// <summary>
		/// Only non-empty filters are cleared, which avoids clear notifications from filters that
		/// have nothing to clear. They are chosen before any is cleared: clearing the team leaves
		/// the team-dependent filters empty of a team, not of their choices.
		/// </summary>
		private void OnResetAllFilters()
		{
			// Reset every active filter
			DataFilters.Where(f => !f.Model.IsEmpty).ToArray().DoNow(f => f.ClearFilter());
		}

		private void OnCurrentViewChanged()
		{
			// The array is a snapshot of the models of the listed filters only.
			var dataFilters = DataFilters.Select(f => f.Model).ToArray();
			_filtersAvailabilityService.UpdateFiltersAvailability(dataFilters);
		}
	}
}
