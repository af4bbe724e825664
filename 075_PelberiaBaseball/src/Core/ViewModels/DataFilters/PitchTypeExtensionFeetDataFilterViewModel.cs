using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Binds the model's PitchTypeExtensionFeetFilter (one range group per pitch type) to the range group editor.
/// </summary>
public sealed class PitchTypeExtensionFeetDataFilterViewModel : RangeGroupDataFilterViewModelBase<double>
{
    public PitchTypeExtensionFeetDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    public override ICompositeFilterFacetGroup<IMultiGameAtBatEvent> Filter => Model.PitchTypeExtensionFeetFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PitchTypeExtensionFeet;
}
