/*
 * Connects the abstract spray chart settings view model to a multi-game state provider and adds
 * nothing else.
 */
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame.VisualFilters;

public sealed class MultiGameSprayChartSettingsViewModel : SprayChartSettingsViewModel
{
    public MultiGameSprayChartSettingsViewModel(IMultiGameStateProvider state) : base(state)
    {
    }
}
