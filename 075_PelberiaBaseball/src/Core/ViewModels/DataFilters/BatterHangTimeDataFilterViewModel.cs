/*
 * Binds the model's hang time ranges to the range base; here the base's type argument is TimeSpan,
 * so the bounds are durations, not plain numbers.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Edits the ranges of the model's BatterHangTimeFilter.
/// </summary>
public sealed class BatterHangTimeDataFilterViewModel : RangeDataFilterViewModelBase<TimeSpan>
{
    public BatterHangTimeDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    /// <summary>
    /// Null with no model; re-evaluated on each read, so it follows a replaced model.
    /// </summary>
    protected override RangeFilterFacetGroup<TimeSpan>? RangesParent => Model?.BatterHangTimeFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.BatterHangTime;
}
