using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Binds the model's PitchTypeHorizontalBreakFilter (one range group per pitch type) to the range group editor.
/// </summary>
public sealed class PitchTypeHorizontalBreakDataFilterViewModel : RangeGroupDataFilterViewModelBase<double>
{
    public PitchTypeHorizontalBreakDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    public override ICompositeFilterFacetGroup<IMultiGameAtBatEvent> Filter => Model.PitchTypeHorizontalBreakFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PitchTypeHorizontalBreak;
}
