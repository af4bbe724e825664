using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BelvoTo.ContentSystem.Tags;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using Modules.BackendConnection;
using Newtonsoft.Json;
using Synergy.SynergyAppState;
using UnityEngine;

namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// The workspace's files for the content system: listed, read, uploaded, changed and deleted
    /// through the backend's storage API, with every file read or written kept in the workspace's
    /// cache on this device (the file, its thumbnail and content metadata, and an index of the
    /// listings). Offline (no backend, or offline mode) the cache alone answers. Requests answer
    /// through their callbacks, or as tasks.
    /// </summary>
    public class StorageManager
    {
        private const string IndexFileName = "index.json";
        private readonly Dictionary<string, GameObject> _unityObjects = new Dictionary<string, GameObject>();
        private BackendConnection _backend;

        /// <summary>A request for content failed at the backend.</summary>
        public event Action<SynergyHttpError> OnContentError;
        private bool _offline;
        private string _workspace = "default";

        public BackendConnection GetBackend() => _backend;

        /// <summary>The backend requests go to (none: only the cache answers).</summary>
        public void SetBackend(BackendConnection backend)
        {
            _backend = backend;
            if (backend?.WorkspaceId != null)
            {
                _workspace = backend.WorkspaceId;
            }
        }

        private bool Online => _backend != null && !_offline;

        public void SetOnlineMode()
        {
            _offline = false;
        }

        /// <summary>Only the cache answers from here on.</summary>
        public void SetOfflineMode()
        {
            _offline = true;
        }

        public string GetWorkSpace() => _workspace;

        public void SetWorkspace(string workspaceId)
        {
            _workspace = string.IsNullOrEmpty(workspaceId) ? "default" : workspaceId;
            _backend?.SetWorkspace(workspaceId);
        }

        /// <summary>The folder of the current workspace's cached files.</summary>
        public string WorkspaceFolder
        {
            get
            {
                var folder = Path.Combine(Application.persistentDataPath, "ContentStorage", _workspace);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        private string IndexPath => Path.Combine(WorkspaceFolder, IndexFileName);

        private List<BackendFileInfo> ReadIndex()
        {
            return File.Exists(IndexPath)
                ? JsonConvert.DeserializeObject<List<BackendFileInfo>>(File.ReadAllText(IndexPath)) ?? new List<BackendFileInfo>()
                : new List<BackendFileInfo>();
        }

        private void WriteIndex(List<BackendFileInfo> index)
        {
            File.WriteAllText(IndexPath, JsonConvert.SerializeObject(index, Formatting.Indented));
        }

        /// <summary>
        /// Keeps a file's listing in the index. A listing read from the backend (listed) keeps the md5 of the version
        /// in the cache, so a file changed on the backend is downloaded again when it is read.
        /// </summary>
        private void CacheInfo(BackendFileInfo info, bool listed = false)
        {
            var index = ReadIndex();
            var cachedMd5 = index.FirstOrDefault(other => other.id == info.id)?.md5;
            index.RemoveAll(other => other.id == info.id);
            if (listed && cachedMd5 != null && cachedMd5 != info.md5)
            {
                info = JsonConvert.DeserializeObject<BackendFileInfo>(JsonConvert.SerializeObject(info));
                info.md5 = cachedMd5;
            }
            index.Add(info);
            WriteIndex(index);
        }

        /// <summary>Where a file's content is kept on this device.</summary>
        public string GetLocalPath(BackendFileInfo fileInfo) => Path.Combine(WorkspaceFolder, fileInfo.id + NormalizedExtension(fileInfo.fileExtension));

        private string SidecarPath(BackendFileInfo fileInfo, string kind) => Path.Combine(WorkspaceFolder, fileInfo.id + "." + kind);

        private static string NormalizedExtension(string extension) => string.IsNullOrEmpty(extension) ? "" : "." + extension.TrimStart('.');

        private static SynergyHttpError NotFound(string id) =>
            new SynergyHttpError(System.Net.HttpStatusCode.NotFound, $"No file {id} in the workspace");

        #region Listings

        /// <summary>The listings of the workspace's files that carry all the tags (all with none).</summary>
        public async Task<(List<BackendFileInfo>, SynergyHttpError)> ListFilesAsync(IEnumerable<string> tags = null)
        {
            var tagList = tags?.ToList() ?? new List<string>();
            if (Online)
            {
                var (files, error) = await _backend.ListFiles(tagList);
                if (error != null)
                {
                    return (null, error);
                }
                foreach (var file in files)
                {
                    CacheInfo(file, true);
                }
                return (files, null);
            }
            return (ReadIndex().Where(info => tagList.All(tag => info.tags?.Contains(tag) == true)).ToList(), null);
        }

        public async Task<(BackendFileInfo, SynergyHttpError)> GetNewestFileInfoAsync(string id)
        {
            if (Online)
            {
                var (info, error) = await _backend.GetFileInfo(id);
                if (info != null)
                {
                    CacheInfo(info, true);
                }
                return (info, error);
            }
            var cached = ReadIndex().FirstOrDefault(info => info.id == id);
            return cached != null ? (cached, null) : (null, NotFound(id));
        }

        public async void GetNewestFileInfo(string id, OperationPriority priority, Action<BackendFileInfo> onSuccess, Action<SynergyHttpError> onError)
        {
            var (info, error) = await GetNewestFileInfoAsync(id);
            if (error != null)
            {
                onError?.Invoke(error);
            }
            else
            {
                onSuccess?.Invoke(info);
            }
        }

        public Task<(BackendFileInfo, SynergyHttpError)> GetLatestInfo(string id) => GetNewestFileInfoAsync(id);

        #endregion

        #region Writing

        /// <summary>
        /// Adds a file to the workspace with its tags, thumbnail, metadata file and metadata; gives its
        /// listing.
        /// </summary>
        public void Upload(List<string> tags, List<string> keywords, string fileName, byte[] content, byte[] thumbnail, byte[] panoThumbnail,
            byte[] metadataFile, CustomMetaData metaData, OperationPriority priority, Action<BackendFileInfo> onSuccess, Action<SynergyHttpError> onError)
        {
            _ = Store(null, tags, fileName, content, thumbnail, metadataFile, metaData, onSuccess, onError);
        }

        /// <summary>Replaces a file's content (and what is given of its thumbnail and metadata), keeping its id.</summary>
        public void ModifyFileFullCall(List<string> tags, List<string> keywords, BackendFileInfo fileInfo, string fileName, byte[] content, byte[] thumbnail,
            byte[] panoThumbnail, byte[] metadataFile, CustomMetaData metaData, OperationPriority priority, Action<BackendFileInfo> onSuccess, Action<SynergyHttpError> onError)
        {
            if (fileInfo?.id == null)
            {
                onError?.Invoke(NotFound(null));
                return;
            }
            if (fileInfo.IsSharedReadOnly)
            {
                onError?.Invoke(new SynergyHttpError(System.Net.HttpStatusCode.Forbidden, $"{fileInfo.GetDisplayTitle()} is shared read only"));
                return;
            }
            _ = Store(fileInfo, tags ?? fileInfo.tags, fileName, content, thumbnail, metadataFile, metaData ?? fileInfo.MetaData, onSuccess, onError);
        }

        private async Task Store(BackendFileInfo existing, List<string> tags, string fileName, byte[] content, byte[] thumbnail, byte[] metadataFile,
            CustomMetaData metaData, Action<BackendFileInfo> onSuccess, Action<SynergyHttpError> onError)
        {
            BackendFileInfo info;
            try
            {
                if (content == null)
                {
                    throw new ArgumentException("No content to store");
                }
                if (Online)
                {
                    // The backend keeps the file's metadata (title, memory…) from the "metadata" part and its
                    // payload as it is; the content metadata file stays in the cache beside the file.
                    var metaDataBytes = metaData != null ? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(metaData)) : null;
                    var (uploaded, error) = await _backend.UploadFile(existing?.id, fileName, content, tags, thumbnail, metaDataBytes, existing?.Payload);
                    if (error != null)
                    {
                        onError?.Invoke(error);
                        return;
                    }
                    info = uploaded;
                    info.MetaData ??= metaData ?? new CustomMetaData();
                }
                else
                {
                    info = existing ?? new BackendFileInfo { id = Guid.NewGuid().ToString("N"), workspaceIdentifier = _workspace };
                    info.fileName = fileName;
                    info.originalFileName = fileName;
                    info.fileExtension = Path.GetExtension(fileName)?.TrimStart('.');
                    info.fileSize = content.Length;
                    info.tags = tags?.ToList() ?? info.tags ?? new List<string>();
                    info.MetaData = metaData ?? info.MetaData ?? new CustomMetaData();
                    info.lastModified = DateTime.UtcNow.ToString("yyyy-MM-dd");
                    info.lastModifiedWithTime = DateTime.UtcNow.ToString("o");
                    info.md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(content)).ToLowerInvariant();
                }
                var oldPath = existing?.fileExtension != null ? GetLocalPath(existing) : null;
                if (oldPath != null && oldPath != GetLocalPath(info) && File.Exists(oldPath))
                {
                    File.Delete(oldPath);
                }
                await File.WriteAllBytesAsync(GetLocalPath(info), content);
                if (thumbnail != null)
                {
                    await File.WriteAllBytesAsync(SidecarPath(info, "thumbnail"), thumbnail);
                }
                if (metadataFile != null)
                {
                    await File.WriteAllBytesAsync(SidecarPath(info, "metadata"), metadataFile);
                }
                CacheInfo(info);
            }
            catch (Exception e)
            {
                onError?.Invoke(new SynergyHttpError(SynergyErrorStatus.ExceptionInCallBack, e.Message));
                return;
            }
            onSuccess?.Invoke(info);
        }

        /// <summary>Takes a file (and what is cached of it) out of the workspace.</summary>
        public async void Delete(BackendFileInfo fileInfo, Action onSuccess, Action<SynergyHttpError> onError)
        {
            if (fileInfo?.id == null)
            {
                onError?.Invoke(NotFound(null));
                return;
            }
            if (Online)
            {
                var error = await _backend.DeleteFile(fileInfo.id);
                if (error != null)
                {
                    onError?.Invoke(error);
                    return;
                }
            }
            else if (ReadIndex().All(info => info.id != fileInfo.id))
            {
                onError?.Invoke(NotFound(fileInfo.id));
                return;
            }
            RemoveInfoFromOfflineCache(fileInfo.id);
            onSuccess?.Invoke();
        }

        /// <summary>Deletes everything cached for offline use, in every workspace.</summary>
        public void DeleteOfflineCache()
        {
            var root = Path.Combine(Application.persistentDataPath, "ContentStorage");
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>Forgets every file cached in the current workspace and the objects made from them.</summary>
        public void ClearCache()
        {
            _unityObjects.Clear();
            var folder = Path.Combine(Application.persistentDataPath, "ContentStorage", _workspace);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private string OfflineListPath => Path.Combine(WorkspaceFolder, "offline.json");

        /// <summary>The ids of the spaces stored for offline use in the current workspace.</summary>
        public List<string> GetOfflineSpaceIds()
        {
            return File.Exists(OfflineListPath) ? JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(OfflineListPath)) ?? new List<string>() : new List<string>();
        }

        public void ClearDownloadListOffline()
        {
            if (File.Exists(OfflineListPath))
            {
                File.Delete(OfflineListPath);
            }
        }

        /// <summary>
        /// Downloads a space's file into the cache and lists it as stored for offline use. The
        /// environment names the content environment to fall back to offline.
        /// </summary>
        public async void StoreSpaceForOfflineUse(BackendFileInfo space, string environment, Action onDone, Action<OfflineProgressError> onError, Action<float> onProgress)
        {
            onProgress?.Invoke(0f);
            var (_, error) = await ReadFileBytesAsync(space);
            if (error != null)
            {
                Debug.LogWarning($"[StorageManager] The space {space?.GetDisplayTitle()} could not be stored for offline use ({environment}): {error.ErrorText}");
                onError?.Invoke(new OfflineProgressError(OfflineErrorType.Space));
                return;
            }
            CacheInfo(space);
            var ids = GetOfflineSpaceIds();
            if (!ids.Contains(space.id))
            {
                ids.Add(space.id);
                File.WriteAllText(OfflineListPath, JsonConvert.SerializeObject(ids));
            }
            onProgress?.Invoke(1f);
            onDone?.Invoke();
        }

        /// <summary>Downloads the workspace's tips files into the cache, so the tips show offline.</summary>
        public async void DownloadOfflineTips(Action onDone, Action<OfflineProgressError> onError, Action<float> onProgress)
        {
            var (files, error) = await ListFilesAsync(new[] { Synergy.Shared.TipsAndTricks.TipsManager.TipsTag });
            if (error != null)
            {
                onError?.Invoke(new OfflineProgressError(OfflineErrorType.ContentFetching));
                return;
            }
            for (int i = 0; i < files.Count; i++)
            {
                if ((await ReadFileBytesAsync(files[i])).Item2 != null)
                {
                    onError?.Invoke(new OfflineProgressError(OfflineErrorType.ContentNotFound));
                    return;
                }
                onProgress?.Invoke((i + 1f) / files.Count);
            }
            onDone?.Invoke();
        }

        /// <summary>Forgets a file's listing and everything cached of it.</summary>
        public void RemoveInfoFromOfflineCache(string id)
        {
            var index = ReadIndex();
            foreach (var info in index.Where(info => info.id == id).ToList())
            {
                foreach (var path in new[] { GetLocalPath(info), SidecarPath(info, "thumbnail"), SidecarPath(info, "metadata") })
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                index.Remove(info);
            }
            WriteIndex(index);
        }

        /// <summary>Changes a file's listing (its title, tags, ...) without touching its content.</summary>
        public async Task<SynergyHttpError> UpdateInfoAsync(BackendFileInfo fileInfo)
        {
            if (Online)
            {
                var (content, error) = await ReadFileBytesAsync(fileInfo);
                if (error != null)
                {
                    return error;
                }
                var (_, uploadError) = await _backend.UploadFile(fileInfo.id, fileInfo.originalFileName, content, fileInfo.tags, null,
                    fileInfo.MetaData != null ? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(fileInfo.MetaData)) : null, fileInfo.Payload);
                if (uploadError != null)
                {
                    return uploadError;
                }
            }
            CacheInfo(fileInfo);
            return null;
        }

        #endregion

        #region Loaded objects

        /// <summary>Keeps an object made from a local content file, so the file is not loaded again; gives the object kept.</summary>
        public GameObject InsertUnityObjectIntoCache(string localPath, GameObject gameObject)
        {
            if (string.IsNullOrEmpty(localPath) || gameObject == null)
            {
                return gameObject;
            }
            _unityObjects[Path.GetFullPath(localPath)] = gameObject;
            return gameObject;
        }

        /// <summary>
        /// Whether showing the file means loading it into memory anew: not when an object made from
        /// it is kept, or a viewer of the open space (other than the one asking) shows it already.
        /// </summary>
        public bool WillCauseANewObjectToLoad(BackendFileInfo fileInfo, ContentType asType, string askingViewerId)
        {
            if (fileInfo?.id == null)
            {
                return false;
            }
            if (GetUnityObjectFromCache(GetLocalPath(fileInfo)) != null)
            {
                return false;
            }
            var space = ContentSpaceManager.SafeInstance?.ActiveContentSpace;
            return space == null || !space.GetPermanentViewers().Concat(space.GetEnvironmentViewers())
                .Any(viewer => viewer.UniqueID != askingViewerId && viewer.GetContentSetups()?.Any(setup => setup.File?.id == fileInfo.id) == true);
        }

        /// <summary>The object kept for a local content file, if it is still there.</summary>
        public GameObject GetUnityObjectFromCache(string localPath)
        {
            if (string.IsNullOrEmpty(localPath) || !_unityObjects.TryGetValue(Path.GetFullPath(localPath), out var gameObject))
            {
                return null;
            }
            return gameObject != null ? gameObject : null;
        }

        #endregion

        #region Backend requests

        public string GetFullEndpointURL() => _backend?.GetFullEndpointURL();

        public async Task<(PinResponse, SynergyHttpError)> GetPinResponse(string pin)
        {
            if (!Online)
            {
                return (null, new SynergyHttpError(SynergyErrorStatus.Error, "PINs need the backend"));
            }
            return await _backend.GetPinResponse(pin);
        }

        /// <summary>The voices speech can be made with (the speech service's JSON list).</summary>
        public async Task<(string, SynergyHttpError)> RunVoiceListRequest()
        {
            if (!Online)
            {
                return (null, new SynergyHttpError(SynergyErrorStatus.Error, "Text to speech needs the backend"));
            }
            return await _backend.GetSpeechVoices();
        }

        /// <summary>Speech made from the SSML text by the backend's speech service, in the output format asked for.</summary>
        public async Task<(byte[], SynergyHttpError)> RunTextToSpeechRequest(string ssml, string outputFormat, OperationPriority priority)
        {
            if (!Online)
            {
                return (null, new SynergyHttpError(SynergyErrorStatus.Error, "Text to speech needs the backend"));
            }
            return await _backend.SynthesizeSpeech(ssml, outputFormat);
        }

        public async Task<(IEnumerable<SynergyMeeting>, SynergyHttpError)> GetSynergyMeetings()
        {
            if (!Online)
            {
                return (new List<SynergyMeeting>(), null);
            }
            return await _backend.GetMeetings();
        }

        #endregion

        #region Reading

        /// <summary>A file's content: from the cache when it holds this version of it, else downloaded into it.</summary>
        public async Task<(byte[], SynergyHttpError)> ReadFileBytesAsync(BackendFileInfo fileInfo)
        {
            if (fileInfo?.id == null)
            {
                return (null, NotFound(null));
            }
            var path = GetLocalPath(fileInfo);
            var cached = ReadIndex().FirstOrDefault(info => info.id == fileInfo.id);
            if (File.Exists(path) && (!Online || cached?.md5 == fileInfo.md5))
            {
                return (await File.ReadAllBytesAsync(path), null);
            }
            if (!Online)
            {
                return (null, NotFound(fileInfo.id));
            }
            var (bytes, error) = await _backend.DownloadFile(fileInfo.id);
            if (error != null)
            {
                OnContentError?.Invoke(error);
                return (null, error);
            }
            await File.WriteAllBytesAsync(path, bytes);
            CacheInfo(fileInfo);
            return (bytes, null);
        }

        /// <summary>Makes sure the file is in the cache; gives its path there.</summary>
        public async Task<(string, SynergyHttpError)> DownloadToCacheAsync(BackendFileInfo fileInfo)
        {
            var (_, error) = await ReadFileBytesAsync(fileInfo);
            return error != null ? (null, error) : (GetLocalPath(fileInfo), null);
        }

        public async void ReadFileAsAsciiString(BackendFileInfo fileInfo, OperationPriority priority, Action<string> onSuccess, Action<SynergyHttpError> onError)
        {
            var (bytes, error) = await ReadFileBytesAsync(fileInfo);
            if (error != null)
            {
                onError?.Invoke(error);
                return;
            }
            onSuccess?.Invoke(Encoding.UTF8.GetString(bytes));
        }

        public async Task<string> ReadFileAsAsciiStringAsync(BackendFileInfo fileInfo)
        {
            var (bytes, _) = await ReadFileBytesAsync(fileInfo);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        public async Task<(byte[], SynergyHttpError)> GetThumbnailAsync(BackendFileInfo fileInfo)
        {
            if (fileInfo?.id == null)
            {
                return (null, NotFound(null));
            }
            var path = SidecarPath(fileInfo, "thumbnail");
            if (File.Exists(path))
            {
                return (await File.ReadAllBytesAsync(path), null);
            }
            if (!Online)
            {
                return (null, NotFound(fileInfo.id + " thumbnail"));
            }
            var (bytes, error) = await _backend.DownloadThumbnail(fileInfo.id);
            if (bytes != null)
            {
                await File.WriteAllBytesAsync(path, bytes);
            }
            return (bytes, error);
        }

        public async void GetThumbnail(BackendFileInfo fileInfo, Action<byte[]> onSuccess, Action<SynergyHttpError> onError = null)
        {
            var (bytes, error) = await GetThumbnailAsync(fileInfo);
            if (bytes == null)
            {
                onError?.Invoke(error);
                return;
            }
            onSuccess?.Invoke(bytes);
        }

        /// <summary>The file's content metadata (what the content processing measured of it), as uploaded with it.</summary>
        public void GetContentMetadata(BackendFileInfo fileInfo, Action<byte[]> onSuccess, Action<SynergyHttpError> onError)
        {
            var path = fileInfo?.id == null ? null : SidecarPath(fileInfo, "metadata");
            if (path == null || !File.Exists(path))
            {
                onError?.Invoke(NotFound(fileInfo?.id + " metadata"));
                return;
            }
            onSuccess?.Invoke(File.ReadAllBytes(path));
        }

        #endregion
    }
}
