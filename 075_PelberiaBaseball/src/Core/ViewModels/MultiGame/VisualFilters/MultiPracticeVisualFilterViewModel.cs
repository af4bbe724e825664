/*
 * Connects the visual filter view model to a multi-practice state provider and to the localization
 * service and state, passing them unchanged to VisualFilterViewModel.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame.VisualFilters;

public class MultiPracticeVisualFilterViewModel : VisualFilterViewModel
{
	public MultiPracticeVisualFilterViewModel(	IMultiPracticeStateProvider chartState, ILocalizationService localization, ILocalizationStateProvider localizationState)
		: base(chartState, localization, localizationState)
	{
	}
}
