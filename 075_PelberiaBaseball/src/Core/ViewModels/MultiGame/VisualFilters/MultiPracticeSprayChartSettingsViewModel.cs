/*
 * Connects the abstract spray chart settings view model to a multi-practice state provider and
 * adds nothing else.
 */
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame.VisualFilters;
public sealed class MultiPracticeSprayChartSettingsViewModel : SprayChartSettingsViewModel
{
	public MultiPracticeSprayChartSettingsViewModel(IMultiPracticeStateProvider state) : base(state)
	{
	}
}
