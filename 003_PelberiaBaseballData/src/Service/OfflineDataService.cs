using Pelberia.Baseball.Data.Provider;

namespace Pelberia.Baseball.Data.Service
{
    /// <summary>
    /// Service for offline data operations
    /// </summary>
    public class OfflineDataService : IOfflineDataService
    {
        /// <summary>
        /// All operations forward to this provider; the service adds no state, caching or checks of
        /// its own.
        /// </summary>
        private readonly IBaseballDataProvider _dataProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineDataService"/> class.
        /// </summary>
        /// <param name="dataProvider">The data provider instance.</param>
        public OfflineDataService(IBaseballDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// Checks if there is an active connection
        /// </summary>
        /// <param name="timeout">Optional timeout</param>
        /// <param name="returnTrueWhenOffline">Return true when offline</param>
        /// <returns>True if connected</returns>
        public Task<bool> CheckConnection(TimeSpan? timeout = null, bool returnTrueWhenOffline = true)
            => _dataProvider.Connection.Check(timeout, returnTrueWhenOffline);

        /// <summary>
        /// Copies the offline database to a new location
        /// </summary>
        /// <param name="newAppDataDirPath">New app data directory path</param>
        public Task CopyOfflineDatabase(string newAppDataDirPath)
            => _dataProvider.CopyOfflineDatabase(newAppDataDirPath);
        
        /// <summary>
        /// Switches to use the offline database at the specified location
        /// </summary>
        /// <param name="newAppDataDirPath">New app data directory path</param>
        public Task SwitchOfflineDatabase(string newAppDataDirPath)
            => _dataProvider.SwitchOfflineDatabase(newAppDataDirPath);
            
        /// <summary>
        /// Deletes the offline database at the specified location
        /// </summary>
        /// <param name="oldAppDataDirPath">Old app data directory path</param>
        public Task DeleteOfflineDatabase(string oldAppDataDirPath)
            => _dataProvider.DeleteOfflineDatabase(oldAppDataDirPath);
    }
}
