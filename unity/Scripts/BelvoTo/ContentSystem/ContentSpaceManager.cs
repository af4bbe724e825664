using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BelvoTo.ContentSystem.DataManagement;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Utilities;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// The spaces of the workspace and the one that is open: lists the workspace's spaces and
    /// content, creates, loads, saves, renames and deletes spaces, spawns the viewers of the open
    /// space (its environment and the content placed in it), and tells the app as a space loads,
    /// activates, unloads or fails to load.
    /// </summary>
    public class ContentSpaceManager : MonoSingleton<ContentSpaceManager>, ProcedureActiveState.ICallbackHandler
    {
        public enum ContentSpaceLoadFailedReason
        {
            NotFound,
            Unreadable,
            EnvironmentMissing,
        }

        /// <summary>The tag the workspace's space files carry.</summary>
        public const string SpaceTag = "Room";
        public const string FavoriteTag = "Favorite";

        [SerializeField] private ContentViewerSpawner _viewerSpawner;
        [SerializeField] private Transform _spaceParent;

        private ContentSpaceManagerState _state;
        private ProcedureActiveState _procedureActiveState;
        private int _procedureViewers;
        private StorageManager _storageManager;
        private int _nextViewerId = 1;

        public ContentSpace ActiveContentSpace { get; private set; }
        public ContentSpace CurrentContentSpace => ActiveContentSpace;
        public ContentSpaceLoader Loader { get; } = new ContentSpaceLoader();

        public ContentSystemManager ContentSystemManager => ContentSystemManager.Instance;
        public StorageManager StorageManager => ContentSystemManager != null ? ContentSystemManager.StorageManager : _storageManager ??= new StorageManager();

        public event Action ContentSpaceCreated;
        public event Action ContentSpaceDeleted;
        public event Action<ContentSpace> ContentSpaceLoaded;
        public event Action<ContentSpace> ContentSpaceLoadedAnchorsSnapped;
        public event Action<ContentSpaceLoadFailedReason, string, string> ContentSpaceLoadFailed;
        public event Action<ContentSpace> ContentSpaceUnloading;
        public event Action<ContentSpace> ContentSpaceUnloaded;
        public event Action OnContentSpaceActivatedEvent;
        public event Action OnContentSpaceDeactivatedEvent;
        public event Action StorageManagerInitialized;
        public event Action EnvironmentLoaded;
        /// <summary>A content's info panel asked for a web page, to open in a browser beside the panel.</summary>
        public event Action<string, Transform> WebBrowserRequestedFromInfoPanelEvent;

        /// <summary>The tag of the environment a new physical (AR) space shows in place of the room where no room can be seen.</summary>
        public const string ARReplacementEnvironmentTag = "|sxr|arreplacementenvironment";

        /// <summary>Publishes the space state; the storage is ready from here on.</summary>
        public void Init()
        {
            _viewerSpawner ??= GetComponent<ContentViewerSpawner>() ?? gameObject.AddComponent<ContentViewerSpawner>();
            if (_state == null)
            {
                _state = new ContentSpaceManagerState();
                _state.Publish();
                _procedureActiveState = new ProcedureActiveState { CallbackHandler = this };
                _procedureActiveState.Publish();
            }
            StorageManagerInitialized?.Invoke();
        }

        private ContentSpaceManagerState State
        {
            get
            {
                if (_state == null)
                {
                    Init();
                }
                return _state;
            }
        }

        void ProcedureActiveState.ICallbackHandler.ProcedureViewerAdded()
        {
            _procedureViewers++;
            _procedureActiveState.AnyProceduresInSpace.Set(true);
        }

        void ProcedureActiveState.ICallbackHandler.ProcedureViewerRemoved()
        {
            _procedureViewers = Math.Max(0, _procedureViewers - 1);
            _procedureActiveState.AnyProceduresInSpace.Set(_procedureViewers > 0);
        }

        #region Listing

        /// <summary>
        /// The workspace's files of a content kind that carry all the required tags and none of the
        /// excluded ones, newest first.
        /// </summary>
        public async void ListAllContentOfType(ContentType contentType, Action<List<BackendFileInfo>> onSuccess, List<string> requiredTags,
            Action<SynergyHttpError> onError, List<string> excludedTags = null, bool includeSharedWorkspace = false, bool forceRefresh = false)
        {
            var (files, error) = await StorageManager.ListFilesAsync(requiredTags);
            if (error != null)
            {
                onError?.Invoke(error);
                return;
            }
            onSuccess?.Invoke(files
                .Where(file => FileUtilities.GetContentTypeFromFileInfo(file) == contentType &&
                               (excludedTags == null || !excludedTags.Any(tag => file.tags?.Contains(tag) == true)) &&
                               (includeSharedWorkspace || !file.IsSharedReadOnly))
                .OrderByDescending(file => file.lastModifiedWithTime)
                .ToList());
        }

        /// <summary>
        /// The workspace's spaces (with those shared with it). Additive reloads keep what was listed
        /// before until the new listing is in, which a listing from the backend always does here.
        /// </summary>
        public void ListAllContentSpaces(Action<List<BackendFileInfo>> onSuccess, bool additive = false, Action<SynergyHttpError> errorCall = null)
        {
            ListAllContentOfType(ContentType.Room, onSuccess, null, errorCall, null, true);
        }

        #endregion

        #region Spaces

        /// <summary>Opens a new space (not saved yet) with the environment, which loads into it.</summary>
        public Task<bool> CreateContentSpace(BackendFileInfo environment, string title, bool isPhysicalSpace = false)
        {
            var setup = new ContentSpaceSetup { Title = title, Environment = environment, IsAR = isPhysicalSpace };
            return InLoadingBox(() => ActivateContentSpace(new ContentSpace(null, setup)));
        }

        /// <summary>Opens a space of the workspace: reads its file and spawns its environment and viewers.</summary>
        public Task<bool> LoadContentSpace(BackendFileInfo spaceFile) => InLoadingBox(() => ReadAndActivateContentSpace(spaceFile));

        /// <summary>The user is in the loading box (its state LoadingFile) while a space's files load, and out of it once the space is open or failed.</summary>
        private async Task<bool> InLoadingBox(Func<Task<bool>> load)
        {
            var userState = SynergyStateManager.GetSingleton<SynergyUserState>(false);
            userState?.UserLoadingBoxState.Set(SynergyUserState.LoadingBoxState.LoadingFile);
            try
            {
                return await load();
            }
            finally
            {
                userState?.UserLoadingBoxState.Set(SynergyUserState.LoadingBoxState.Normal);
            }
        }

        private async Task<bool> ReadAndActivateContentSpace(BackendFileInfo spaceFile)
        {
            var json = spaceFile == null ? null : await StorageManager.ReadFileAsAsciiStringAsync(spaceFile);
            if (json == null)
            {
                Fail(ContentSpaceLoadFailedReason.NotFound, "Could not load space", $"The space {spaceFile?.GetDisplayTitle()} could not be found.");
                return false;
            }
            ContentSpaceSetup setup;
            try
            {
                setup = ContentSpaceSetup.DecodeFromJson(json);
            }
            catch (Exception e)
            {
                Fail(ContentSpaceLoadFailedReason.Unreadable, "Could not load space", $"The space {spaceFile.GetDisplayTitle()} could not be read: {e.Message}");
                return false;
            }
            return await ActivateContentSpace(new ContentSpace(spaceFile, setup));
        }

        private async Task<bool> ActivateContentSpace(ContentSpace space)
        {
            UnloadContentSpace();
            State.LoadState.Set(ContentSpaceManagerState.SpaceLoadState.Loading);
            var spaceRoot = new GameObject("ContentSpace " + (space.Title ?? "new"));
            spaceRoot.transform.SetParent(_spaceParent != null ? _spaceParent : transform, false);
            space.transform = spaceRoot.transform;
            ActiveContentSpace = space;
            OnContentSpaceActivatedEvent?.Invoke();

            var environment = space.Environment;
            if (environment != null && !space.IsARSpace)
            {
                var environmentSetup = new ModelViewerSetup { Title = environment.GetDisplayTitle(), EnvironmentLocked = true, LockedState = true };
                environmentSetup.ContentSetups.Add(new ContentSetup { File = environment });
                var viewer = SpawnViewer(environmentSetup, ViewerCategory.Environment);
                if (viewer.Viewer is ModelViewer modelViewer)
                {
                    modelViewer.IsEnvironmentViewer = true;
                }
                if (!await viewer.LoadContentAsync())
                {
                    Fail(ContentSpaceLoadFailedReason.EnvironmentMissing, "Could not load environment", $"The environment {environment.GetDisplayTitle()} could not be loaded.");
                }
                EnvironmentLoaded?.Invoke();
            }

            var viewers = space.GetContentSpaceSetupViewers();
            foreach (var viewerSetup in viewers)
            {
                var viewer = SpawnViewer(viewerSetup, ViewerCategory.Permanent);
                await viewer.LoadContentAsync();
            }
            await WaitForProcedureEditor();
            State.LoadState.Set(ContentSpaceManagerState.SpaceLoadState.Loaded);
            ContentSpaceLoaded?.Invoke(space);
            ContentSpaceLoadedAnchorsSnapped?.Invoke(space);
            State.LoadState.Set(ContentSpaceManagerState.SpaceLoadState.Ready);
            Debug.Log($"[ContentSpaceManager] Space {space.Title} loaded with {viewers.Count} viewers");
            return true;
        }

        /// <summary>Edited, the space stays loading until the procedure editor has opened the space's procedure (or gave up on it).</summary>
        private async Task WaitForProcedureEditor()
        {
            var procedures = SynergyStateManager.GetSingleton<Pelberia.Common.Procedures.ProcedureManagerState>(false);
            var editor = Pelberia.Common.Setup.CommonSetupScript.StaticReference?.ProcedureEditor;
            for (var start = Time.time; IsEditing(procedures) && procedures.CurrentIProcedureViewer.Value != null &&
                 editor != null && !editor.ProcedureOpened && Time.time - start < 30;)
            {
                await Task.Yield();
            }
        }

        private static bool IsEditing(Pelberia.Common.Procedures.ProcedureManagerState procedures) =>
            procedures?.ProcedureMode.Value == Pelberia.Common.Procedures.ProcedureManagerState.Mode.Edit;

        /// <summary>
        /// Loads the content of a viewer spawned into the open space. A procedure spawned while editing (the procedure
        /// builder's new one) loads as a space's own: the space is loading again until the editor has opened it.
        /// </summary>
        public async Task<bool> LoadSpawnedViewerAsync(ViewerRoot root)
        {
            bool edited = root.ContentViewerSetup is ProcedureViewerSetup && State.LoadState.Value == ContentSpaceManagerState.SpaceLoadState.Ready &&
                          IsEditing(SynergyStateManager.GetSingleton<Pelberia.Common.Procedures.ProcedureManagerState>(false));
            if (edited)
            {
                State.LoadState.Set(ContentSpaceManagerState.SpaceLoadState.Loading);
            }
            var loaded = await root.LoadContentAsync();
            if (edited)
            {
                await WaitForProcedureEditor();
                State.LoadState.Set(ContentSpaceManagerState.SpaceLoadState.Loaded);
                State.LoadState.Set(ContentSpaceManagerState.SpaceLoadState.Ready);
            }
            return loaded;
        }

        /// <summary>Closes the open space: its viewers go.</summary>
        public void UnloadContentSpace()
        {
            var space = ActiveContentSpace;
            if (space == null)
            {
                return;
            }
            ContentSpaceUnloading?.Invoke(space);
            foreach (var viewer in space.GetPermanentViewers().Concat(space.GetEnvironmentViewers()))
            {
                if (viewer is ViewerRoot root && root != null)
                {
                    space.RemoveViewer(viewer);
                    Destroy(root.gameObject);
                }
            }
            ActiveContentSpace = null;
            if (space.transform != null)
            {
                Destroy(space.transform.gameObject);
            }
            Loader.ReleaseAll();
            OnContentSpaceDeactivatedEvent?.Invoke();
            ContentSpaceUnloaded?.Invoke(space);
            State.LoadState.Set(ContentSpaceManagerState.SpaceLoadState.Idle);
        }

        private void Fail(ContentSpaceLoadFailedReason reason, string title, string message)
        {
            Debug.LogWarning($"[ContentSpaceManager] {title}: {message}");
            ContentSpaceLoadFailed?.Invoke(reason, title, message);
        }

        /// <summary>
        /// Saves the open space (its viewers as they stand now) to its file, or as a new space file
        /// when it has none yet (or asNew), with the thumbnail given.
        /// </summary>
        public void SaveContentSpace(Texture2D customThumbnail = null, Texture2D customPanoThumbnail = null, bool saveAsNew = false,
            Action<BackendFileInfo> onFinished = null, Action<SynergyHttpError> onFailedSaving = null)
        {
            var space = ActiveContentSpace;
            if (space == null)
            {
                onFailedSaving?.Invoke(new SynergyHttpError(SynergyErrorStatus.Error, "No space is open"));
                return;
            }
            var spaceSetup = space.GetContentSpaceSetup();
            var content = Encoding.UTF8.GetBytes(spaceSetup.EncodeToJson());
            var thumbnail = customThumbnail != null ? customThumbnail.EncodeToPNG() : null;
            var fileName = (space.Title ?? "Space") + "." + FileUtilities.GetExtension(FileType.ContentSpace);
            var created = space.SpaceFile == null || saveAsNew;
            Action<BackendFileInfo> saved = file =>
            {
                file.FileReferences = spaceSetup.GetFileReferences();
                _ = StorageManager.UpdateInfoAsync(file);
                space.SpaceFile = file;
                if (created)
                {
                    ContentSpaceCreated?.Invoke();
                }
                onFinished?.Invoke(file);
            };
            if (created)
            {
                StorageManager.Upload(new List<string> { SpaceTag }, new List<string>(), fileName, content, thumbnail, null, null, null, OperationPriority.High, saved, onFailedSaving);
            }
            else
            {
                StorageManager.ModifyFileFullCall(space.SpaceFile.tags, new List<string>(), space.SpaceFile, fileName, content, thumbnail, null, null, space.SpaceFile.MetaData,
                    OperationPriority.High, saved, onFailedSaving);
            }
        }

        public void DeleteContentSpace(BackendFileInfo spaceFile, Action onSuccess, Action<SynergyHttpError> onError)
        {
            StorageManager.Delete(spaceFile, () =>
            {
                ContentSpaceDeleted?.Invoke();
                onSuccess?.Invoke();
            }, onError);
        }

        public async void RenameContentSpaceFile(BackendFileInfo spaceFile, string newName)
        {
            var (info, _) = await StorageManager.GetNewestFileInfoAsync(spaceFile.id);
            if (info == null)
            {
                return;
            }
            info.MetaData ??= new Tags.CustomMetaData();
            info.MetaData.Title = newName;
            await StorageManager.UpdateInfoAsync(info);
            spaceFile.MetaData = info.MetaData;
            if (ActiveContentSpace?.SpaceFile?.id == spaceFile.id)
            {
                ActiveContentSpace.Title = newName;
            }
        }

        public async void SetSpaceAsFavorite(BackendFileInfo spaceFile, bool favorite, Action onSuccess, Action<SynergyHttpError> onError)
        {
            var (info, error) = await StorageManager.GetNewestFileInfoAsync(spaceFile?.id);
            if (info == null)
            {
                onError?.Invoke(error);
                return;
            }
            info.tags ??= new List<string>();
            info.tags.Remove(FavoriteTag);
            if (favorite)
            {
                info.tags.Add(FavoriteTag);
            }
            var updateError = await StorageManager.UpdateInfoAsync(info);
            if (updateError != null)
            {
                onError?.Invoke(updateError);
                return;
            }
            spaceFile.tags = info.tags;
            onSuccess?.Invoke();
        }

        /// <summary>A copy of a space file under a new title, as a new space of the workspace.</summary>
        public async void CopyContentSpaceFile(BackendFileInfo spaceFile, string newName, Action<BackendFileInfo> onSuccess, Action<SynergyHttpError> onError)
        {
            var (content, error) = await StorageManager.ReadFileBytesAsync(spaceFile);
            if (content == null)
            {
                onError?.Invoke(error);
                return;
            }
            var (thumbnail, _) = await StorageManager.GetThumbnailAsync(spaceFile);
            var metaData = new Tags.CustomMetaData { Title = newName, Description = spaceFile.MetaData?.Description };
            var fileName = newName + "." + FileUtilities.GetExtension(FileType.ContentSpace);
            StorageManager.Upload(spaceFile.tags?.Where(t => t != FavoriteTag).ToList() ?? new List<string> { SpaceTag }, new List<string>(), fileName, content,
                thumbnail, null, null, metaData, OperationPriority.Normal, copy =>
                {
                    copy.FileReferences = spaceFile.FileReferences;
                    onSuccess?.Invoke(copy);
                }, onError);
        }

        /// <summary>The environment of the workspace marked to stand in for the room in a new physical space, or null (the room itself is seen).</summary>
        public async Task<BackendFileInfo> GetARReplacementEnvironment()
        {
            var (files, _) = await StorageManager.ListFilesAsync(new[] { ARReplacementEnvironmentTag });
            return files?.OrderByDescending(f => f.lastModifiedWithTime).FirstOrDefault();
        }

        /// <summary>The physical space's anchor was found: the space is placed there, its floor the given height below.</summary>
        public void OnMasterPositionFound(Vector3 position, Quaternion rotation, float floorOffset)
        {
            var space = ActiveContentSpace;
            if (space?.transform == null)
            {
                return;
            }
            space.transform.SetPositionAndRotation(position, rotation);
            space.FloorOffset = floorOffset;
        }

        /// <summary>The anchor holds still: the physical space counts as aligned with the room.</summary>
        public void OnMasterPositionStabilized()
        {
            var space = ActiveContentSpace;
            if (space == null || space.ReAligned)
            {
                return;
            }
            space.ReAligned = true;
            ContentSpaceLoadedAnchorsSnapped?.Invoke(space);
        }

        /// <summary>Puts the user (the camera's rig) at the open space's origin, facing along it.</summary>
        public void MovePlayerToStartPosition()
        {
            var camera = Camera.main;
            var space = ActiveContentSpace;
            if (camera == null || space?.transform == null)
            {
                return;
            }
            var rig = camera.transform.parent != null ? camera.transform.parent : camera.transform;
            rig.SetPositionAndRotation(space.transform.position, Quaternion.Euler(0f, space.transform.eulerAngles.y, 0f));
        }

        /// <summary>The scene objects of the open space's environment.</summary>
        public List<GameObject> GetEnvironmentRootObjects() =>
            ActiveContentSpace?.GetEnvironmentViewers().OfType<ViewerRoot>().Where(v => v != null).Select(v => v.gameObject).ToList() ?? new List<GameObject>();

        #endregion

        #region Viewers

        /// <summary>A file that is no workspace file, standing for a viewer that shows no file (a web browser, a text note…).</summary>
        private static BackendFileInfo GenerateBuiltInViewerFileInfo(FileType fileType, string title)
        {
            var extension = FileUtilities.GetExtension(fileType);
            return new BackendFileInfo
            {
                id = "builtin-" + extension + "-" + Guid.NewGuid().ToString("N"),
                fileName = title,
                originalFileName = title + "." + extension,
                fileExtension = extension,
                MetaData = new Tags.CustomMetaData { Title = title },
            };
        }

        public static BackendFileInfo GenerateWebBrowserFileInfo() => GenerateBuiltInViewerFileInfo(FileType.WebBrowser, "Web browser");

        public static BackendFileInfo GenerateTextViewerFileInfo() => GenerateBuiltInViewerFileInfo(FileType.Text, "Text");

        public static BackendFileInfo GenerateEmptyViewerFileInfo() => GenerateBuiltInViewerFileInfo(FileType.Empty, "Empty");

        /// <summary>What a measurement end's file id starts with; its viewer id follows.</summary>
        public const string MeasurementFileIdPrefix = "builtin-measurement-";

        /// <summary>One end of a measurement: its viewer id, the ids of the ends it measures to, and the axis it keeps to.</summary>
        public static BackendFileInfo GenerateMeasurementViewerFileInfo<TLock>(string viewerId, List<string> linkedViewerIds, TLock lockMode)
        {
            var info = GenerateBuiltInViewerFileInfo(FileType.Measurement, "Measurement");
            info.id = MeasurementFileIdPrefix + viewerId;
            info.FileReferences = linkedViewerIds?.ToList() ?? new List<string>();
            info.Payload = lockMode?.ToString();
            return info;
        }

        /// <summary>A manager that works beside the space manager (on it, under it, or elsewhere in the scene).</summary>
        public static T GetManager<T>() where T : Component
        {
            var manager = SafeInstance;
            var found = manager != null ? manager.GetComponentInChildren<T>(true) : null;
            return found != null ? found : FindObjectOfType<T>();
        }

        /// <summary>Spawns a viewer of the setup in the open space (its content loads after).</summary>
        public ViewerRoot SpawnViewer(ContentViewerSetup setup, ViewerCategory category = ViewerCategory.Permanent)
        {
            if (string.IsNullOrEmpty(setup.UniqueId))
            {
                setup.UniqueId = GetAvailableViewerId();
            }
            var parent = ActiveContentSpace?.transform != null ? ActiveContentSpace.transform : _spaceParent != null ? _spaceParent : transform;
            var root = _viewerSpawner.Spawn(setup, parent);
            ActiveContentSpace?.AddViewer(root, category);
            return root;
        }

        /// <summary>A viewer id no viewer of the space has.</summary>
        public string GetAvailableViewerId()
        {
            var used = new HashSet<string>((ActiveContentSpace?.GetPermanentViewers() ?? new List<IContentViewer>())
                .Concat(ActiveContentSpace?.GetEnvironmentViewers() ?? new List<IContentViewer>())
                .Select(v => v.UniqueID).Where(id => id != null));
            string id;
            do
            {
                id = (_nextViewerId++).ToString();
            } while (used.Contains(id));
            return id;
        }

        /// <summary>The viewer of the open space with the id, or null.</summary>
        public ViewerRoot GetViewer(string uniqueId) =>
            ActiveContentSpace?.GetPermanentViewers().Concat(ActiveContentSpace.GetEnvironmentViewers()).OfType<ViewerRoot>().FirstOrDefault(v => v.UniqueID == uniqueId);

        #endregion
    }
}
