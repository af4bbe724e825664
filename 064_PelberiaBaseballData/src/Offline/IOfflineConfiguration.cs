/*
 * Settings read by the offline provider: the environment folder and per-user app directory that
 * locate each user's offline data, the server base address passed to connection health, and the
 * offline sync switches.
 */
namespace Pelberia.Baseball.Data.Offline;

public interface IOfflineConfiguration
{
    DataMode DataMode { get; }
    string AppOfflineStateFolder { get; }
    string EnvironmentName { get; }
    bool IsProduction { get; }
    string EnvironmentFolderName { get; }
    string SynergyWebClientBaseAddress { get; }
    bool OfflineSyncCompletedGames { get; set; }
    bool OfflineSyncCompletedPracticeSessions { get; set; }
    bool OfflineSyncAtStartup { get; set; }
    bool CanStartOffline { get; }

    string GetUserAppDir(string username);
}
