/*
 * Wraps a team storage service to list, load, relabel, save and delete saved report states,
 * translating legacy-format data when asked. Legacy listing fetches the stored files and the
 * legacy groups together, converts each file using the groups looked up by id, and logs and skips
 * files that fail to convert. Loading fetches raw content, then either runs the legacy converter
 * or deserializes it, and stamps the requested id on the result. Relabeling loads a state in the
 * current format, replaces its labels and writes it back under the same id, while save and delete
 * pass straight through.
 */
using Serilog;
using TelvaRia.Data.Legacy.Services;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Services;
using System.Threading;

namespace TelvaRia.Data.Services
{
    /// <summary>
    /// Holds no state of its own beyond the three injected collaborators, so every call goes to the
    /// storage service.
    /// </summary>
    public class AppStatesDataProvider : IAppStatesDataProvider
    {
        private readonly ITeamsService _dataProvider;
        private readonly IDataProviderSerializer _serializer;
        private readonly ILegacyApplicationStateConverter _legacyAppStateConverter;


        public AppStatesDataProvider(
            ITeamsService dataProvider,
            IDataProviderSerializer serializer,
            ILegacyApplicationStateConverter legacyAppStateConverter)
        {
            _dataProvider = dataProvider;
            _serializer = serializer;
            _legacyAppStateConverter = legacyAppStateConverter;
        }


        /// <summary>
        /// The legacy flag picks the route: false returns the storage service's list as is, true
        /// builds the list by converting each legacy file.
        /// </summary>
        public Task<List<ApplicationStateInfo>> GetSavedReportsStatesList(bool legacyFormat, bool ignoreCache = false, CancellationToken cancellationToken = default)
        {
            if (!legacyFormat)
                return _dataProvider.GetSavedReportsStatesList(ignoreCache, cancellationToken);

            return GetSavedLegacyReportsStatesList(ignoreCache, cancellationToken);
        }

        private async Task<List<ApplicationStateInfo>> GetSavedLegacyReportsStatesList(bool ignoreCache, CancellationToken cancellationToken = default)
        {
            List<ApplicationStateInfo> appStatesInfo = new List<ApplicationStateInfo>();

            var filesTask = _dataProvider.GetSavedLegacyReportsStatesList(ignoreCache, cancellationToken);
            var legacyGroupsTask = _dataProvider.GetSavedLegacyReportsGroups(ignoreCache, cancellationToken);
            // Both requests are started before awaiting, so they run concurrently, and reading
            // Result afterwards does not block because both have finished.
            await Task.WhenAll(filesTask, legacyGroupsTask);

            var files = filesTask.Result;
            // Groups are keyed by id for lookup during conversion, and a duplicate group id makes
            // ToDictionary throw, failing the whole listing.
            var groups = legacyGroupsTask.Result.ToDictionary(g => g.Id, g => g);

            foreach (var file in files)
            {
                // A file that fails to convert is logged and skipped, so with three files where
                // the second throws, the list holds two entries.
                try
                {
                    ApplicationStateInfo appStateInfo = _legacyAppStateConverter.ConvertAppStateInfo(file.Data, groups);

                    // Id and Updated come from the stored file record and overwrite whatever the
                    // converter produced.
                    appStateInfo.Id = file.Id;
                    appStateInfo.Updated = file.Updated;
                    appStatesInfo.Add(appStateInfo);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "An error occurred, could not convert app state info . FileId: {FileId}.", file.Id);
                }
            }
            return appStatesInfo;
        }

        public async Task<ApplicationState?> GetSavedReportsState(string id, bool legacyFormat, CancellationToken cancellationToken = default)
        {
            string content = await _dataProvider.GetApplicationStateData(id, cancellationToken);

            ApplicationState appState;
            if (legacyFormat)
                appState = await _legacyAppStateConverter.ConvertAppState(content);
            else
                appState = _serializer.Deserialize<ApplicationState>(content)!;

            // The id is set from the argument after conversion, so the returned state carries the
            // id it was requested by.
            appState.Id = id;
            return appState;
        }

        public async Task UpdateSavedReportsLabels(string id, IReadOnlyCollection<string>? labels, CancellationToken cancellationToken = default)
        {
            // Always loads in the current format, so labels are only updated for non-legacy
            // states.
            var appState = await GetSavedReportsState(id, legacyFormat: false, cancellationToken);

            if (appState == null)
                return;

            // Null labels clear the field to null; otherwise the collection is copied into a new
            // array.
            appState.Labels = labels?.ToArray();

            await _dataProvider.SaveReportsState(appState, id, cancellationToken);
        }
        
        public Task<string> SaveReportsState(ApplicationState appState, string fileId, CancellationToken cancellationToken = default)
        {
            return _dataProvider.SaveReportsState(appState, fileId, cancellationToken);
        }

        public Task DeleteSavedReportsState(string id, CancellationToken cancellationToken = default)
        {
            return _dataProvider.DeleteSavedReportsState(id, cancellationToken);
        }
    }
}
