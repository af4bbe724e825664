/*
 * A data filter view model that keeps all of its base class's behaviour but reports
 * DataFilterMenuItem.None as its menu item.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.DataFilters;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class BatArmFilterViewModel(IDataFilterStateProvider stateProvider) 
    : DataFilterViewModelBase(stateProvider)
{
    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.None;
}
