using TelvaRia.Core.ViewModels.AppState;

namespace TelvaRia.Core.Services.AppState;

/// <summary>
/// Represents service for filtering application states
/// </summary>
public interface IAppStateInfoFilteringService
{
    /// <summary>
    /// The filtering option defaults to All, so only the query narrows the result.
    /// </summary>
    bool FilteringPredicate(IAppStateInfoViewModel appState, 
        string query,
        AppStatesFilterOptions filteringOption = AppStatesFilterOptions.All);
}
