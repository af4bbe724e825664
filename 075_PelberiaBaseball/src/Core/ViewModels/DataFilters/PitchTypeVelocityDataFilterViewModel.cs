/*
 * Pitch velocity filter screen built on the velocity range base rather than the plain range base.
 * It passes the localization state provider and localization service through to that base, binds
 * to the model's pitch velocity filter and uses the PitchTypeVelocity menu item.
 */
#nullable enable
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class PitchTypeVelocityDataFilterViewModel : VelocityRangeGroupDataFilterViewModelBase
{
    public PitchTypeVelocityDataFilterViewModel(IDataFilterStateProvider stateProvider, 
        ILocalizationStateProvider localizationStateProvider,
        ILocalizationService localizationService) : base(stateProvider, localizationStateProvider, localizationService)
        {
        }

    public override ICompositeFilterFacetGroup<IMultiGameAtBatEvent> Filter => Model.PitchTypeVelocityFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PitchTypeVelocity;
}
