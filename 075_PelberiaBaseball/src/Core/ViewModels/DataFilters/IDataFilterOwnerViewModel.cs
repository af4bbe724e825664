/*
 * Contract for a view model that owns a data filter. It exposes the filter, expansion and menu
 * flags, the filter and menu state providers, the selected chart, the mode and the menu item.
 * CompleteDataFilter returns a task. It also inherits the ReactiveUI object and Splat logger
 * interfaces.
 */
using ReactiveUI;
using Splat;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public interface IDataFilterOwnerViewModel : IEnableLogger, IReactiveObject
{
    DataFilter DataFilter { get; set; }
    bool IsDataFilterExpanded { get; set; }
    bool IsFilterMenuShown { get; set; }
    IDataFilterStateProvider DataFilterState { get; }
    IMainMenuStateProvider MainMenuState { get; }
    ZoneSprayChart SelectedChart { get; }
    DataFilterMode DataFilterMode { get; }
    DataFilterMenuItem SelectedDataFilterMenu { get; }
    Task CompleteDataFilter(DataFilter filter);
}
