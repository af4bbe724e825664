/*
 * Saved report states: list them, load one by id, relabel, save and delete, all asynchronous and
 * cancellable.
 */
namespace TelvaRia.Model.Services;

using TelvaRia.Model.DataFilters.Persistance;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

public interface IAppStatesDataProvider
{
    /// <summary>
    /// legacyFormat is passed both when listing and when loading a single state; ignoreCache
    /// defaults to false.
    /// </summary>
    Task<List<ApplicationStateInfo>> GetSavedReportsStatesList(bool legacyFormat, bool ignoreCache = false, CancellationToken cancellationToken = default);

    Task<ApplicationState> GetSavedReportsState(string id, bool legacyFormat, CancellationToken cancellationToken = default);

    Task UpdateSavedReportsLabels(string id, IReadOnlyCollection<string> labels, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes a fileId alongside the state and yields a string.
    /// </summary>
    Task<string> SaveReportsState(ApplicationState appState, string fileId, CancellationToken cancellationToken = default);

    Task DeleteSavedReportsState(string id, CancellationToken cancellationToken = default);
}
