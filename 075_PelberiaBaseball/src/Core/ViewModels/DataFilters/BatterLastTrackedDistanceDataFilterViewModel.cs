/*
 * Lets the range base edit the model's last tracked distance ranges, which are double bounds, and
 * names the menu entry for them.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Edits the ranges of the model's BatterLastTrackedDistanceFilter.
/// </summary>
public sealed class BatterLastTrackedDistanceDataFilterViewModel : RangeDataFilterViewModelBase<double>
{
    public BatterLastTrackedDistanceDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    /// <summary>
    /// Null before a model exists; each read goes to the current model, so replacing the model
    /// needs no extra step here.
    /// </summary>
    protected override RangeFilterFacetGroup<double>? RangesParent => Model?.BatterLastTrackedDistanceFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.BatterLastTrackedDistance;
}
