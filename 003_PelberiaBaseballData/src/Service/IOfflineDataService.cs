namespace Pelberia.Baseball.Data.Service;

/// <summary>
/// Connection checks and moving the offline database between app data directories.
/// </summary>
public interface IOfflineDataService
{
    /// <summary>
    /// Verifica a conectividade com a internet (opcionalmente com um webservice específico)
    /// </summary>
    Task<Boolean> CheckConnection(TimeSpan? timeout = null, Boolean returnTrueWhenOffline = true);

    /// <summary>
    /// Copy, then switch, then delete the old database, so data stays at one path until the new one
    /// is active.
    /// </summary>
    Task CopyOfflineDatabase(String newAppDataDirPath);

    Task SwitchOfflineDatabase(String newAppDataDirPath);

    Task DeleteOfflineDatabase(String oldAppDataDirPath);
}
