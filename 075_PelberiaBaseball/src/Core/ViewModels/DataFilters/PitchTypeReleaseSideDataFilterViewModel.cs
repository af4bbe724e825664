/*
 * Range-group filter screen over double values that binds the base range editor to the model's
 * pitch release side filter and identifies itself by the PitchTypeReleaseSide menu item.
 */
#nullable enable
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class PitchTypeReleaseSideDataFilterViewModel : RangeGroupDataFilterViewModelBase<double>
{
    public PitchTypeReleaseSideDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    public override ICompositeFilterFacetGroup<IMultiGameAtBatEvent> Filter => Model.PitchTypeReleaseSideFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PitchTypeReleaseSide;
}
