/*
 * Declares the contract shared by the file-backed provider and the in-memory one. It includes
 * folder-name constants and two default members computed from other properties.
 */
using System.IO;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Configuration
{
    public interface IConfigurationProviderBase
    {
        /// <summary>
        /// This is the same folder name that ConfigurationProviderBase writes literally when
        /// building _appDataDirectory.
        /// </summary>
        public const string SynergyFolder = "IxtaNor";
        public const string VideoCache = "VideoCache";
        /// <summary>
        /// This matches the folder name AppVideoSettings uses for its default import folder.
        /// </summary>
        public const string CaptureImports = "CaptureImports";
        string SynergyWebClientBaseAddress { get; }
        string AppDataDir { get; }
        string EnvironmentName { get; }
        bool IsProductionEnvironment { get; }
        string EnvironmentFolderName { get; }
        bool SupportsAdvancedFeatures { get; }
        bool IsBaseball { get; set; }
        /// <summary>
        /// A default interface member, so implementers get it as the negation of IsBaseball without
        /// declaring it.
        /// </summary>
        bool IsSoftball { get => !IsBaseball; }
        string LastAppRunVersion { get; set; }
        string CurrentAppVersion { get; }
        string DefaultCultureName { get; set; }


        string GetUserAppDir(string username);
        void SaveUserAppDir(string username, string folderPath);
        void CleanupUserAppDir(string username, string folderPath);
        string GetUploadSaveStoragePath(string username, string appDataDirPath = "");
        Task CopyUploadState(string username, string newAppDataDir);
        Task DeleteUploadState(string username, string oldAppDataDir);
        /// <summary>
        /// Derived from AppDataDir, so an empty AppDataDir gives the relative path "VideoCache".
        /// </summary>
        public string DefaultVideoCachePath { get => Path.Combine(AppDataDir, VideoCache); }
    }
}
