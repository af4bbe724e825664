/*
 * Data filter view model for the labels menu item, adding nothing but its menu identity to the
 * shared base.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class LabelsDataFilterViewModel : DataFilterViewModelBase
{
    public LabelsDataFilterViewModel(IDataFilterStateProvider stateProvider)
        : base(stateProvider)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.Labels;
}
