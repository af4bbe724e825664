/*
 * Range-group filter screen whose bounds are TimeSpan values; it binds the base range editor to
 * the model's pitch time-to-home-plate filter and identifies itself by the
 * PitchTypeTimeToHomePlate menu item.
 */
#nullable enable
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using System;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class PitchTypeTimeToHomePlateDataFilterViewModel : RangeGroupDataFilterViewModelBase<TimeSpan>
{
    public PitchTypeTimeToHomePlateDataFilterViewModel(IDataFilterStateProvider stateProvider) : 
        base(stateProvider)
    {
    }

    public override ICompositeFilterFacetGroup<IMultiGameAtBatEvent> Filter => Model.PitchTypeTimeToHomePlateFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PitchTypeTimeToHomePlate;
}
