/*
 * Multi-game save-report dialog view model: it adds no behaviour and passes the multi-game state
 * provider to SaveReportDialogViewModel.
 */
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public sealed class MultiGameSaveReportDialogViewModel : SaveReportDialogViewModel
{
    public MultiGameSaveReportDialogViewModel(IMultiGameStateProvider stateProvider, IApplicationStateProvider appState)
        : base(stateProvider, appState)
    {
    }
}
