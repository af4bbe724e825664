/*
 * Base configuration provider that works out the environment (production, stage or dev) from the
 * SynergyWebClientBaseAddress app setting, read from the executable's config file in the
 * constructor. Individual values are stored as JSON files named after the calling member, either
 * in a folder named after the entry assembly or in a per-user folder. GetUserAppDir picks that
 * per-user folder from a small .settings JSON file, and falls back to the shared app data
 * directory when that file is missing, unreadable or points at a folder that no longer exists. The
 * upload-state helpers compute, copy and delete an UploadState folder inside the user folder, so
 * it can move when the user's folder changes. File opens retry on IOException up to 50 times, 100
 * ms apart.
 */
using Newtonsoft.Json;
using Polly;
using ReactiveUI;
using Pelberia.Common;
using Pelberia.Logger;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Configuration
{
    public abstract class ConfigurationProviderBase : ReactiveObject, IConfigurationProviderBase
    {
        private const string ProductionEnvironmentName = "production";
        private const string StageEnvironmentName = "stage";
        private const string DevEnvironmentName = "dev";
        private const string UploadState = nameof(UploadState);

        /// <summary>
        /// On Windows this is the roaming ApplicationData folder, and elsewhere the Personal
        /// folder, with a fixed subfolder appended. AppVideoSettings builds its paths from the same
        /// value.
        /// </summary>
        protected internal static readonly string _appDataDirectory =
            Path.Combine(Environment.GetFolderPath(RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? Environment.SpecialFolder.ApplicationData : Environment.SpecialFolder.Personal),
                "IxtaNor");
        /// <summary>
        /// While this is null, GetForCurrentUser returns its default without touching disk and
        /// SetForCurrentUser throws.
        /// </summary>
        protected string _userName = null;
        /// <summary>
        /// This is the folder used by Get and Set when no explicit path is passed.
        /// </summary>
        protected readonly string _configFolder = Path.Combine(_appDataDirectory, Assembly.GetEntryAssembly().GetName().Name);
        protected readonly System.Configuration.Configuration _exeConfiguration;
        /// <summary>
        /// Holds the JSON shape of a user's .settings file, which records the single folder where
        /// that user's data lives.
        /// </summary>
        private sealed class UserAppConfig
        {
            /// <summary>
            /// Save compares against the shared directory and deletes the file rather than writing
            /// it when they match. An empty UserAppFolder is not counted as default here, but
            /// GetUserAppDir treats empty the same way.
            /// </summary>
            bool IsDefault { get => UserAppFolder == _appDataDirectory; }

            /// <summary>
            /// The read runs inside OpenFileWithRetry, so IO errors are retried. JSON errors
            /// propagate, and GetUserAppDir handles them.
            /// </summary>
            internal static UserAppConfig Read(string filePath) => OpenFileWithRetry(() =>
            {
                if (!File.Exists(filePath))
                    return null;
                return JsonConvert.DeserializeObject<UserAppConfig>(File.ReadAllText(filePath));
            });

            internal void Save(string filePath)
            {
                if (IsDefault)
                {
                    TryDelete(filePath);
                    return;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                File.WriteAllText(filePath, JsonConvert.SerializeObject(this));
            }

            /// <summary>
            /// Logs and swallows any delete failure, so callers carry on after a failed cleanup.
            /// </summary>
            internal static void TryDelete(string filePath)
            {
                if (!File.Exists(filePath))
                    return;
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    SynergyLogger.Warning("OfflineData", ex, "Failed to delete user app settings file.", null, nameof(UserAppConfig.TryDelete));
                }
            }

            public string UserAppFolder { get; set; } = string.Empty;
        }

        private string _defaultCultureName = string.Empty;
        public string AppDataDir { get => _appDataDirectory; }
        public virtual string SynergyWebClientBaseAddress { get; }
        public string EnvironmentName
        {
            get
            {
                // The checks run in order, so an address containing both "-stage" and "-dev" gives
                // stage. Any other address, including an empty one, counts as production.
                if (SynergyWebClientBaseAddress.Contains("-stage"))
                    return StageEnvironmentName;
                if (SynergyWebClientBaseAddress.Contains("-dev"))
                    return DevEnvironmentName;
                return ProductionEnvironmentName;
            }
        }
        public bool IsProductionEnvironment { get => EnvironmentName == ProductionEnvironmentName; }
        /// <summary>
        /// Gives "Baseball" for production, or "Baseball.stage" / "Baseball.dev" otherwise. Every
        /// per-environment path in this class includes this folder.
        /// </summary>
        public string EnvironmentFolderName { get => IsProductionEnvironment ? "Baseball" : $"Baseball.{EnvironmentName}"; }
        public abstract string CurrentAppVersion { get; }

        private bool? _supportsAdvancedFeatures;
        public bool SupportsAdvancedFeatures
        {
            get
            {
                // The setting is parsed once and then cached. A missing or unparsable value caches
                // false.
                if (_supportsAdvancedFeatures.HasValue)
                    return _supportsAdvancedFeatures.Value;
                // CallerMemberName inside the getter makes the key "SupportsAdvancedFeatures".
                _supportsAdvancedFeatures = bool.TryParse(GetAppSetting(), out bool result) && result;
                return _supportsAdvancedFeatures.Value;
            }
        }
        private bool? _isBaseball;
        public bool IsBaseball { get; set; }

        public string LastAppRunVersion
        {
            // The value is read from and written to a JSON file named "LastAppRunVersion" in
            // _configFolder.
            get => Get<string>() ?? string.Empty;
            set => Set(value);
        }

        /// <summary>
        /// This can be used as the default culture name in the absence of a user-defined culture.
        /// </summary>
        public string DefaultCultureName
        {
            get
            {
                // Because an empty string triggers a reload, a stored empty value is re-read from
                // disk on every access. "en-US" is used when the file is absent or holds null.
                if (string.IsNullOrEmpty(_defaultCultureName))
                {
                    _defaultCultureName = Get("en-US") ?? string.Empty;
                }

                return _defaultCultureName;
            }
            set
            {
                // Set logs and swallows write failures, so the cached field is updated even when
                // the file was not written.
                Set(value);
                _defaultCultureName = value;
            }
        }

        protected ConfigurationProviderBase(string exePath = "")
        {
            // An empty exePath opens the running executable's configuration.
            _exeConfiguration = string.IsNullOrEmpty(exePath) ?
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None) :
                ConfigurationManager.OpenExeConfiguration(exePath);
            // The base address is used to determine the environment name.
            SynergyWebClientBaseAddress = GetAppSetting(nameof(SynergyWebClientBaseAddress)) ?? string.Empty;
        }

        /// <summary>
        /// Returns null when the key is absent.
        /// </summary>
        protected string GetAppSetting([CallerMemberName] string key = null) => _exeConfiguration.AppSettings.Settings[key]?.Value;

        /// <summary>
        /// Changes the in-memory configuration object only; this method does not save it to disk.
        /// </summary>
        protected void SaveAppSetting(string value, [CallerMemberName] string key = null)
        {
            var setting = _exeConfiguration.AppSettings.Settings[key];
            if (setting != null)
            {
                setting.Value = value;
            }
            else
            {
                _exeConfiguration.AppSettings.Settings.Add(key, value);
            }
        }
        public string AppOfflineStateFolder => Path.Combine(_appDataDirectory, EnvironmentFolderName);
        public bool IsProduction => IsProductionEnvironment;
        private static TResult OpenFileWithRetry<TResult>(Func<TResult> callback)
        {
            // This allows one attempt plus 50 retries, with about 5 seconds of waiting in total.
            // Non-IO exceptions are not caught by the policy and propagate at once.
            var result = Policy.Handle<IOException>().WaitAndRetry(50, _ => TimeSpan.FromMilliseconds(100)).ExecuteAndCapture(callback);
            if (result.Outcome == OutcomeType.Failure)
            {
                // The last IOException is rethrown once the retries are used up.
                throw result.FinalException;
            }
            return result.Result;
        }
        protected Stream OpenFile(string pathIn, string name, FileMode mode, FileAccess access)
        {
            // A null path falls back to _configFolder. The key is used as the file name as-is,
            // with no extension.
            string path = Path.Combine(pathIn ?? _configFolder, name);
            return OpenFileWithRetry(() =>
            {
                // The existence check runs inside the retried callback, so a missing file gives
                // null rather than an exception.
                if (access == FileAccess.Read && !File.Exists(path)) return null;

                if (access == FileAccess.Write)
                {
                    // Make the folder if need be for writing
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }

                return File.Open(path, mode, access);
            });
        }

        private TextWriter OpenWrite(string path, string name)
        {
            // FileMode.Create truncates any existing file before the new JSON is written.
            var stream = OpenFile(path, name, FileMode.Create, FileAccess.Write);
            return stream != null ? new StreamWriter(stream) : null;
        }

        private TextReader OpenRead(string path, string name)
        {
            var stream = OpenFile(path, name, FileMode.Open, FileAccess.Read);
            return stream != null ? new StreamReader(stream) : null;
        }

        private static JsonSerializer Serializer() => JsonSerializer.CreateDefault();
        public TValue Get<TValue>(TValue defaultValue = default, [CallerMemberName] string key = "")
        {
            return GetImpl(defaultValue, null, key);
        }
        public TValue GetForCurrentUser<TValue>(TValue defaultValue = default, [CallerMemberName] string key = "")
        {
            if (_userName == null) return defaultValue;
            // With the default user dir this resolves to <app data>/<environment
            // folder>/<user>/<key>.
            string path = Path.Combine(GetUserAppDir(_userName), EnvironmentFolderName, _userName);
            return GetImpl(defaultValue, path, key);
        }
        private TValue GetImpl<TValue>(TValue defaultValue, string folderPath, string key)
        {
            using (var reader = OpenRead(folderPath, key))
            {
                if (reader == null) return defaultValue;

                // A file containing null falls back to defaultValue. A malformed file throws to
                // the caller, because nothing here catches it.
                var val = (TValue)Serializer().Deserialize(reader, typeof(TValue));
                return val != null ? val : defaultValue;
            }
        }
        public void Set<TValue>(TValue value, [CallerMemberName] string key = "")
        {
            SetImpl(value, null, key);
        }
        public void SetForCurrentUser<TValue>(TValue value, [CallerMemberName] string key = "")
        {
            if (_userName == null) throw new InvalidOperationException("No authenticated user");
            string path = Path.Combine(GetUserAppDir(_userName), EnvironmentFolderName, _userName);
            SetImpl(value, path, key);
        }
        private void SetImpl<TValue>(TValue value, string path, string key)
        {
            try
            {
                // A failure to open or serialize, including exhausted retries, is logged under the
                // key name and not rethrown.
                using (var writer = OpenWrite(path, key))
                {
                    Serializer().Serialize(writer, value);
                }
            }
            catch (Exception ex)
            {
                this.LogError("Program", ex, "Failed to save the following configuration: {ConfigName}.", new object[] { key });
            }
        }

        /// <summary>
        /// The settings file always sits under the shared directory rather than inside the user's
        /// chosen folder, so it can be found before that folder is known.
        /// </summary>
        private string GetUserAppConfigFilePath(string username) =>
            Path.Combine(_appDataDirectory, EnvironmentFolderName, username, username + ".settings");

        public string GetUserAppDir(string username)
        {
            string settingsFilePath = GetUserAppConfigFilePath(username);
            UserAppConfig config;
            try
            {
                config = UserAppConfig.Read(settingsFilePath);
            }
            catch (Exception ex)
            {
                // Deleting the unreadable file stops every later call from failing the same way.
                this.LogWarning("OfflineData", ex, $"Failed to read user app dir. User settings file will be deleted.", null, nameof(GetUserAppDir));
                UserAppConfig.TryDelete(settingsFilePath);
                return _appDataDirectory;
            }
            string folder = config?.UserAppFolder;
            if (string.IsNullOrEmpty(folder))
            {
                return _appDataDirectory;
            }

            // A recorded folder that has since vanished is dropped, and the file is deleted so the
            // shared default applies from then on.
            if (!Directory.Exists(folder))
            {
                this.LogWarning("OfflineData", $"User app dir not found: {folder}. Revert back to default {_appDataDirectory}. User app settings file will be deleted.", null, nameof(GetUserAppDir));
                UserAppConfig.TryDelete(settingsFilePath);
                return _appDataDirectory;
            }

            return folder;
        }

        public void SaveUserAppDir(string username, string folderPath)
        {
            // Passing the shared directory as folderPath makes Save delete the file instead of
            // writing it.
            var config = new UserAppConfig { UserAppFolder = folderPath };
            string configFilePath = GetUserAppConfigFilePath(username);
            config.Save(configFilePath);
        }

        /// <summary>
        /// Responsible for deleting the user folder from a non-default location if that folder is empty.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="folderPath"></param>
        public void CleanupUserAppDir(string username, string folderPath)
        {
            // Only delete empty folder. Do NOT delete files if folder is not empty.
            string previousAppDir = Path.Combine(folderPath, EnvironmentFolderName, username);
            if (Directory.Exists(previousAppDir))
            {
                // Only files count, so a tree of empty subfolders is still removed by the
                // recursive delete.
                if (Directory.EnumerateFiles(previousAppDir, "*.*", SearchOption.AllDirectories).Any())
                    return;
                Directory.Delete(previousAppDir, true);
            }

            // The environment folder is reached only if the user folder was absent or empty, and
            // it is removed only when it holds no files either.
            string previousAppConfigDir = Path.Combine(folderPath, EnvironmentFolderName);
            if (!Directory.Exists(previousAppConfigDir))
                return;

            if (Directory.EnumerateFiles(previousAppConfigDir, "*.*", SearchOption.AllDirectories).Any())
                return;
            Directory.Delete(previousAppConfigDir, true);
            // We do not delete the main folder.
        }

        public string GetUploadSaveStoragePath(string username, string appDataDirPath = "")
        {
            // An empty username yields an empty path instead of throwing.
            if (string.IsNullOrEmpty(username))
                return string.Empty;

            if (string.IsNullOrEmpty(appDataDirPath))
            {
                appDataDirPath = GetUserAppDir(username);
            }

            // Gives <appDataDirPath>/<environment folder>/<user>/UploadState.
            string currentStoragePath = Path.Combine(appDataDirPath, EnvironmentFolderName, username, UploadState);
            return currentStoragePath;
        }

        public Task CopyUploadState(string username, string newAppDataDir)
        {
            // The source comes from the currently saved user dir, so this must run before
            // SaveUserAppDir records the new folder. Otherwise both paths resolve to the same
            // place.
            string currentStoragePath = GetUploadSaveStoragePath(username);
            string newStoragePath = GetUploadSaveStoragePath(username, newAppDataDir);
            return Task.Run(() => DirectoryHelper.CopyAll(new DirectoryInfo(currentStoragePath), new DirectoryInfo(newStoragePath)));
        }

        public Task DeleteUploadState(string username, string oldAppDataDir)
        {
            string oldStoragePath = GetUploadSaveStoragePath(username, oldAppDataDir);
            if (!Directory.Exists(oldStoragePath))
                return Task.CompletedTask;

            // The delete runs on the thread pool, and any failure surfaces through the returned
            // task.
            return Task.Run(() => Directory.Delete(oldStoragePath, true));
        }
    }
}
