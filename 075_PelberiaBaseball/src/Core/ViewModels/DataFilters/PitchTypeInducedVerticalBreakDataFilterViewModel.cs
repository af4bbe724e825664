using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Binds the model's PitchTypeInducedVerticalBreakFilter (one range group per pitch type) to the range group editor.
/// </summary>
public sealed class PitchTypeInducedVerticalBreakDataFilterViewModel : RangeGroupDataFilterViewModelBase<double>
{
    public PitchTypeInducedVerticalBreakDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    public override ICompositeFilterFacetGroup<IMultiGameAtBatEvent> Filter => Model.PitchTypeInducedVerticalBreakFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PitchTypeInducedVerticalBreak;
}
