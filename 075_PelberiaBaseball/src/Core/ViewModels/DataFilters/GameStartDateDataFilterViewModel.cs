using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using Avalonia.Controls;
using Pelberia.Common;
using ReactiveUI;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Menu entry for the model's GameStartDateFilter; its facets are edited through the base class.
/// </summary>
public sealed class GameStartDateDataFilterViewModel : GameDateDataFilterViewModelBase
{
    public GameStartDateDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.GameStartDate;

    protected override DataFilterValueFacetGroup<DateTime>? DateFilter => Model?.GameStartDateFilter;

    /// <summary>The earliest game date of the data.</summary>
    public override DateTime MinDate => FacetDates(Model?.GameStartDateFilter).DefaultIfEmpty(DateTime.MinValue).Min();

    /// <summary>The chosen end date, else the latest game date of the data.</summary>
    public override DateTime MaxDate => Model?.GameEndDateFilter is { } end && end.Selected.Any()
        ? end.Selected.First()
        : FacetDates(Model?.GameEndDateFilter).DefaultIfEmpty(DateTime.MaxValue).Max();
}
