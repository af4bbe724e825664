using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Menu entry for the model's GameDayOfTheWeekFilter; its facets are edited through the base class.
/// </summary>
public sealed class GameDayOfTheWeekDataFilterViewModel : DataFilterViewModelBase
{
    public GameDayOfTheWeekDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.GameDayOfTheWeek;

    /// <summary>The single days (Sunday to Saturday), the view's first column.</summary>
    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> GameDayOfTheWeekGroup => Filter?.AllFacets.Take(7) ?? [];

    /// <summary>Midweek and Weekend, the view's second column.</summary>
    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> GameDayOfTheWeekAggregations => Filter?.AllFacets.Skip(7) ?? [];

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        this.RaisePropertyChanged(nameof(GameDayOfTheWeekGroup));
        this.RaisePropertyChanged(nameof(GameDayOfTheWeekAggregations));
    }
}
