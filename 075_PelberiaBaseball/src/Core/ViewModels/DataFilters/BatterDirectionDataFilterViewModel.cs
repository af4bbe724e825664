/*
 * Supplies the range base with the model's batter direction ranges, as double bounds, and the menu
 * entry they belong to.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Edits the ranges of the model's BatterDirectionFilter.
/// </summary>
public sealed class BatterDirectionDataFilterViewModel : RangeDataFilterViewModelBase<double>
{
    public BatterDirectionDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    /// <summary>
    /// Evaluated on every read, so it yields null without a model and the new model's group after a
    /// swap.
    /// </summary>
    protected override RangeFilterFacetGroup<double>? RangesParent => Model?.BatterDirectionFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.BatterDirection;
}
