/*
 * Loads a procedure's localized content bundles and answers lookups for text, voice, audio, image
 * and other content files against them. LoadLocalizedModules rebuilds the two shared bundle lists
 * from one of two sources: subfolders of the local edit folder, or language zips downloaded from
 * the backend and extracted into a cache folder. The language set by SetLanguage picks which
 * bundle is loaded first, so SetLanguage must run before loading. Edit-time helpers add, remove or
 * rename files, pick unused names, build and upload one zip per bundle folder, and keep a PNG
 * thumbnail cache. Every change to a bundle's file dictionary raises the static
 * FileDictionaryChanged event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Utilities;
using Pelberia.Common.Localization;
using Modules.BackendConnection.FileUpload;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Owns a subscription to the editor procedure folder, so Dispose should be called to release
    /// it. The finalizer releases it too if Dispose is never called.
    /// </summary>
    public class LocalizedLoader : IDisposable
    {
        public const string DEFAULT_FILE_NAME = "File";
        public const string AUDIO_FILE_NAME = "Audio";
        public const string AUDIO_SPEECH_NAME = "Speech Audio";
        public const string IMAGE_NAME = "Image";
        public const string DATA_PATH_NAME = "data";
        public const string THUMBNAIL_CACHE_PATH_NAME = "procedure_thumbnails";
        /// <summary>
        /// Names of every loaded bundle, including "common", in load order.
        /// </summary>
        public List<string> AllLocales => _allBundles.Select(x => x.Name).ToList();

        /// <summary>
        /// Static, so subscribers hear about changes from every loader instance, not only this one.
        /// </summary>
        public static event Action FileDictionaryChanged;
        private string _currentLanguage;
        /// <summary>
        /// Bundles searched by the default lookups: the current language first, then "common". This
        /// order makes a localized file win over a shared file with the same name.
        /// </summary>
        private List<LocalizedBundle> _currentBundles = new List<LocalizedBundle>();
        /// <summary>
        /// Holds the current bundles plus, in edit mode, every other language folder. The
        /// specific-bundle lookups, the name checks and the content-list updates search this list.
        /// </summary>
        private List<LocalizedBundle> _allBundles = new List<LocalizedBundle>();
        /// <summary>
        /// Excludes the shared "common" bundle, so only per-language bundles are returned. The name
        /// match is exact and case-sensitive.
        /// </summary>
        public List<LocalizedBundle> AllLanguageBundles => _allBundles.Where((LocalizedBundle bundle) => bundle.Name != "common").ToList();
        public List<LocalizedBundle> AllBundles => _allBundles;
        private ProcedureManagerState _managerState;
        private ProcedureViewerState _viewerState;
        private ProcedurePlayer _player;
        /// <summary>
        /// Path of the procedure's "data" folder while an editor folder is set, otherwise null. Its
        /// non-null value selects the local branch of LoadLocalizedModules.
        /// </summary>
        private string _editBundleFolder;
        private string _thumbnailCacheFolder;
        private bool _disposedValue;
        private string _cachePath;
        private bool _editMode;

        /// <summary>
        /// Takes the procedure player from the viewer and the manager state singleton. It then
        /// empties the thumbnail cache left under cachePath and starts tracking changes to the
        /// editor procedure folder.
        /// </summary>
        public LocalizedLoader(ProcedureViewerState viewerState, string cachePath)
        {
            _viewerState = viewerState;
            _player = _viewerState.ProcedureViewer.Value.GetProcedurePlayer();
            _managerState = SynergyStateManager.GetSingleton<ProcedureManagerState>();
            _editBundleFolder = null;

            _cachePath = cachePath;
            SetupAndClearThumbnailCache();

            SynergyStateManager.Subscribe(this, OnEditFolderChanged, _viewerState.EditorProcedureFolder);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // Removes every subscription made with this instance as the owner, including the
                // editor-folder subscription from the constructor.
                SynergyStateManager.ClearAllSubscriptions(this);

                _disposedValue = true;
            }
        }
        ~LocalizedLoader()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        private void OnEditFolderChanged()
        {
            // An empty or null editor folder switches the loader back to backend downloads on the
            // next load.
            if (string.IsNullOrEmpty(_viewerState?.EditorProcedureFolder.Value))
            {
                _editBundleFolder = null;
                return;
            }

            _editBundleFolder = Path.Combine(_viewerState.EditorProcedureFolder, DATA_PATH_NAME);
            if(!File.Exists(_editBundleFolder))
            {
                // CreateDirectory does nothing if the folder already exists, so repeated changes
                // to the same folder are harmless.
                Directory.CreateDirectory(_editBundleFolder);
            }
        }

        /// <summary>
        /// Reloads in edit mode without cancellation. It returns null on success, otherwise the
        /// error text or a fixed message when no error object came back.
        /// </summary>
        public async Task<string> Refresh()
        {
            var (success, error) = await LoadLocalizedModules(true, default);
            if (!success)
                return error?.ToString() ?? "Failed to refresh LocalizedLoader";
            return null;
        }

        public void SetLanguage(string languageCode)
        {
            // A null code falls back to "en_us" and skips the analytics event.
            if (languageCode == null)
            {
                _currentLanguage = "en_us";
                return;
            }

            new CustomAnalyticsEvent("ProcedureLanguageSet", new Dictionary<string, object>
                {
                    {"Language", languageCode}
                }
            );

            // Stored lowercased because the edit-folder scan compares lowercased folder names
            // against it.
            _currentLanguage = languageCode.ToLower();
        }

        /// <summary>
        /// Both bundle lists are cleared first, so lookups made while this awaits find nothing. In
        /// edit mode the current language folder and "common" load first, then the other language
        /// folders are added to the all-bundles list. Without an edit folder, only the current
        /// language and "common" are downloaded. The success flag is true only when both of those
        /// loaded. The returned error is the language download's error if it has one, otherwise the
        /// common download's error.
        /// </summary>
        public async Task<(bool success, SynergyHttpError error)> LoadLocalizedModules(bool editMode, CancellationToken cancellationToken)
        {
            _editMode = editMode;

            _currentBundles.Clear();
            _allBundles.Clear();

            if (_editBundleFolder != null && Directory.Exists(_editBundleFolder))
            {
                var loadedBundle = await IndexFolderIntoBundle(Path.Combine(_editBundleFolder, _currentLanguage), cancellationToken);
                if (loadedBundle != null)
                    _currentBundles.Add(loadedBundle);
                else
                     Debug.LogWarning("Could not load bundle with language: " + _currentLanguage);

                loadedBundle = await IndexFolderIntoBundle(Path.Combine(_editBundleFolder, "common"), cancellationToken);
                if (loadedBundle != null)
                    _currentBundles.Add(loadedBundle);
                else
                    Debug.LogWarning("Could not load bundle with language: common");

                var subfolders = Directory.GetDirectories(_editBundleFolder);
                // Copies the list, so adding other languages below leaves the current bundles
                // unchanged.
                _allBundles = new(_currentBundles);
                foreach (var subFolder in subfolders)
                {
                    // Lowercased so that a folder named "EN_US" is still recognized as the current
                    // language and not loaded a second time.
                    var folderName = Path.GetFileName(subFolder).ToLower();

                    // Check if it's the current or common language
                    if (folderName == _currentLanguage.ToLower() || folderName == "common") continue;

                    _allBundles.Add(await IndexFolderIntoBundle(subFolder, cancellationToken));
                }
                FileDictionaryChanged?.Invoke();

                return (true, null);
            }

            // Check if there is a cache version of language bundles and delete it
            var tempZipFolder = Path.Combine(_cachePath, "ProcedureCache", _viewerState.ProcedureID);
            // A previous extraction is removed first, so files deleted on the backend do not
            // survive in the cache.
            if (Directory.Exists(tempZipFolder))
                Directory.Delete(tempZipFolder, true);

            // Cloud actual zip language files
            var (loadedModuleLanguage, error) = await LoadFolderBundleFromBackend(_currentLanguage, tempZipFolder, cancellationToken);
            // This flag is saved because the next download reuses the same variables for the
            // "common" result.
            var languageLoaded = loadedModuleLanguage != null;
            var languageError = error;
            if (loadedModuleLanguage != null)
                _currentBundles.Add(loadedModuleLanguage);
            else
                Debug.LogWarning("Could not load bundle with language: " + _currentLanguage);

            (loadedModuleLanguage, error) = await LoadFolderBundleFromBackend("common", tempZipFolder, cancellationToken);
            if (loadedModuleLanguage != null)
                _currentBundles.Add(loadedModuleLanguage);
            else
                Debug.LogWarning("Could not load bundle with language: common");

            // Outside edit mode, the all-bundles list holds only the current language and
            // "common".
            _allBundles = new(_currentBundles);
            FileDictionaryChanged?.Invoke();

            return (languageLoaded && loadedModuleLanguage != null, languageError ?? error);
        }

        private async Task<LocalizedBundle> IndexFolderIntoBundle(string folder, CancellationToken cancellationToken)
        {
            var bundle = new LocalizedBundle(folder);
            // Whether the bundle's dictionaries refresh in edit form depends on the manager's
            // mode, not on the editMode argument of the load.
            bundle.RefreshDictionaries(_managerState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit);

            return bundle;
        }

        /// <summary>
        /// Only the first bundle in the current bundles whose name matches exactly is changed. The
        /// event fires only when such a bundle is found. The file's thumbnail is dropped from the
        /// cache even when no bundle matches.
        /// </summary>
        public void DeleteFileFromBundle(string bundleName, string filePath)
        {
            if (filePath == null)
            {
                return;
            }

            DeleteThumbnailCacheFor(filePath);

            foreach (var bundle in _currentBundles)
            {
                if (bundle.Name != bundleName) continue;

                bundle.RemoveFileFromDictionary(filePath);

                FileDictionaryChanged?.Invoke();
                return;
            }
        }

        public void AddFileToBundle(string bundleName, string filePath)
        {
            if (filePath == null)
            {
                return;
            }

            // The cached thumbnail is cleared first, so a replaced file with the same name gets a
            // fresh thumbnail.
            DeleteThumbnailCacheFor(filePath);

            foreach (var bundle in _currentBundles)
            {
                if (bundle.Name != bundleName) continue;

                bundle.AddFileToDictionary(filePath, false);

                FileDictionaryChanged?.Invoke();
                return;
            }
        }

        /// <summary>
        /// Unlike add and delete, this searches every loaded bundle, so it also reaches non-current
        /// languages in edit mode.
        /// </summary>
        public void ChangeFileExtensionInBundle(string bundleName, string filePath)
        {
            if (filePath == null)
            {
                return;
            }

            DeleteThumbnailCacheFor(filePath);

            foreach (var bundle in _allBundles)
            {
                if (bundle.Name != bundleName) continue;

                bundle.ChangeFileExtensionInDictionary(filePath);

                FileDictionaryChanged?.Invoke();
                return;
            }
        }

        /// <summary>
        /// Downloads "&lt;bundleName&gt;" as a zip and extracts it into tempZipFolder. The zip must
        /// contain a top-level folder named after the bundle, because the bundle is indexed from
        /// tempZipFolder/bundleName. This matches the layout BuildZipFile writes. On a failed
        /// download, it returns the download error and no bundle.
        /// </summary>
        private async Task<(LocalizedBundle, SynergyHttpError)> LoadFolderBundleFromBackend(string bundleName, string tempZipFolder, CancellationToken cancellationToken)
        {
            var (localZipFile, syError) = await _viewerState.ProcedureViewer.Value.DownloadLanguageFile(bundleName);
            if (localZipFile == null)
            {
                Debug.Log("Zip download of " + bundleName + " failed");
                return (null, syError);
            }

            // Extract zip to temp folder
            Directory.CreateDirectory(tempZipFolder);
            Debug.Log("[LocalizedLoader] Trying to extract zip file to " + tempZipFolder);
            // Extraction runs on the thread pool. ConfigureAwait(true) resumes on the captured
            // context, so the indexing and Unity logging that follow run there.
            await Task.Run(() => ExtractZipFile(localZipFile, tempZipFolder, cancellationToken)).ConfigureAwait(true);
            var extractedFolder = Path.Combine(tempZipFolder, bundleName);
            Debug.Log("[LocalizedLoader] Extracted zip file to " + extractedFolder);

            var bundle = await IndexFolderIntoBundle(extractedFolder, cancellationToken);

            return (bundle, null);
        }
        /// <summary>
        /// Base names used by GetUnusedObjectName when no name or template is given. Groups other
        /// than Image and Audio fall back to "File".
        /// </summary>
        string GetTemplateName(LocalizedBundle.ContentGroupId groupId) => groupId switch
        {
            LocalizedBundle.ContentGroupId.Image => IMAGE_NAME,
            LocalizedBundle.ContentGroupId.Audio => AUDIO_SPEECH_NAME,
            _ => DEFAULT_FILE_NAME,
        };

        /// <summary>
        /// Strips the ID prefix and looks the rest up in the speech dictionaries. It returns null
        /// if nothing is left after stripping or no bundle has the key.
        /// </summary>
        public string GetTextForPrefixedID(string textId)
        {
            textId = ProcedureIDSet.RemovePrefix(textId);
            if (string.IsNullOrEmpty(textId))
                return null;

            if (GetSpeechInDictionaries(textId, out var text))
                return text;

            return null;
        }

        /// <summary>
        /// Returns the first hit in current-bundle order, so the language bundle's text wins over
        /// "common". On a miss, speech is set to an empty string, not null.
        /// </summary>
        public bool GetSpeechInDictionaries(string id, out string speech)
        {
            foreach (var bundle in _currentBundles)
            {
                if (bundle.SpeechDictionary != null && bundle.SpeechDictionary.TryGetValue(id, out speech))
                    return true;
            }
            speech = "";
            return false;
        }

        /// <summary>
        /// Without specificBundle, this searches the current bundles in order. With it, only loaded
        /// bundles with exactly that name are searched, including non-current languages in edit
        /// mode. Both out values stay null when fileName is null or nothing matches.
        /// </summary>
        public bool GetFileExtensionAndPath(string fileName, LocalizedBundle.ContentGroupId groupId, out string extension, out string path, string specificBundle = null)
        {
            path = null;
            extension = null;
            if (fileName == null) return false;
            var bundlesToSearch = _currentBundles;
            if (specificBundle != null)
                bundlesToSearch = _allBundles.Where(b => b.Name == specificBundle).ToList();
            foreach (var bundle in bundlesToSearch)
            {
                if (bundle.GetFilePath(fileName, groupId, out extension, out path))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Appends a path for every loaded bundle that holds the file, so one name can add several
        /// paths, one per language. The list is appended to, not cleared.
        /// </summary>
        public void AddAllContentPaths(string fileName, LocalizedBundle.ContentGroupId groupId, ref List<string> pathList)
        {
            foreach (var bundle in _allBundles)
            {
                if (bundle.GetFilePath(fileName, groupId, out _, out var path))
                    pathList.Add(path);
            }
        }

        /// <summary>
        /// Prefers the Voice group and falls back to Audio. GetAudioPath below uses the reverse
        /// order.
        /// </summary>
        public (bool, string) GetVoicePath(string fileName)
        {
            if(GetFileExtensionAndPath(fileName, LocalizedBundle.ContentGroupId.Voice, out _, out string voicePath))
            {
                return (true, voicePath);
            }
            if (GetFileExtensionAndPath(fileName, LocalizedBundle.ContentGroupId.Audio, out _, out string audioPath))
            {
                return (true, audioPath);
            }
            return (false, null);
        }
        public (bool, string) GetAudioPath(string fileName)
        {
            if (GetFileExtensionAndPath(fileName, LocalizedBundle.ContentGroupId.Audio, out _, out string audioPath))
            {
                return (true, audioPath);
            }
            if (GetFileExtensionAndPath(fileName, LocalizedBundle.ContentGroupId.Voice, out _, out string voicePath))
            {
                return (true, voicePath);
            }

            Debug.Log("Could not locatee audio file " + fileName);

            return (false, null);
        }
        /// <summary>
        /// Success only means the import reported no error. The clip is passed through as returned
        /// either way.
        /// </summary>
        public static async Task<(bool success, AudioClip clip)> LoadAudioClipAsync(string filePath, CancellationToken cancellationToken)
        {
            var (clip, loadError) = await AudioService.ImportAudioClip(filePath, cancellationToken);

            return (loadError == null, clip);
        }

        public (bool found, string path) GetImagePath(string fileName, string specificBundle = null)
        {
            if (GetFileExtensionAndPath(fileName, LocalizedBundle.ContentGroupId.Image, out _, out string imagePath, specificBundle))
            {
                return (true, imagePath);
            }
            return (false, null);
        }
        /// <summary>
        /// Looks the file up in one content group. An overload below does the same for a content
        /// type, mapping it to its group through the content configuration.
        /// </summary>
        public (bool, string) GetContentPath(string fileName, LocalizedBundle.ContentGroupId groupId, string specificBundle = null)
        {
            if (GetFileExtensionAndPath(fileName, groupId, out _, out string groupPath, specificBundle))
            {
                return (true, groupPath);
            }
            return (false, null);
        }
        public (bool found, string path) GetContentPath(string fileName, ContentType contentType, string specificBundle = null)
        {
            if (GetFileExtensionAndPath(fileName, ContentConfiguration.GetContentGroupId(contentType), out _, out string groupPath, specificBundle))
            {
                return (true, groupPath);
            }
            return (false, null);
        }

        /// <summary>
        /// First removes duplicate file names from contentList in place, ignoring case. Then it
        /// appends a new configuration for each short name in any loaded bundle's group that the
        /// list does not yet name. Only the appended configurations are returned. Example: list [A,
        /// a, B] with a bundle holding [b, C] removes "a", adds C, and returns [C].
        /// </summary>
        public List<T> UpdateContentListWithBundleFiles<T>(List<T> contentList, LocalizedBundle.ContentGroupId groupId) where T : BaseContentConfiguration, new()
        {
            var createdConfigs = new List<T>();

            // remove duplicates
            var processedKeys = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
            // The index advances only when an entry is kept, because RemoveAt shifts the next
            // entry into position i.
            for (int i = 0; i < contentList.Count;)
            {
                var configuration = contentList[i];
                var filename = configuration.FileName;
                if (string.IsNullOrWhiteSpace(filename))
                {
                    // Audio entries generated from text may have no file name. They are kept and
                    // never used as keys, so several of them can coexist.
                    if (configuration is AudioContentConfiguration { GenerateFromText: true })
                    {
                        i++;
                        continue;
                    }
                    // Other blank names become "<Missing>", so a second blank entry counts as a
                    // duplicate of the first and is removed.
                    configuration.FileName = filename = "<Missing>";
                }

                if (processedKeys.TryGetValue(filename, out var _))
                {
                    Debug.LogError($"Procedure defines same content twice: {typeof(T)}: {filename} deleting last entry");
                    contentList.RemoveAt(i);
                    continue;
                }

                processedKeys[filename] = configuration;
                i++;
            }

            // check localization bundles
            foreach (var bundle in _allBundles)
            {
                var bundleGroup = bundle.GetGroup(groupId);
                if (bundleGroup == null)
                    continue;

                foreach (var file in bundleGroup.GetShortNames())
                {
                    if (!processedKeys.TryGetValue(file, out var _))
                    {
                        var config = new T { FileName = file };
                        // Recording the new name stops a second bundle holding the same file, for
                        // example another language, from adding it twice.
                        processedKeys[file] = config;
                        contentList.Add(config);
                        createdConfigs.Add(config);
                    }
                }
            }

            return createdConfigs;
        }

        // returns all paths inside the edit root
        public (bool success, string[] bundles) GetAllBundlePaths()
        {
            if (!Directory.Exists(_editBundleFolder))
            {
                Debug.LogError("[LocalizedLoader] Language bundle folder not found: " + _editBundleFolder);
                return (false, Array.Empty<string>());
            }

            var directories = Directory.GetDirectories(_editBundleFolder);

            return (true, directories);
        }

        /// <summary>
        /// Only allowed in edit mode. Each subfolder of the data folder is zipped as
        /// "&lt;name&gt;.langzip" in its own temporary folder, then uploaded. Zips are built one
        /// after another, while the uploads run concurrently. It returns null on success or an
        /// error message. Having no bundle folders counts as a failure.
        /// </summary>
        internal async Task<string> SaveAllLanguageFiles(Action<UploadStatus, float> progress = null)
        {
            if (_managerState.ProcedureMode.Value != ProcedureManagerState.Mode.Edit)
            {
                var error = $"[LocalizedLoader] Need to be in edit mode before uploading.";
                Debug.LogError(error);
                return error;
            }

            var (success, allBundlePaths) = GetAllBundlePaths();

            if (!success)
                return "Could not list all bundle Paths";

            var bundlesCount = allBundlePaths.Length;
            Debug.Log($"[{nameof(LocalizedLoader)}] Building and uploading {bundlesCount} language bundles.");

            // Create aggregated progress tracker
            var aggregatedUploadProgress = new UploadProgressAggregator();
            aggregatedUploadProgress.OnProgress += (status, percent) =>
            {
                progress?.Invoke(status, percent);
            };

            // List to hold all upload tasks
            var uploadTasks = new List<Task<bool>>();
            var zipTempFolders = new List<string>();

            // First, register all files with the aggregator
            var uploadFileIds = new List<string>();
            // All files are registered before any upload starts, so the aggregator knows the total
            // count when the first progress update arrives.
            for (int i = 0; i < allBundlePaths.Length; i++)
            {
                uploadFileIds.Add(aggregatedUploadProgress.RegisterFile());
            }

            for (int index = 0; index < allBundlePaths.Length; index++)
            {
                var fileId = uploadFileIds[index];
                var languageBundlePath = allBundlePaths[index];
                var bundleName = Path.GetFileNameWithoutExtension(languageBundlePath);

                // List of expected file formats from backend
                var langZip = bundleName + ".langzip";

                // Need to build zip file
                var zipTempFilePath = Path.GetTempPath() + Guid.NewGuid().ToString();
                Directory.CreateDirectory(zipTempFilePath);
                zipTempFolders.Add(zipTempFilePath);
                var tempZipFilePath = Path.Combine(zipTempFilePath, langZip);

                await BuildZipFile(languageBundlePath, tempZipFilePath);
                Debug.Log($"[{nameof(LocalizedLoader)}] Built langzip file ({index + 1}/{bundlesCount}): " + tempZipFilePath);

                // Track progress for this file individually
                uploadTasks.Add(_viewerState.ProcedureViewer.Value.UploadLanguageFile(bundleName, tempZipFilePath, (status, fileProgress) => {
                    aggregatedUploadProgress.UpdateFileProgress(fileId, status, fileProgress);
                }));
            }

            // Wait for all upload tasks to complete
            bool[] results;
            try
            {
                results = await Task.WhenAll(uploadTasks);
            }
            finally
            {
                // Temporary zips are deleted even if an upload throws. A failed delete is only
                // logged, so it cannot hide the upload result.
                foreach (var zipTempFolder in zipTempFolders)
                {
                    try
                    {
                        Directory.Delete(zipTempFolder, true);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            // Check if all uploads were successful
            if (allBundlePaths.Length == 0 || !results.All(result => result))
            {
                Debug.Log($"[LocalizedLoader] Error uploading some of the language bundles");
                return "Failed to upload language bundles";
            }

            Debug.Log("[LocalizedLoader] Done building and uploading all bundles.");
            return null;
        }

        public async Task CleanupUnusedVoice(Procedure procedure)
        {
            foreach (var usedKey in ProcedureLanguageData.FindUsedShortKeys(procedure, _player))
            {
                Debug.Log($"CleanupUnusedVoice Found key {usedKey}");
            }

            foreach (var bundle in AllLanguageBundles)
            {
            }
        }

        /// <summary>
        /// Writes the folder into the archive under its own name, without compression, for example
        /// en_us/... for the folder en_us. The archive is disposed before the file stream, which
        /// lets it finish writing before the file closes.
        /// </summary>
        private async Task BuildZipFile(string sourcePath, string zipFilePath)
        {
            using var writeStream = new FileStream(zipFilePath, FileMode.Create);
            using var zipArchive = new ZipArchive(writeStream, ZipArchiveMode.Create);

            var folderName = Path.GetFileName(sourcePath);

            await AddToZipRecursively(zipArchive, folderName, sourcePath);
            await writeStream.FlushAsync();
        }

        /// <summary>
        /// Extracts every entry that resolves inside extractPath, overwriting files that already
        /// exist. Cancellation is checked after each file, so a cancelled run throws
        /// OperationCanceledException and leaves the files extracted so far.
        /// </summary>
        public static void ExtractZipFile(string zipPath, string extractPath, CancellationToken cancellationToken)
        {
            // Normalize the extract path to make sure it ends with a directory separator.
            extractPath = Path.GetFullPath(extractPath);
            // The trailing separator makes the prefix check below reject sibling paths such as
            // "cache2" when the root is "cache".
            if (!extractPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                extractPath += Path.DirectorySeparatorChar;

            string lastDirCreated = null; // cache to reduce Directory.Exists

            using (var readStream = new FileStream(zipPath, FileMode.Open))
            using (var zipArchive = new ZipArchive(readStream, ZipArchiveMode.Read))
            {
                foreach (var zipEntry in zipArchive.Entries)
                {
                    // Normalize the ZipEntry name so it is works with Path.Combine.
                    string entryName = zipEntry.FullName.Replace('\\', Path.DirectorySeparatorChar);
                    string extractedFilePath = Path.GetFullPath(Path.Combine(extractPath, entryName));
                    // An entry such as "../x" resolves outside the root and is skipped.
                    if (!extractedFilePath.StartsWith(extractPath, StringComparison.Ordinal))
                    {
                        continue;
                    }

                    // The Directory.Exists(dir) check is a workaround for .NET's lack of the IOException "The directory already exists".
                    string currentDir = Path.GetDirectoryName(extractedFilePath);
                    if (currentDir != lastDirCreated && !Directory.Exists(currentDir))
                    {
                        Directory.CreateDirectory(currentDir);
                    }
                    lastDirCreated = currentDir;

                    // Names ending in a separator are folder entries. The directory step above
                    // already created them, so they have no content to copy.
                    if (!extractedFilePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        using (Stream zipStream = zipEntry.Open())
                        using (Stream readStreamFile = new FileStream(extractedFilePath, FileMode.Create))
                            zipStream.CopyTo(readStreamFile);
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                }
            }
        }

        /// <summary>
        /// Adds a folder entry with a trailing separator, then every file, then recurses into each
        /// subfolder. Names starting with "." are skipped at every level, so hidden files and
        /// folders are left out. Entry paths are built from the folder chain, for example
        /// en_us/Image/a.png.
        /// </summary>
        private async Task AddToZipRecursively(ZipArchive zipArchive, string internalZipPath, string sourcePath)
        {
            zipArchive.CreateEntry(internalZipPath + Path.DirectorySeparatorChar, CompressionLevel.NoCompression);

            string[] files = Directory.GetFiles(sourcePath, "*");

            foreach(string file in files)
            {
                string pFilePath = Path.GetFileName(file);
                if (pFilePath.StartsWith(".")) continue;

                var entry = zipArchive.CreateEntry(Path.Combine(internalZipPath, pFilePath), CompressionLevel.NoCompression);
                using var entryWriter = entry.Open();
                using var fileReader = new FileStream(file, FileMode.Open);
                await fileReader.CopyToAsync(entryWriter);
            }

            string[] directories = Directory.GetDirectories(sourcePath, "*");

            foreach (string directory in directories)
            {
                string dirName = Path.GetFileName(directory);
                if (dirName.StartsWith(".")) continue;

                var newInternalPath = Path.Combine(internalZipPath, dirName);
                await AddToZipRecursively(zipArchive, newInternalPath, directory);
            }
        }

        /// <summary>
        /// Returns baseValue if no bundle uses it, otherwise increments its trailing number. For
        /// example, "Image12" tries Image12, then Image13, and so on. "Image" tries Image, then
        /// Image1, Image2. A blank value starts from templateBase or the group's template name. It
        /// returns null after 1000 taken names.
        /// </summary>
        public string GetUnusedObjectName(string baseValue, string templateBase, LocalizedBundle.ContentGroupId groupId )
        {
            baseValue = baseValue?.Trim();
            if (string.IsNullOrEmpty(baseValue))
                baseValue = templateBase ?? GetTemplateName(groupId);

            string digitsString = "";
            int digitsValue = 0;
            int prefixEnd = baseValue.Length;
            // Collects the trailing run of digits. Leading zeros are lost after the first
            // increment, so "Image007" is followed by "Image8".
            while (prefixEnd > 0 && char.IsDigit(baseValue[prefixEnd - 1]))
            {
                digitsString = baseValue[prefixEnd - 1] + digitsString;
                prefixEnd--;
            }
            if (prefixEnd < baseValue.Length)
            {
                baseValue = baseValue[..prefixEnd];
                // A digit run too long for an int makes int.Parse throw OverflowException.
                digitsValue = int.Parse(digitsString);
            }

            for (int i = 0; i < 1000; i++)
            {
                var name = baseValue + digitsString;
                var existingBundle = CheckForNameInAnyBundle(name, groupId);
                if (existingBundle == null)
                    return name;
                digitsValue++;
                digitsString = digitsValue.ToString();
            }

            return null;
        }

        /// <summary>
        /// Searches all loaded bundles in order and returns the first that uses the name. For the
        /// Voice group, a key in a speech dictionary also counts, even without a matching file.
        /// </summary>
        public LocalizedBundle CheckForNameInAnyBundle(string id, LocalizedBundle.ContentGroupId groupId)
        {
            foreach (var bundle in _allBundles)
            {
                if (groupId == LocalizedBundle.ContentGroupId.Voice && bundle.SpeechDictionary != null && bundle.SpeechDictionary.TryGetValue(id, out var _))
                    return bundle;
                if (bundle.GetFilePath(id, groupId, out _, out _))
                    return bundle;
            }
            return null;
        }

        /// <summary>
        /// Returns null when no bundle has exactly this name. The comparison is case-sensitive.
        /// </summary>
        public LocalizedBundle GetBundle(string locale)
        {
            return _allBundles.FirstOrDefault(b => b.Name == locale);
        }

        /// <summary>
        /// Always returns the bundle's path inside the editor's data folder. When tempFolder is
        /// given, the folder and its standard subfolders are created there instead, and the data
        /// folder is left untouched.
        /// </summary>
        public string CreateBundleFolder(string locale, string tempFolder = null)
        {
            // Create a Bundle folder to store the new voice file only if it doesn't exist
            var bundleFolder = Path.Combine(_viewerState.EditorProcedureFolder, DATA_PATH_NAME, locale);
            if (tempFolder == null)
                tempFolder = bundleFolder;
            Directory.CreateDirectory(tempFolder);
            foreach (var subname in LocalizedBundle.AllSubFolders)
                Directory.CreateDirectory(Path.Combine(tempFolder, subname));
            return bundleFolder;
        }

        public void UpdateSpeechFilePath(string key, string bundlePath, string outputFile)
        {
            // The bundle is identified by the last segment of bundlePath, compared
            // case-insensitively with bundle names. Every matching bundle gets the new Audio path
            // for key.
            var filename = Path.GetFileName(bundlePath).ToLower();
            foreach (var bundle in _allBundles)
            {
                if (bundle.Name.ToLower() != filename) continue;

                bundle.UpdateFilePath(key, LocalizedBundle.ContentGroupId.Audio, outputFile);
            }
        }

        /// <summary>
        /// Works in two passes over the language bundles, leaving out "common". The first pass
        /// gathers each bundle's voice data and counts the entries, so the total is known before
        /// anything is generated. The second pass generates and saves, counting one file per
        /// progress callback. The popup appears only when requested and when there is at least one
        /// entry.
        /// </summary>
        public async Task SaveAllLanguageData(bool showProgressPopup = false)
        {
            var bundleData = new Dictionary<LocalizedBundle, (List<string>, Dictionary<string, string>, Dictionary<string, string>)>();
            int missingFilesCount = 0;
            int processedFileCount = 0;
            foreach (var bundle in AllLanguageBundles)
            {
                var (aliasList, voiceData, speechData) = await bundle.LanguageData.GetVoiceFiles();
                bundleData.Add(bundle, (aliasList, voiceData, speechData));
                missingFilesCount += voiceData?.Count ?? 0;
            }

            SynergyPopup progressPopup = null;
            if (showProgressPopup && missingFilesCount > 0)
                progressPopup = MonoSingleton<PopupManager>.Instance.CallProgressSpinner(FileCountText(0));

            foreach (var bundle in AllLanguageBundles)
            {
                var (aliasList, voiceData, speechData) = bundleData[bundle];
                await bundle.LanguageData.GenerateAndSaveChangedText(aliasList, voiceData, speechData, (float _) =>
                {
                    processedFileCount++;
                    progressPopup?.SetText(FileCountText(processedFileCount));
                });
            }

            if (progressPopup != null)
                progressPopup.ClosePopup();

            // Shows the file in progress, not the files finished, so it reads "1 of 5" before the
            // first callback and "2 of 5" after it.
            string FileCountText(int fileNumber) => "Generating voice files (" + (fileNumber + 1).ToString() + " of " + missingFilesCount.ToString() + ")";
        }

        public void CopyLanguageKey(string oldId, string newId)
        {
            // The key is copied only in per-language bundles. "common" is left unchanged.
            foreach (var bundle in AllLanguageBundles)
                bundle.LanguageData.CopyLanguageKey(oldId, newId);
        }


        /// <summary>
        /// Runs once from the constructor, so thumbnails from a previous session are never reused.
        /// A failed delete is logged and construction continues. The folder is created again on
        /// demand by UpdateInThumbnailCache.
        /// </summary>
        private void SetupAndClearThumbnailCache()
        {
            _thumbnailCacheFolder = Path.Combine(_cachePath, LocalizedLoader.THUMBNAIL_CACHE_PATH_NAME);
            if (Directory.Exists(_thumbnailCacheFolder))
            {
                try { 
                    Directory.Delete(_thumbnailCacheFolder, true);
                } catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Returns the cached thumbnail path, creating the thumbnail first through
        /// generateThumbnailFunc if it is not cached. It returns null when the source file is
        /// missing, generation reports failure, or anything throws. Exceptions are logged, not
        /// rethrown.
        /// </summary>
        public async Task<string> UpdateInThumbnailCache(BaseContentConfiguration configuration, string originalPath, Func<BaseContentConfiguration, string, Task<bool>> generateThumbnailFunc)
        {
            if (!File.Exists(originalPath))
                return null;

            var cachePath = GetThumbnailCachePath(originalPath);

            // Generation is serialized, and the cache is checked again after the lock is taken. A
            // second caller for the same file therefore finds the thumbnail the first one wrote
            // instead of generating it again.
            await _cacheLock.WaitAsync();
            try
            {
                if (File.Exists(cachePath))
                    return cachePath;

                Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
                if (await generateThumbnailFunc(configuration, cachePath))
                    return cachePath;

                return null;
            } catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            } finally
            {
                _cacheLock.Release();
            }
        }

        /// <summary>
        /// Used whenever a file is added, deleted or renamed in a bundle, so a changed file's stale
        /// thumbnail is not served.
        /// </summary>
        public void DeleteThumbnailCacheFor(string originalPath)
        {
            var cachePath = GetThumbnailCachePath(originalPath);

            if(File.Exists(cachePath))
                File.Delete(cachePath);
        }

        /// <summary>
        /// Mirrors the path below the last "data" folder into the cache, with the extension changed
        /// to .png. The match ignores case. For example, /p/data/en_us/Image/a.jpg maps to
        /// &lt;cache&gt;/procedure_thumbnails/en_us/Image/a.png. Paths without a data segment are
        /// combined as they are.
        /// </summary>
        string GetThumbnailCachePath(string originalPath)
        {
            var procedureRoot = originalPath;
            var dataStart = procedureRoot.LastIndexOf(Path.DirectorySeparatorChar + LocalizedLoader.DATA_PATH_NAME + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
            if (dataStart >= 0)
            {
                // The +2 skips both separators around "data" as well as the name itself.
                procedureRoot = procedureRoot[(dataStart + LocalizedLoader.DATA_PATH_NAME.Length + 2)..];
            }

            return Path.ChangeExtension(Path.Combine(_thumbnailCacheFolder, procedureRoot), ".png");
        }
        /// <summary>
        /// Initial and maximum count of one, so only one thumbnail is generated at a time across
        /// all callers of this loader.
        /// </summary>
        private SemaphoreSlim _cacheLock = new(1, 1);
    }
}
