/*
 * Feeds the range base the model's hit spin rate ranges, as double bounds, together with the menu
 * entry the filter is listed under.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Edits the ranges of the model's BatterHitSpinRateFilter.
/// </summary>
public sealed class BatterHitSpinRateDataFilterViewModel : RangeDataFilterViewModelBase<double>
{
    public BatterHitSpinRateDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    /// <summary>
    /// Returns null while no model is set, and the current model's group otherwise, since it is not
    /// cached.
    /// </summary>
    protected override RangeFilterFacetGroup<double>? RangesParent => Model?.BatterHitSpinRateFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.BatterHitSpinRate;
}
