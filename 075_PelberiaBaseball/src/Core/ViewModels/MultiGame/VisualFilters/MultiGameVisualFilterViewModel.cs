/*
 * Connects the visual filter view model to a multi-game state provider and to the localization
 * service and localization state. It passes all three unchanged to VisualFilterViewModel and adds
 * no behavior.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.VisualSettings;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame.VisualFilters;

public class MultiGameVisualFilterViewModel : VisualFilterViewModel
{
    public MultiGameVisualFilterViewModel(IMultiGameStateProvider chartState, ILocalizationService localization, ILocalizationStateProvider localizationState)
        : base(chartState, localization, localizationState)
    {
    }
}
