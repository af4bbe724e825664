/*
 * Base for data-filter view models. On navigation it runs the base step, begins a model edit and
 * then, if CanLoadData allows, fills the model through an optional facets service while a busy
 * indicator is shown. Saving writes the model's state and then a subclass hook. Loading a
 * selection first fills the data and then lets the base restore the selection, but only when the
 * state holds an entry for this model.
 */
namespace TelvaRia.Core.ViewModels.Filters
{
	using Extensions;
	using Pelberia.Filtering;
	using TelvaRia.Core.Services.StateProvider.Filters;
	using TelvaRia.Core.StateProviders;
	using TelvaRia.Data.Services.Facets;
	using TelvaRia.Model.DataFilters;
	using TelvaRia.Model.DataFilters.Persistance;
	using TelvaRia.Model.DataFilters.Team;
	using System;
	using System.Threading.Tasks;

	public abstract partial class FilterViewModelBase<TFilterModel> : CommonFilterViewModelBase<TFilterModel>
		where TFilterModel : IDataFilter
	{
		/// <summary>
		/// This service is optional and may be null. In that case LoadData returns at once and the
		/// model is never filled.
		/// </summary>
		private readonly IFilterFacetsService _filterFacetsService;

		public FilterViewModelBase(
			IFiltersRoutingStateProvider filtersRoutingStateProvider,
			IAppliedGenericFilterStateProvider appliedFilterStateProvider,
			IDataFiltersFactory dataFiltersFactory,
			IFilterFacetsService filterFacetsService = null)
			: base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory)
		{
			_filterFacetsService = filterFacetsService;
		}

		public override void SaveFilterSelection(DataFiltersSelectionState filtersState, ICompositeFilter compositeFilter)
		{
			Model.Save(filtersState);
			// SaveSelection is an empty hook. Subclasses store their extra state there, after the
			// model has saved its own.
			SaveSelection(filtersState);
		}

		protected virtual void SaveSelection(DataFiltersSelectionState filtersState)
		{
		}


		protected async Task LoadDataIfPossible()
		{
			if (!CanLoadData())
				return;

			// The busy scope is disposed once LoadData finishes, including when it throws.
			using (MakeBusy("Loading..."))
				await LoadData();
		}

		protected virtual async Task LoadData()
		{
			if (_filterFacetsService == null)
				return;

			// The three messages cover, in order, a general error, a timeout and invalid data.
			// Each is shown by MessageBoxService instead of being thrown.
			await MessageBoxService.ExecuteAndHandleApiErrors(() => _filterFacetsService.PopulateFilter(Model),
				"An error occurred, could not populate filter.",
				"An error occurred, could not populate filter. Connection has timed out.",
				"An error occurred, could not populate filter. Invalid data.");
		}

		public override async Task OnNavigatedTo(ICompositeFilter compositeFilter)
		{
			await base.OnNavigatedTo(compositeFilter);

			// The edit begins after the base navigation and before any data is loaded into the
			// model.
			ModelBeginEdit();

			await LoadDataIfPossible();
		}

		protected override async Task LoadSelection(DataFiltersSelectionState filtersState)
		{
			var modelState = Model.GetFilterSelectionState(filtersState);

			// If the state has no entry for this model, neither data nor selection is loaded.
			if (modelState == null)
				return;

			// Unlike navigation, this call skips CanLoadData and the busy indicator. It fills the
			// model before the base restores the selection into it.
			await LoadData();

			await base.LoadSelection(filtersState);
		}
	}
}
