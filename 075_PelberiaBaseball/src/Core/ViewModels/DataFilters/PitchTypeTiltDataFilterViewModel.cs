/*
 * Range-group filter screen whose bounds are TimeSpan values, not doubles; it binds the base range
 * editor to the model's pitch tilt filter and uses the PitchTypeTilt menu item.
 */
#nullable enable
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using System;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class PitchTypeTiltDataFilterViewModel : RangeGroupDataFilterViewModelBase<TimeSpan>
{
    public PitchTypeTiltDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    public override ICompositeFilterFacetGroup<IMultiGameAtBatEvent> Filter => Model.PitchTypeTiltFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PitchTypeTilt;
}
