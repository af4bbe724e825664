using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Menu entry for the model's PitchResultFilter; its facets are edited through the base class.
/// </summary>
public sealed class PitchResultFilterViewModel : ColumnsDataFilterViewModelBase
{
    // The pitch results in three columns of four, four and the rest, in the filter's order.
    public PitchResultFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider, 4, 4, int.MaxValue)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PitchResult;
}
