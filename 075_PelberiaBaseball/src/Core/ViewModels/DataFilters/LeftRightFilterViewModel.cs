/*
 * Data filter view model for the left/right menu item, adding nothing but its menu identity to the
 * shared base.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class LeftRightFilterViewModel : DataFilterViewModelBase
{
    public LeftRightFilterViewModel(IDataFilterStateProvider stateProvider)
        : base(stateProvider)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.LeftRight;
}
