using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Binds the model's PitchTypeHorizontalApproachAngleFilter (one range group per pitch type) to the range group editor.
/// </summary>
public sealed class PitchTypeHorizontalApproachAngleDataFilterViewModel : RangeGroupDataFilterViewModelBase<double>
{
    public PitchTypeHorizontalApproachAngleDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    public override ICompositeFilterFacetGroup<IMultiGameAtBatEvent> Filter => Model.PitchTypeHorizontalApproachAngleFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PitchTypeHorizontalApproachAngle;
}
