using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

/// <summary>
/// Base of the multi-game and multi-practice save-report dialogs: holds the screen's state provider, through which the report to save is sent, and the application state.
/// </summary>
public abstract class SaveReportDialogViewModel : ViewModelBase
{
    protected SaveReportDialogViewModel(IMultiEntityStateProvider stateProvider, IApplicationStateProvider appState)
    {
        StateProvider = stateProvider ?? throw new ArgumentNullException(nameof(stateProvider));
        AppState = appState ?? throw new ArgumentNullException(nameof(appState));
    }

    protected IMultiEntityStateProvider StateProvider { get; }

    protected IApplicationStateProvider AppState { get; }
}
