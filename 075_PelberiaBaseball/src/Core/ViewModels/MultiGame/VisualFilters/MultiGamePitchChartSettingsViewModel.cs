/*
 * Connects the abstract pitch chart settings view model to a multi-game state provider and a chart
 * settings service.
 */
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame.VisualFilters;

public sealed class MultiGamePitchChartSettingsViewModel : PitchChartSettingsViewModel
{
    public MultiGamePitchChartSettingsViewModel(IMultiGameStateProvider state, IChartsSettingsService chartSettings) : base(state, chartSettings)
    {
    }
}
