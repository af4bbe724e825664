/*
 * Everything but the filter and the menu entry comes from the velocity base, which receives the
 * state provider and both localization services unchanged.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Binds the model's PitchTypeHomePlateSpeedFilter (one range group per pitch type) to the range group editor.
/// </summary>
public sealed class PitchTypeHomePlateSpeedDataFilterViewModel : VelocityRangeGroupDataFilterViewModelBase
{
    public PitchTypeHomePlateSpeedDataFilterViewModel(IDataFilterStateProvider stateProvider,
        ILocalizationStateProvider localizationStateProvider,
        ILocalizationService localizationService) : base(stateProvider, localizationStateProvider, localizationService)
    {
    }

    /// <summary>
    /// Reads Model without a null check, so it is valid only after a model is assigned.
    /// </summary>
    public override ICompositeFilterFacetGroup<IMultiGameAtBatEvent> Filter => Model.PitchTypeHomePlateSpeedFilter;

    /// <summary>
    /// Identifies this screen among the data filter menu entries.
    /// </summary>
    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PitchTypeHomePlateSpeed;
}
