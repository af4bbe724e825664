/*
 * Offline-database service whose connection check always reports true and whose copy, delete and
 * switch operations complete at once without touching any files.
 */
namespace Pelberia.Baseball.Data.Service
{
    public class FakeOfflineDataService : IOfflineDataService
    {

        public Task<bool> CheckConnection(TimeSpan? timeout = null, bool returnTrueWhenOffline = true)
            => Task.FromResult(true);

        public Task CopyOfflineDatabase(string newAppDataDirPath) => Task.CompletedTask;

        public Task DeleteOfflineDatabase(string oldAppDataDirPath) => Task.CompletedTask;

        public Task SwitchOfflineDatabase(string newAppDataDirPath) => Task.CompletedTask;
    }
}
