/*
 * Range-group filter screen over double values that binds the base range editor to the model's
 * pitch vertical release angle filter and identifies itself by the PitchTypeVerticalReleaseAngle
 * menu item.
 */
#nullable enable
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class PitchTypeVerticalReleaseAngleDataFilterViewModel : RangeGroupDataFilterViewModelBase<double>
{
    public PitchTypeVerticalReleaseAngleDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    public override ICompositeFilterFacetGroup<IMultiGameAtBatEvent> Filter => Model.PitchTypeVerticalReleaseAngleFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PitchTypeVerticalReleaseAngle;
}
