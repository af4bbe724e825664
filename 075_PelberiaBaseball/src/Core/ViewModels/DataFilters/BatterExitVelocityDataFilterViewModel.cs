/*
 * Gives the velocity range base the model's exit velocity ranges and their menu entry; unlike the
 * plain range filters, it also takes the localization services, which it passes on to that base
 * unchanged.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Edits the ranges of the model's BatterExitVelocityFilter.
/// </summary>
public sealed class BatterExitVelocityDataFilterViewModel : VelocityRangeDataFilterViewModelBase
{
    public BatterExitVelocityDataFilterViewModel(IDataFilterStateProvider stateProvider, ILocalizationStateProvider localizationStateProvider, ILocalizationService localizationService) : base(stateProvider, localizationStateProvider, localizationService)
    {
    }

    /// <summary>
    /// Null without a model; read anew each time, so a replaced model is followed.
    /// </summary>
    protected override RangeFilterFacetGroup<double>? RangesParent => Model?.BatterExitVelocityFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.BatterExitVelocity;
}
