/*
 * Binds the shared data filter base class to the FielderTouchOrder menu item, adding no state or
 * behavior of its own.
 */
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class FielderTouchOrderDataFilterViewModel : DataFilterViewModelBase
{
    public FielderTouchOrderDataFilterViewModel(IDataFilterStateProvider stateProvider)
        : base(stateProvider)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.FielderTouchOrder;
}
