//-----------------------------------------------------------------------
// <summary>
//      Operates the procedure system. In charge of handling edit mode/play mode.
// </summary>
//-----------------------------------------------------------------------

using RTG;
using SynergyXR.ContentProcessingModule;
using Pelberia.Common.JsonEditor;
using Newtonsoft.Json;
using Pelberia;
using Pelberia.Common;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using Synergy.CsharpUtil;
using Synergy.CsharpUtil.AsyncHelpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using BelvoTo.CSharpUtil;
using Pelberia.Common.Setup;
using Common.CVI;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Utilities;
using BelvoTo.XRCore.Emulators;
using Pelberia.Common.UI;

#pragma warning disable IDE1006 // Naming Styles

namespace Pelberia.Common.Procedures {
    /// <summary>
    /// MonoBehaviour that creates and publishes the ProcedureManagerState. It keeps loaded viewers
    /// by file name, switches between the RTG editing camera and the movement controller as the
    /// edit mode changes, and sends disk, backend and update work through shared locks.
    /// </summary>
    public class ProcedureManager : MonoBehaviour {
        /// <summary>
        /// PlayerPrefs keys. The root path and the last edit path are stored as given and read back
        /// through FileBrowser.GetClosestSecurityBookmarkedPath; their setters create a security
        /// bookmark before storing.
        /// </summary>
        private const string PrefProcedureEditRootPath = "Procedure_RootEditPath";
        private const string PrefProcedureEditSpaceId = "Procedure_SpaceId";
        private const string PrefProcedureLastEditedProcedureRename = "Procedure_LastEdited";
        private const string PrefProcedureLastEditPath = "Procedure_LastEditPath";
        private const string PrefProcedureLastEditIsDisk = "Procedure_LastEditIsDisk";

        /// <summary>
        /// Stays null until PreInit runs, once the PlatformState singleton exists, so Update and
        /// TestIfUpdateAllowed check it before use.
        /// </summary>
        [HideInInspector]
        private ProcedureManagerState _state = null;
        public ProcedureManagerState State => _state;

        private NavigationInputState _navigationInputState;

        private InternalProcedureManagerState _internalState;

        /// <summary>
        /// Becomes true at most once, on the first login-state change that reaches
        /// LoggedInWithUserName; it stops DoInit from running again when that subscription fires
        /// later.
        /// </summary>
        private bool _initialized = false;

        /// <summary>
        /// Keyed by file name. A second viewer with the same name replaces the entry, and
        /// UnloadedProcedure removes it.
        /// </summary>
        private Dictionary<string, ProcedureViewer> _procedureDict = new Dictionary<string, ProcedureViewer>();

        private StorageManager _storageManager;
        private ContentSystemManager _contentSystemManager;
        /// <summary>
        /// Single-slot semaphore passed to the viewer's CheckForChanges, SaveToDisk and
        /// LoadNewVersionFromDisk and held by UploadProcedure and SaveToBackend, so only one of
        /// these runs against the procedure at a time.
        /// </summary>
        private SemaphoreSlim _updateLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Actor lock taken by SaveToLocalFile; it is public so a caller can hold it around a
        /// larger operation and then pass haveLock true.
        /// </summary>
        private AsyncActorBlocker _localSaveBlocker = new AsyncActorBlocker();

        /// <summary>
        /// Raised by PossiblyLoadChangedProcedure; the bool is true only when the user's loading
        /// box state is Normal.
        /// </summary>
        public event Action<Procedure, bool> OnContentHasChangedOnDisk = null;

        private RTGApp _rtgApp;
        SynergyUserState _synergyUserState = null;
        ContentSpaceManagerState _contentSpaceManagerState = null;

        private CoreMovementController _movementController;

        /// <summary>
        /// Last edit mode that OnEditModeChanged acted on; it starts at the enum default, None.
        /// </summary>
        private ProcedureManagerState.EditMode _oldMode;

        /// <summary>
        /// Whether SwitchRTGCamera last turned RTG on, so a repeated request for the same state
        /// does nothing.
        /// </summary>
        private bool _rtgCamOn = false;
        private SceneGizmo _sceneGizmo;

        /// <summary>
        /// Camera pose captured when RTG is switched off and restored on the next switch on.
        /// </summary>
        private RTFocusCamera.Pose _oldEditModePose;
        /// <summary>
        /// Movement pose captured when RTG is switched on and restored when it is switched off.
        /// </summary>
        private CoreMovementController.Pose _oldPlayModePose;
        /// <summary>
        /// First movement pose captured on any switch on; it is never cleared, so RestoreSpawnPose
        /// always returns to it.
        /// </summary>
        private CoreMovementController.Pose _spawnPlayModePose;

        public AsyncActorBlocker LocalSaveBlocker => _localSaveBlocker;

        /// <summary>
        /// Registers TestIfUpdateAllowed as the JSON editor's update gate; OnDestroy unregisters
        /// it.
        /// </summary>
        void Awake() {
            _movementController = FindObjectOfType<CoreMovementController>();
            JsonEditorManager.UpdateAllowedFunc = TestIfUpdateAllowed;
        }

        /// <summary>
        /// True only after init, when this instance owns the published state and the edit mode is
        /// EditOnly; the final answer then comes from the current player's CouldHaveGrabbedLock.
        /// </summary>
        bool TestIfUpdateAllowed() {
            if(!_initialized
                || _state == null 
                || _state.ProcedureManager != this
                || _state.ProcedureEditMode.Value != ProcedureManagerState.EditMode.EditOnly) {
                return false;
            }
            return _state.CurrentProcedureViewer.GetProcedurePlayer().CouldHaveGrabbedLock();
        }

        /// <summary>
        /// Initialization is a chain of singleton waits. PreInit runs once PlatformState exists;
        /// user-state subscriptions follow once SynergyUserState exists; DoInit is deferred until
        /// login reaches LoggedInWithUserName.
        /// </summary>
        internal void Init() {
            SynergyStateManager.WaitForSingleton<ContentSpaceManagerState>(this, () => {
                _contentSpaceManagerState = SynergyStateManager.GetSingleton<ContentSpaceManagerState>();
            });
            SynergyStateManager.WaitForSingleton<PlatformState>(this, () =>
            {
                PreInit();

                SynergyStateManager.WaitForSingleton<SynergyUserState>(this, () => {
                    _synergyUserState = SynergyStateManager.GetSingleton<SynergyUserState>();

                    SynergyStateManager.Subscribe<ProcedureManager>(this,() =>
                    {
                        if (_synergyUserState.UserLoginState.Value >= SynergyUserState.LoginState.LoggedInWithUserName && !_initialized)
                        {
                            _initialized = true;
                            DoInit();

                        }


                    } ,_synergyUserState.UserLoginState);


                    // Clears both stored poses whenever the loading box state changes. The spawn
                    // pose is kept.
                    SynergyStateManager.Subscribe<ProcedureManager>(this,()=> {
                        _oldEditModePose = null;
                        _oldPlayModePose = null;
                    } ,_synergyUserState.UserLoadingBoxState);

                    SynergyStateManager.WaitForSingleton<NavigationInputState>(this, () => {
                        _rtgApp = Pelberia.Common.Setup.CommonSetupScript.StaticReference.RTGApp;
                        // If the RTG focus camera does not exist yet, the input handler is
                        // attached after the RTG app reports Initialized; otherwise it is attached
                        // at once.
                        if (RTFocusCamera.Get == null) {
                            _rtgApp.Initialized += () => {
                                RTFocusCamera.Get.CanProcessInput += OnCanRTGCameraProcessInput;
                            };
                        } else {
                            RTFocusCamera.Get.CanProcessInput += OnCanRTGCameraProcessInput;
                        }
                        _navigationInputState = SynergyStateManager.GetSingleton<NavigationInputState>();
                    });
                });
            });
        }
        
        void PreInit() {
            // Creates and publishes the state with Mode.Normal, so other systems can see it before
            // login completes.
            _state = new ProcedureManagerState();
            _state.ProcedureMode.Set(ProcedureManagerState.Mode.Normal, false);
            _state.ProcedureManager = this;
            _state.Publish();
        }

        /// <summary>
        /// Runs after login. It wires file utilities and the content cache into a published
        /// internal state. OnEditModeChanged is also subscribed to ProcedureMode, so leaving Edit
        /// mode releases the movement lock and the RTG camera.
        /// </summary>
        void DoInit() {
            var csss = CommonSetupScript.StaticReference;
            _storageManager = csss.ContentSystemManager.StorageManager;
            ProcedureFileUtils.Init(_storageManager, csss.ContentSystemManager.FileUpload);
            _internalState = new InternalProcedureManagerState();

            var contentCache = new ContentCache();
            contentCache.Init(_storageManager, csss.ContentSpaceManager.Loader, transform);
            _internalState.ContentCache.Set(contentCache, false);
            _internalState.Publish();

            SynergyStateManager.Subscribe<ProcedureManager>(this, OnModeChanged, _state.ProcedureMode);
            SynergyStateManager.Subscribe<ProcedureManager>(this, OnEditModeChanged, _state.ProcedureEditMode, _state.ProcedureMode);
        }

        public static string GetPrefsProcedureRootPath() {
            var path = PlayerPrefs.GetString(PrefProcedureEditRootPath, "");
            return FileBrowser.GetClosestSecurityBookmarkedPath(path);
        }

        public static void SetPrefsProcedureRootPath(string rootPath) {
            FileBrowser.CreateSecurityBookmark(rootPath);
            PlayerPrefs.SetString(PrefProcedureEditRootPath, rootPath);
        }
        public static string GetPrefsProcedureSpace() {
            return PlayerPrefs.GetString(PrefProcedureEditSpaceId, "");
        }
        public static void SetPrefsProcedureSpace(string spaceId) {
            PlayerPrefs.SetString(PrefProcedureEditSpaceId, spaceId);
        }

        public static string GetPrefsLastEditedNameWithExt() {
            return PlayerPrefs.GetString(PrefProcedureLastEditedProcedureRename, "");
        }

        public static void SetPrefsLastEditedNameWithExt(string lastEdited) {
            PlayerPrefs.SetString(PrefProcedureLastEditedProcedureRename, lastEdited);
        }

        public static string GetPrefsLastEditPath() {
            var path = PlayerPrefs.GetString(PrefProcedureLastEditPath, "");
            return FileBrowser.GetClosestSecurityBookmarkedPath(path);
        }

        public static void SetPrefsLastEditPath(string lastEditPath) {
            FileBrowser.CreateSecurityBookmark(lastEditPath);
            PlayerPrefs.SetString(PrefProcedureLastEditPath, lastEditPath);
        }

        public static bool GetPrefsLastEditIsDisk() {
            // Stored as 1 or 0. Any positive value reads as true, and a missing key falls back to
            // 0, which reads as false.
            return PlayerPrefs.GetInt(PrefProcedureLastEditIsDisk, 0) > 0;
        }

        public static void SetPrefsLastEditIsDisk(bool lastEditIsDisk) {
            PlayerPrefs.SetInt(PrefProcedureLastEditIsDisk, lastEditIsDisk ? 1 : 0);
        }

        void OnModeChanged() {
            // The component, and with it Update, is enabled only in Edit mode, and ForceFastLoad
            // follows the same value. The null check covers a content space state that has not
            // arrived yet.
            enabled = _state.ProcedureMode == ProcedureManagerState.Mode.Edit;
            _contentSpaceManagerState?.ForceFastLoad.Set(enabled, false);
        }

        private void Update() {
            // Polls the current viewer for changes on every 60th frame, about once a second at 60
            // fps, passing the shared update lock.
            if(Time.frameCount % 60 == 0) {
                if(State?.CurrentProcedureViewer != null) {
                    State.CurrentProcedureViewer.CheckForChanges(_updateLock);
                }
            }
        }

        private void OnDestroy() 
        {
            // Undoes what Awake and Init registered: the editor gate, all state subscriptions and
            // the RTG camera input handler.
            JsonEditorManager.UpdateAllowedFunc = null;
            SynergyStateManager.ClearAllSubscriptions(this);
            if(_rtgApp != null && RTFocusCamera.Get != null) {
                RTFocusCamera.Get.CanProcessInput -= OnCanRTGCameraProcessInput;
            }
        }

        public void ChangeProcedureMode(ProcedureManagerState.Mode mode) {
            Debug.Log("mode as string " + mode.ToString());
            _state.ProcedureMode.Set(mode, false);
        }

        /// <summary>
        /// async void, so callers do not wait for the TestPlay saves. Outside Edit mode it always
        /// releases movement and turns RTG off, and it leaves _oldMode unchanged.
        /// </summary>
        private async void OnEditModeChanged() {
            if(_state.ProcedureMode.Value != ProcedureManagerState.Mode.Edit) {
                _navigationInputState?.MovementLock.UnlockForKey(nameof(ProcedureManager));
                SwitchRTGCamera(false);
                return;
            }

            // Acts only when the edit mode differs from the last one handled.
            if(_state.ProcedureEditMode.Value == _oldMode) {
                return;
            }

            var cur = _state.ProcedureEditMode.Value;
            // Recorded before any await, so a repeat notification during the TestPlay saves
            // returns early instead of starting a second run.
            _oldMode = cur;
            switch (cur) {
                case ProcedureManagerState.EditMode.EditOnly:
                    // EditOnly locks movement under this class's name as the key and hands control
                    // to the RTG camera.
                    _navigationInputState.MovementLock.LockForKey(nameof(ProcedureManager));
                    SwitchRTGCamera(true);
                    break;

                case ProcedureManagerState.EditMode.Compatibility:
                    // Compatibility restarts the current player's initial state with a Play
                    // transition, if a viewer is loaded.
                    var player = _state?.CurrentProcedureViewer?.GetProcedurePlayer();
                    if(player != null) {
                        player.RequestInitialPlayState(ProcedureTransitionType.Play);
                    }
                    _navigationInputState?.MovementLock.UnlockForKey(nameof(ProcedureManager));
                    SwitchRTGCamera(false);
                    break;

                case ProcedureManagerState.EditMode.TestPlay:
                    var viewer = _state.CurrentProcedureViewer;
                    var p = viewer.GetProcedurePlayer();
                    var testPlayTarget = _state.TestPlayStateTarget.Value;

                    // Language data is saved and then reloaded before the jump, so the test run
                    // uses the edited texts. The jump uses the same target for both state
                    // arguments; the default target is (-1, -1).
                    await p.LocalizedLoader.SaveAllLanguageData();
                    await p.LocalizedLoader.Refresh();
                    p.RequestInitialPlayState(ProcedureTransitionType.JumpFromEditor, false, testPlayTarget, testPlayTarget);

                    _navigationInputState?.MovementLock.UnlockForKey(nameof(ProcedureManager));
                    SwitchRTGCamera(false);
                    break;

                case ProcedureManagerState.EditMode.None:
                    _navigationInputState?.MovementLock.UnlockForKey(nameof(ProcedureManager));
                    SwitchRTGCamera(false);
                    break;
            }
        }

        /// <summary>
        /// Does nothing until the RTG app has been captured in Init, or when RTG is already in the
        /// requested state. The flag is updated before the main camera null check.
        /// </summary>
        private void SwitchRTGCamera(bool on) {
            if (_rtgApp == null) {
                return;
            }
            if (_rtgCamOn == on) {
                return;
            }
            _rtgCamOn = on;
            var c = Camera.main;
            var cam = RTFocusCamera.Get;
            if (c == null) {
                return;
            }
            if (on) {
                Debug.Log("Switching RTG ON");
                // Remembers where the player stood so switching off can return there. The first
                // capture also becomes the spawn pose.
                _oldPlayModePose = _movementController.GetCurrentPose();
                if(_spawnPlayModePose == null) {
                    _spawnPlayModePose = _movementController.GetCurrentPose();
                }

                _rtgApp.gameObject.SetActive(true);

                // When a previous editing pose exists, the foot and head transforms are reset to
                // the origin before the RTG camera pose is restored. The saved pose is then
                // cleared.
                if(_oldEditModePose != null) {
                    _movementController.FootTransform.position = Vector3.zero;
                    _movementController.FootTransform.rotation = Quaternion.identity;
                    _movementController.HeadTransform.localRotation = Quaternion.identity;
                    cam?.RestorePose(_oldEditModePose);
                    _oldEditModePose = null;
                }

                // The scene gizmo is created on the first switch on and reused afterwards.
                if(_sceneGizmo == null) {
                    _sceneGizmo = RTGizmosEngine.Get.CreateSceneGizmo(c);
                }
            } else {
                Debug.Log("Switching RTG OFF");
                // Switching off saves the RTG camera pose for the next edit session, hides the RTG
                // app and returns the movement controller to the pose saved at switch on.
                _oldEditModePose = cam != null ? cam.GetCurrentPose() : null;
                _rtgApp?.gameObject.SetActive(false);
                _movementController.RestorePose(_oldPlayModePose);
                _oldPlayModePose = null;
            }
        }

        /// <summary>
        /// Vetoes RTG camera input while AllInputBlocker blocks input; otherwise it leaves the
        /// answer untouched.
        /// </summary>
        public void OnCanRTGCameraProcessInput(YesNoAnswer answer) {
            if (AllInputBlocker.IsInputBlocked) {
                answer.No();
            }
        }

        /// <summary>
        /// Registers the viewer under its file name and makes it current if it is not already. It
        /// returns (false, null) when the viewer was already current.
        /// </summary>
        public async Task<(bool, SynergyHttpError)> LoadedProcedure(ProcedureViewer procedureViewer) {
            var fileName = procedureViewer.GetFileName();
            if (!_procedureDict.TryGetValue(fileName, out var exist) || exist != procedureViewer) {
                _procedureDict[fileName] = procedureViewer;
            }
            if (_state.CurrentIProcedureViewer.Value != procedureViewer) {
                return await MakeCurrent(procedureViewer);
            }
            return (false, null);
        }

        /// <summary>
        /// Stores the file name in prefs and state, refreshes the viewer's paths and sets it
        /// current. It then returns the result of loading the disk version under the update lock.
        /// </summary>
        public async Task<(bool, SynergyHttpError)> MakeCurrent(ProcedureViewer procedureViewer) {
            var fileName = procedureViewer.GetFileName();

            // Save which project is being worked on
            SetPrefsLastEditedNameWithExt(fileName);
            _state.LastEditedProcedureName.Set(fileName);
            procedureViewer.UpdatePaths();
            _state.CurrentIProcedureViewer.Set(procedureViewer, false);
            return await _state.CurrentProcedureViewer.LoadNewVersionFromDisk(_updateLock);
        }

        /// <summary>
        /// Only raises OnContentHasChangedOnDisk. The flag is false when the user state is not
        /// available yet.
        /// </summary>
        public async void PossiblyLoadChangedProcedure(Procedure newProcedure) {
            var synergyUser = _synergyUserState?.UserLoadingBoxState.Value == SynergyUserState.LoadingBoxState.Normal;
            OnContentHasChangedOnDisk?.Invoke(newProcedure, synergyUser);
        }

        /// <summary>
        /// Unpublishes the viewer's state and forgets it. If it was current, the current viewer is
        /// cleared and the edit mode falls back to Compatibility.
        /// </summary>
        public void UnloadedProcedure(ProcedureViewer procedureViewer) {
            var fileName = procedureViewer.GetFileName();
            procedureViewer.GetState().UnPublish();
            _procedureDict.Remove(fileName);
            if (_state.CurrentIProcedureViewer.Value == procedureViewer) {
                _state.CurrentIProcedureViewer.Set(null);
                _state.ProcedureEditMode.Set(ProcedureManagerState.EditMode.Compatibility);
            }
        }

        public void RestoreSpawnPose() {
            _movementController.RestorePose(_spawnPlayModePose);
        }

        /// <summary>
        /// Holds the update lock for the whole upload. A sidecar ".metadata" file next to
        /// pathOnDisk is sent if present. The callback-based upload is turned into a task: it
        /// yields the file info on success and null on an error or exception.
        /// </summary>
        public async Task<BackendFileInfo> UploadProcedure(byte[] content, string fileName, string pathOnDisk) {
            await _updateLock.WaitAsync();
            try {
                new CustomAnalyticsEvent("PBUploadProcedure", new Dictionary<string, object>{
                    {"System", SystemInfo.deviceModel},
                    {"DeviceID", SystemInfo.deviceUniqueIdentifier},
                    {"User", _synergyUserState.UserLoginName},
                    {"Action", "UploadNew"}
                });

                // Try to read metadata file bytes if it exists
                var metaDataPath = Path.ChangeExtension(pathOnDisk, ".metadata");
                byte[] metaDataBytes = File.Exists(metaDataPath) ? await File.ReadAllBytesAsync(metaDataPath) : null;
                var tcs = new TaskCompletionSource<BackendFileInfo>();
                _storageManager.Upload(new List<string>() { "Procedure" }, new List<string>(), fileName, content, null, null, metaDataBytes, null, OperationPriority.Low,  
                    file => {
                        OnSavedFile(file);
                        tcs.SetResult(file);
                    },
                    synergyHttpError => {
                        OnSavedFileError(synergyHttpError);
                        tcs.SetResult(null);
                    }
                );
                return await tcs.Task;
            } catch(Exception e) {
                UnityEngine.Debug.LogException(e);
            } finally {
                _updateLock.Release();
            }
            return null;
        }

        /// <summary>
        /// Without haveLock it waits on LocalSaveBlocker and skips saving, returning (false, null),
        /// if no lock comes back. Exceptions become an ExceptionInCallBack error. The lock is
        /// released only when this call took it.
        /// </summary>
        public async Task<(bool, SynergyHttpError)> SaveToLocalFile(bool haveLock = false) {
            string saveLock = null;
            if (!haveLock) {
                saveLock = await LocalSaveBlocker.ActorWaitForLock("SaveToLocalFile");
            }
            if(haveLock || saveLock != null) {
                try {
                    return await State.CurrentProcedureViewer.SaveToDisk(_updateLock);
                } catch (Exception e) {
                    return (false, new SynergyHttpError(SynergyErrorStatus.ExceptionInCallBack, e.Message, throwError: true));
                } finally {
                    if (!haveLock) {
                        LocalSaveBlocker.ActorReleaseLock(saveLock);
                    }
                }
            }
            return (false, null);
        }

        /// <summary>
        /// Overwrites the current procedure on the backend while holding the update lock. It stops
        /// early with a message when there is no viewer, serialization fails, the file info cannot
        /// be refreshed or the file is shared read-only.
        /// </summary>
        public async Task<(BackendFileInfo, string)> SaveToBackend(Func<BackendFileInfo, Task<string>> onSavedCallback = null) {
            await _updateLock.WaitAsync();
            try {
                var viewer = _state.CurrentProcedureViewer;
                if(viewer == null) {
                    return (null, "No procedure viewer found");
                }
                var content = viewer.SerializeFile();
                if (content == null)
                {
                    return (null, "Failed to serialize procedure viewer");
                }

                var thumbnailBytes = viewer.GetProcedureThumbnailFromDisk();

                // Try to read metadata file bytes if it exists
                var metaDataPath = Path.ChangeExtension(viewer.State?.EditorProcedureFilePath?.Value ?? "", ".metadata");
                byte[] metaDataBytes = string.IsNullOrEmpty(metaDataPath) == false && File.Exists(metaDataPath) ? await File.ReadAllBytesAsync(metaDataPath) : null;

                var fileInfo = await viewer.GetFileInfoWithProcedureData();
                if(fileInfo == null) {
                    return (null, "Could not refresh procedure info before updating");
                } else if(fileInfo.IsSharedReadOnly) {
                    return (null, "This procedure is Shared Read Only.\nIt cannot be saved to");
                }

                var fileName = viewer.GetFileName();
                Debug.Log($"[{nameof(ProcedureManager)}] Updating procedure file on backend: {fileName} ({fileInfo.MetaData.MemoryUsage} memory usage)");

                var tcs = new TaskCompletionSource<(BackendFileInfo, SynergyHttpError)>();
                _storageManager.ModifyFileFullCall(new List<string> { "Procedure" }, new List<string>(), 
                    fileInfo, fileName, content, thumbnailBytes, null, metaDataBytes, fileInfo.MetaData, OperationPriority.Low,
                    (backendFileInfo) => {
                        new CustomAnalyticsEvent("PBUploadProcedure", new Dictionary<string, object> {
                            { "System", SystemInfo.deviceModel },
                            { "DeviceID", SystemInfo.deviceUniqueIdentifier },
                            { "User", _synergyUserState.UserLoginName },
                            { "Action", "Overwrite" }
                        });
                        OnSavedFile(backendFileInfo);
                        tcs.SetResult((backendFileInfo, null));
                    },
                    a => {
                        OnSavedFileError(a);
                        tcs.SetResult((null, a));
                    }
                );
                // The task completes exactly once, from either the success or the error callback.
                await tcs.Task;
                var result = tcs.Task.Result;
                fileInfo = result.Item1;
                SynergyHttpError error = result.Item2;

                // The caller's callback runs only after a successful save, and still inside the
                // update lock.
                if(fileInfo != null && error == null && onSavedCallback != null) {
                    await onSavedCallback(fileInfo);
                }

                // On success this returns the new file info and null; on failure it returns null
                // and the error text.
                return (error == null ? fileInfo : null, error?.ErrorText);
            } finally {
                _updateLock.Release();
            }
        }

        void OnSavedFileError(SynergyHttpError synergyHttpError) {
            UnityEngine.Debug.LogError($"[{nameof(ProcedureManager)}] Failed to updated procedure file on backend: {synergyHttpError}");
        }

        void OnSavedFile(BackendFileInfo fileInfo) {
            UnityEngine.Debug.Log($"[{nameof(ProcedureManager)}] Successfully updated procedure file on backend: {fileInfo.originalFileName} ({fileInfo.MetaData.MemoryUsage} memory usage)");
        }

        /// <summary>
        /// Saves language files through the current player's localized loader. If no viewer is
        /// loaded, it returns a message and saves nothing.
        /// </summary>
        public async Task<string> SaveAllLanguageFiles(Action<global::Modules.BackendConnection.FileUpload.UploadStatus, float> progress = null) {
            if (State.CurrentProcedureViewer != null) {
                return await State.CurrentProcedureViewer.GetProcedurePlayer().LocalizedLoader.SaveAllLanguageFiles(progress);
            } else {
                return "No procedureViewer found to save bundles from";
            }
        }
    }
}
