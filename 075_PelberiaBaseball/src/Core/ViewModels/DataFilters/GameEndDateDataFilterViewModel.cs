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
/// Menu entry for the model's GameEndDateFilter; its facets are edited through the base class.
/// </summary>
public sealed class GameEndDateDataFilterViewModel : GameDateDataFilterViewModelBase
{
    public GameEndDateDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.GameEndDate;

    protected override DataFilterValueFacetGroup<DateTime>? DateFilter => Model?.GameEndDateFilter;

    /// <summary>The chosen start date, else the earliest game date of the data.</summary>
    public override DateTime MinDate => Model?.GameStartDateFilter is { } start && start.Selected.Any()
        ? start.Selected.First()
        : FacetDates(Model?.GameStartDateFilter).DefaultIfEmpty(DateTime.MinValue).Min();

    /// <summary>The latest game date of the data.</summary>
    public override DateTime MaxDate => FacetDates(Model?.GameEndDateFilter).DefaultIfEmpty(DateTime.MaxValue).Max();

    /// <summary>The latest game date of the data, taken when no date is picked; null without data.</summary>
    public DateTime? DefaultDate => FacetDates(Model?.GameEndDateFilter).Any() ? MaxDate : null;
}
