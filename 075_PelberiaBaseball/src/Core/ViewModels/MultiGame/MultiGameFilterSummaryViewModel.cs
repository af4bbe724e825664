/*
 * Multi-game filter summary view model: it adds no behaviour and passes the multi-game state
 * provider to FilterSummaryViewModel.
 */
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public sealed class MultiGameFilterSummaryViewModel : FilterSummaryViewModel
{
    public MultiGameFilterSummaryViewModel(IMultiGameStateProvider stateProvider, IApplicationStateProvider appState)
        : base(stateProvider, appState)
    {
    }
}
