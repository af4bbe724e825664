using ReactiveUI;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Persistance;
using System;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels.ToolsAndFilters;

/// <summary>
/// Disposable; the owner disposes it when the view closes.
/// </summary>
public interface IToolsAndFiltersViewModel : IDisposable
{
    /// <summary>
    /// Triggers the Save Filters dialogue/// </summary>
    IObservable<Unit> SaveRequested { get; }

    /// <summary>
    /// Triggers the Load Filters dialogue/// </summary>
    IObservable<Unit> LoadRequested { get; }

    /// <summary>
    /// Determines the view to be loaded in the <see cref="RoutedViewHost{TViewModel}"/>/// </summary>
    RoutingState FiltersRouter { get; }

    /// <summary>
    /// Contains Selections for filtering associated with a State enum/// </summary>
    ICompositeFilter CompositeFilter { get; }

    /// <summary>
    /// Reactive collection of menu items for state navigation/// </summary>
    IReadOnlyReactiveList<IMenuItemViewModel> MenuItems { get; }

    /// <summary>
    /// Data filters selection view model/// </summary>
    DataFiltersSelectionViewModel DataFiltersSelection { get; }

    /// <summary>
    /// Saves the current filters into the given state.
    /// </summary>
    void SaveFilters(DataFiltersSelectionState filtersState);
    /// <summary>
    /// Loading is asynchronous and reports success or failure through the returned result instead
    /// of throwing.
    /// </summary>
    Task<OperationResult> LoadFilters(DataFiltersSelectionState filtersState);
}
