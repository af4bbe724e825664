using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Menu entry for the model's GameTypeFilter; its facets are edited through the base class.
/// </summary>
public sealed class GameTypeDataFilterViewModel : ColumnsDataFilterViewModelBase
{
    // The game types in two columns: the first four, then the rest.
    public GameTypeDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider, 4, int.MaxValue)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.GameType;
}
