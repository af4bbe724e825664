/*
 * Connects the Outs menu entry to the shared data-filter base, adding no state or logic of its
 * own.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class OutsDataFilterViewModel : DataFilterViewModelBase
{
    public OutsDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }
    
    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.Outs;
}
