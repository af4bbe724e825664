/*
 * Declares the offline data mode and three asynchronous operations on the offline database, each
 * given an app data directory path.
 */
namespace Pelberia.Baseball.Data.Provider
{
    public interface IOfflineDataProvider
    {
        OfflineDataMode Mode { get; }

        Task CopyOfflineDatabase(string newAppDataDirPath);

        Task SwitchOfflineDatabase(string newAppDataDirPath);

        Task DeleteOfflineDatabase(string oldAppDataDirPath);
    }
}
