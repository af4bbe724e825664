/*
 * Reads serialized legacy data into an ApplicationState asynchronously, or into an
 * ApplicationStateInfo using a caller-supplied dictionary of storage groups keyed by string.
 */
using TelvaRia.Model.AppStorage;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Data.Legacy.Services;

public interface ILegacyApplicationStateConverter
{
    Task<ApplicationState> ConvertAppState(string serializedData);

    ApplicationStateInfo ConvertAppStateInfo(
        string serializedData,
        Dictionary<string, AppStorageGroup> reportsGroupsDictionary
    );
}
