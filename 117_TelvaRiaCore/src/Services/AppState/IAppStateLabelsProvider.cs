using System.Collections.Generic;
using TelvaRia.Core.ViewModels.AppState;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Core.Services.AppState;

/// <summary>
/// Provides all app state labels (unique values),
/// it could be used to let user pick an existing label
/// </summary>
public interface IAppStateLabelsProvider
{
    /// <summary>
    /// Loads labels from existing app states,
    /// doesn't account for removal of app states
    /// </summary>
    void LoadLabels(IReadOnlyCollection<ApplicationStateInfo> appStates);
    /// <summary>
    /// Needed before reloading, because LoadLabels adds labels and never removes stale ones.
    /// </summary>
    void Clear();
    IReadOnlyCollection<string> GetLabels();
}
