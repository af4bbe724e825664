/*
 * Implements IConfigurationProviderBase entirely with settable auto-properties and methods that do
 * nothing, so no file or config access happens. Path methods return empty strings, and the
 * upload-state methods return already-completed tasks.
 */
using ReactiveUI;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Configuration
{
    public abstract class ConfigurationProviderBaseFake : ReactiveObject, IConfigurationProviderBase
    {
        /// <summary>
        /// Unlike the base provider, this is independent of EnvironmentName, so each must be set
        /// separately.
        /// </summary>
        public bool IsProductionEnvironment { get; set; }
        public bool SupportsAdvancedFeatures { get; set; }
        public void CleanupUserAppDir(string username, string folderPath)
        {
        }

        /// <summary>
        /// Callers that combine this with other segments get relative paths.
        /// </summary>
        public string GetUserAppDir(string username) => string.Empty;
        public void SaveUserAppDir(string username, string folderPath)
        {
        }

        public string GetUploadSaveStoragePath(string username, string appDataDirPath = "") => string.Empty;
        public Task CopyUploadState(string username, string newAppDataDir) => Task.CompletedTask;
        public Task DeleteUploadState(string username, string oldAppDataDir) => Task.CompletedTask;
        public string SynergyWebClientBaseAddress { get; set; } = string.Empty;
        public string AppDataDir { get; set; } = string.Empty;
        public string EnvironmentName { get; set; } = string.Empty;
        public string EnvironmentFolderName { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to true, so IsSoftball starts as false.
        /// </summary>
        public bool IsBaseball { get; set; } = true;
        public string LastAppRunVersion { get; set; } = string.Empty;
        public string CurrentAppVersion { get; set; } = string.Empty;
        /// <summary>
        /// Matches the fallback culture the file-backed provider uses.
        /// </summary>
        public string DefaultCultureName { get; set; } = "en-US";
    }
}
