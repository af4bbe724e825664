/*
 * Works out where the editor keeps its files. At construction it picks a root, first from the
 * storage manager's saved setting, then from a backup settings.bin beside the host folder, then a
 * default, and each derived folder (vendor, app, logs, caches, capture imports) is computed from
 * that root on every read. The local database and telemetry folders sit under the user's local
 * application data instead and do not move with the root. SetRootDirectory saves a new root to the
 * storage manager and the backup file but only changes StoredRoot; Root stays as loaded for this
 * instance's lifetime.
 */
using Pelberia.Data.Storage;
using Pelberia.Editor.Model;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Client;
using Pelberia.Editor.Model;
using Pelberia.Editor.Services.Interfaces;

using Serilog;

using System;
using System.IO;
using System.Text;

namespace Pelberia.Editor.Services.LocalData
{
    public class DiskStorageLocator : IStorageLocator
    {
        #region Fields

        /// <summary>
        /// Holds the primary copy of the root setting.
        /// </summary>
        private readonly IStorageManager _storageManager;
        /// <summary>
        /// Only used to find the backup settings file, one folder above the host location.
        /// </summary>
        private readonly Uri _hostLocation;

        #endregion

        #region Constructors

        public DiskStorageLocator(Uri hostLocation, IStorageManager storageManager)
        {
            // Both arguments are required; null throws at once.
            _hostLocation = hostLocation ?? throw new ArgumentNullException(nameof(hostLocation));
            _storageManager = storageManager ?? throw new ArgumentNullException(nameof(storageManager));

            // On macOS the default root is the user profile; elsewhere it is the Documents folder, named also
            // where it does not exist yet (the folders below it are made as they are written).
            DefaultRoot = Environment.GetFolderPath(
              PlatformHelper.IsOsx ? Environment.SpecialFolder.UserProfile : Environment.SpecialFolder.MyDocuments,
              Environment.SpecialFolderOption.DoNotVerify);

            // LoadRootPath runs after DefaultRoot is set because it falls back to it.
            StoredRoot = Root = LoadRootPath();

            // The temp folder is created up front; CreateDirectory does nothing if it already
            // exists.
            Directory.CreateDirectory(TempRoot);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Not write-checked, unlike a loaded or saved root.
        /// </summary>
        public string DefaultRoot { get; protected set; }
        public string Root { get; }
        /// <summary>
        /// Starts equal to Root and becomes the root last stored by SetRootDirectory, so it can
        /// differ from Root until a new instance loads it.
        /// </summary>
        public string StoredRoot { get; private set; }
        public string VendorRoot => GetVendorRoot();
        public string AppRoot => GetAppRoot();
        public string Logs => GetLogs();
        public string Telemetry => Path.Combine(LocalDatabaseRoot, "telemetry");
        public string VideoCache => GetVideoCache();
        public string LocalVideoCache => GetLocalVideoCache();
        public string ImageCache => GetImageCache();
        public string CaptureStore => GetCaptureStore();
        public string TempRoot => Path.Combine(Path.GetTempPath(), "com.sylaro.editor");
        public string LocalDatabaseRoot => Path.Combine(GetLocalApplicationData(), "PelberiaEditor");

        #endregion

        #region Methods

        private string GetVendorRoot()
        {
            // Every derived folder hangs off this: with Root "D:\Data", AppRoot is
            // "D:\Data\IxtaNor\Editor" and Logs "D:\Data\IxtaNor\Editor\Logs".
            return Path.Combine(Root, "IxtaNor");
        }


        public string GetTaggingUserDirectory(Pelberia.Data.IUserProfile userProfile)
        {
            ArgumentNullException.ThrowIfNull(userProfile, nameof(userProfile));

            // The user name is used as a folder name as it stands.
            return Path.Combine(VendorRoot, userProfile.UserName, "Tagging");
        }

        public string? GetOfflineDatabaseDirectory(Pelberia.Data.IUserProfile userProfile)
        {
            ArgumentNullException.ThrowIfNull(userProfile, nameof(userProfile));

            // The no-user profile has no offline database folder, so callers get null.
            if (userProfile == Security.UserProfile.None)
            {
                return null;
            }

            return Path.Combine(LocalDatabaseRoot, userProfile.UserName, "Offline");
        }

        private string GetAppRoot()
        {
            return Path.Combine(GetVendorRoot(), "Editor");
        }

        private string GetLogs()
        {
            return Path.Combine(GetAppRoot(), "Logs");
        }

        private string GetTelemetry()
        {
            return Path.Combine(GetAppRoot(), "Logs");
        }

        private string GetVideoCache()
        {
            // Under the vendor folder, not the app folder, unlike LocalVideoCache.
            return Path.Combine(GetVendorRoot(), "VideoCache");
        }

        private string GetLocalVideoCache()
        {
            return Path.Combine(GetAppRoot(), "VideoCache");
        }    

        private string GetImageCache()
        {
            return Path.Combine(GetAppRoot(), "ImageCache");
        }

        private string GetCaptureStore()
        {
            return Path.Combine(GetVendorRoot(), "CaptureImports");
        }
      
       
        public string GetMyDocuments()
        {
            // Unlike DefaultRoot, these use the default option, which returns an empty string when
            // the folder does not exist.
            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            return path;
        }

        public string GetMyPictures()
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            return path;
        }

        public string GetMyVideos()
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            return path;
        }

        private string GetLocalApplicationData()
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            return path;
        }

        /// <summary>
        /// Returns false without saving when the path fails the write check; otherwise true if the
        /// storage manager saved it or a backup file path was found.
        /// </summary>
        public bool SetRootDirectory(string root)
        {
            if (!ValidatePath(root))
            {
                return false;
            }

            var setting = Constants.Storage.Credentials;
            var result = _storageManager.SaveData(setting, root);

            // Backup file
            try
            {
                var file = GetSettingsFile();
                // The backup is UTF-16 text, the same encoding LoadRootPath reads it with.
                var data = Encoding.Unicode.GetBytes(root);
                if (file != null)
                {
                    File.WriteAllBytes(file, data);
                }
                result |= file != null;
                // Reached only if writing the backup did not throw; with no backup path StoredRoot
                // still changes.
                StoredRoot = root;
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Failed to save root path");
            }

            return result;
        }

        private string LoadRootPath()
        {
            var setting = Constants.Storage.Credentials;
            if (_storageManager.Exists(setting))
            {
                try
                {
                    var path = _storageManager.LoadData(setting)?.Replace("file://", string.Empty);
                    if (ValidatePath(path))
                    {
                        return path;
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "Failed to load root path");
                }
            }

            // Check backup
            try
            {
                var file = GetSettingsFile();
                if (file != null && File.Exists(file))
                {
                    var data = File.ReadAllBytes(file);
                    var path = Encoding.Unicode.GetString(data, 0, data.Length).Replace("file://", string.Empty);

                    if (ValidatePath(path))
                    {
                        return path;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Failed to load root path");
            }


            //Return default
            return DefaultRoot;
        }

        private string GetSettingsFile()
        {
            try
            {
                var appDir = new DirectoryInfo(_hostLocation.LocalPath);
                // With host location C:\App\bin this gives C:\App\settings.bin; any failure, such
                // as a path with no parent, gives null.
                return Path.Combine(appDir.Parent.FullName, "settings.bin");
            }
            catch
            {
                // If host location is not set
                return null;
            }
        }

        /// <summary>
        /// Passing means the folder exists or could be made and a small file could be written in
        /// it; the file is deleted in finally either way. A null or unwritable path fails, though a
        /// folder made before the write failed stays.
        /// </summary>
        private static bool ValidatePath(string path)
        {
            var tempPath = string.Empty;

            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                tempPath = Path.Combine(path, "write_check.temp");

                File.WriteAllText(tempPath, "abcde");
                return true;
            }
            catch
            {
                //Just return false
            }
            finally
            {
                try
                {
                    if (File.Exists(tempPath))
                    {
                        File.Delete(tempPath);
                    }
                }
                catch
                {
                    // nothing to do here
                }
            }

            return false;
        }

        #endregion
    }
}
