/*
 * Defines a routable view model for editing one filter. It offers apply, cancel and reset
 * commands, summary text, availability flags and the filter model, plus hooks for initialisation
 * and for navigating to and from it with the composite filter. Selections are saved into and
 * loaded from a DataFiltersSelectionState.
 */
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Persistance;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.Filters;

/// <summary>
/// The out variance lets a view model for a specific filter type be passed wherever
/// IFilterViewModel&lt;IDataFilter&gt; is expected, as in GetCompositeFilter.
/// </summary>
public interface IFilterViewModel<out TFilterModel> : IRoutableViewModelWithParameter, IDisposable
where TFilterModel : IDataFilter
{
    ReactiveCommand<Unit> ApplyFilterCommand { get; }
    ReactiveCommand<Unit> CancelFilterCommand { get; }
    ReactiveCommand<Unit> ResetFilterCommand { get; }

    string Name { get; }
    string ShortSummary { get; }

    bool IsAvailable { get; set; }
    bool IsEnabled { get; }
    bool IncludeInList { get; }

    TFilterModel Model { get; }

    void OnInitialized();

    Task OnNavigatedTo(ICompositeFilter compositeFilter);

    void OnNavigatedFrom();

    void SaveFilterSelection(DataFiltersSelectionState filtersState, ICompositeFilter compositeFilter);

    Task LoadFilterSelection(DataFiltersSelectionState filtersState);

    void ClearFilter();
}
