/*
 * Connects the abstract pitch chart settings view model to a multi-practice state provider and a
 * chart settings service.
 */
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame.VisualFilters;
public sealed class MultiPracticePitchChartSettingsViewModel : PitchChartSettingsViewModel
{
	public MultiPracticePitchChartSettingsViewModel(IMultiPracticeStateProvider state, IChartsSettingsService chartSettings) : base(state, chartSettings)
	{
	}
}
