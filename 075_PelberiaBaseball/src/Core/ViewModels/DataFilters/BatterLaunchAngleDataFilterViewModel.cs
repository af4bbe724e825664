/*
 * Attaches the model's launch angle ranges, held as doubles, to the shared range editor and tags
 * them with their menu entry.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Edits the ranges of the model's BatterLaunchAngleFilter.
/// </summary>
public sealed class BatterLaunchAngleDataFilterViewModel : RangeDataFilterViewModelBase<double>
{
    public BatterLaunchAngleDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    /// <summary>
    /// Null without a model; the group is fetched from the current model on every read.
    /// </summary>
    protected override RangeFilterFacetGroup<double>? RangesParent => Model?.BatterLaunchAngleFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.BatterLaunchAngle;
}
