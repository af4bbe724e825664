using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

/// <summary>
/// Base of the multi-game and multi-practice filter summaries: holds the screen's state provider, through which the chart whose filter summary is shown is sent, and the application state.
/// </summary>
public abstract class FilterSummaryViewModel : ViewModelBase
{
    protected FilterSummaryViewModel(IMultiEntityStateProvider stateProvider, IApplicationStateProvider appState)
    {
        StateProvider = stateProvider ?? throw new ArgumentNullException(nameof(stateProvider));
        AppState = appState ?? throw new ArgumentNullException(nameof(appState));
    }

    protected IMultiEntityStateProvider StateProvider { get; }

    protected IApplicationStateProvider AppState { get; }
}
