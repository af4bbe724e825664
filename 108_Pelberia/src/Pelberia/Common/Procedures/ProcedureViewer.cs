/*
 * Shows a procedure, deserialized from JSON content, inside a 3D content viewer, and ties it to a
 * procedure player, its UI and a network sync component. Setup wires these parts together in a
 * fixed order. UnpackJson then deserializes the procedure, and ContentLoaded checks it, asks the
 * procedure manager whether it opens as an editor, and otherwise runs SetupAsync while holding the
 * player's lock. Viewer-setup fields mirror the player's live state, so they are stored with the
 * content and applied again on load. In edit mode a local file path is derived, and
 * CheckForChanges, LoadNewVersionFromDisk and SaveToDisk share a caller-supplied semaphore and the
 * stored last write time to reload or save that file.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Threading;
using UnityEngine;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using Common.CVI;
using System.Threading.Tasks;
using Synergy.Modules.PopupSystem;
using Pelberia.Common.Setup;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.UI;
using BelvoTo.ContentSystem.Utilities;
using System.IO;
using BelvoTo.InternalBackend;
using BelvoTo.UnityUtil;
using BelvoTo.Synergy.Common.MRTKIntegration;
using Microsoft.MixedReality.Toolkit.UI;
using Photon.Pun;
using Modules.BackendConnection.FileUpload;
using SynergyXR.ContentProcessingModule.ContentMetadata;

namespace Pelberia.Common.Procedures
{
    public class ProcedureViewer : BelvoTo.ContentSystem.Viewers.GenericJsonViewer, IProcedureViewer
    {
        /// <summary>
        /// Taken synchronously in Setup. UpdateViewerState, UpdatePaths, ContentLoaded and the disk
        /// methods all read it, so Setup must run before any of them.
        /// </summary>
        private ProcedureManagerState _procedureManagerState;
        public ProcedureViewerState State;
        private ProcedureUI _procedureUI;
        private ProcedureNetworkSync _networkSync;
        private ProcedureActiveState _procedureActiveState;
        private ContentEditMenu _contentMenu;
        private SynergyUserState _userState;
        private AnchorAlignmentState _alignmentState;
        /// <summary>
        /// Fetched asynchronously at the end of Awake, so it can still be null.
        /// ShowIncompatibleVersionPopup treats null as not being in edit mode.
        /// </summary>
        private ProcedureManagerState _managerState;

        /// <summary>
        /// Limits the incompatible-version popup to one showing per load. ContentLoaded resets it.
        /// </summary>
        private bool _didCheckProcedureVersion = false;

        /// <summary>
        /// Filled by UnpackJson. If it is still null when ContentLoaded runs, loading fails with an
        /// error.
        /// </summary>
        private Procedure _loadedProcedure = null;

        private ProcedurePlayer _procedurePlayer;

        /// <summary>
        /// Looked up lazily on the viewer root by SetBounds and cached.
        /// </summary>
        private BoundsControlOverride _boundsOverride;

        /// <summary>
        /// Exists only while SetupAsync awaits the player's setup. CancelLoading cancels it when
        /// the content space unloads, and SetupAsync sets it back to null afterwards.
        /// </summary>
        private CancellationTokenSource _loadingCancellationToken;

        /// <summary>
        /// Re-entry guard: a CheckForChanges call that starts while another is running returns at
        /// once.
        /// </summary>
        bool _checkRunning = false;

        /// <summary>
        /// Newest write time of the editor file that this viewer has read or written. It starts at
        /// DateTime's default (MinValue), so any existing file's time counts as newer on the first
        /// check.
        /// </summary>
        private DateTime _lastWriteTime;

        #region IProcedureViewer
        public ProcedureViewerState GetState() => State;
        public bool IsLocked => _viewerRoot.IsLocked;
        /// <summary>
        /// Creates a ProcedureViewerSetup on the root when none exists. If the root holds a setup
        /// of another type, the `as` cast gives null, which is why Setup converts the old
        /// GenericJsonSetup format first.
        /// </summary>
        public ProcedureViewerSetup ProcedureViewerSetup =>
            (_viewerRoot.ContentViewerSetup ??= new ProcedureViewerSetup())
            as ProcedureViewerSetup;

        public Transform GetViewerRootTransform()
        {
            return _viewerRoot.transform;
        }

        public Transform GetViewerTransform()
        {
            return transform;
        }

        /// <summary>
        /// Fetches the newest file info for the current file id. On an HTTP error it returns null
        /// and keeps the old _fileInfo. Otherwise it replaces _fileInfo and returns it updated with
        /// the current procedure's data.
        /// </summary>
        async public Task<BelvoTo.InternalBackend.BackendFileInfo> GetFileInfoWithProcedureData()
        {
            ValueTuple<BackendFileInfo, BelvoTo.InternalBackend.SynergyHttpError> result = 
                await Common.Setup.CommonSetupScript.StaticReference.ContentSystemManager.StorageManager.GetNewestFileInfoAsync(_fileInfo.id);

            BackendFileInfo newBackendFileInfo = result.Item1;

            if (result.Item2 != null)
            {
                return null;
            }

            _fileInfo = newBackendFileInfo;
            
            return ProcedureFileUtils.UpdateFileInfoWithProcedureData(_fileInfo, GetProcedure());
        }
        public ProcedurePlayer GetProcedurePlayer()
        {
            return _procedurePlayer;
        }
        public ProcedureRuntimeState GetRuntimeState()
        {
            // Null until Setup has assigned a player.
            return GetProcedurePlayer()?.State;
        }

        public Procedure GetProcedure()
        {
            // Null at any link in the chain before a procedure has been set up.
            return GetProcedurePlayer()?.State?.Procedure?.Value;
        }

        public ProcedureNetworkSync GetNetworkSync()
        {
            return _networkSync;
        }

        public ProcedureUI GetProcedureUI()
        {
            return _procedureUI;
        }
        #endregion

        /// <summary>
        /// Async void: everything before the first await runs immediately, so the active-state
        /// registration and the content-space event handlers exist straight away. _userState,
        /// _alignmentState and _managerState are filled in only after their awaits complete.
        /// </summary>
        async private void Awake()
        {
            _procedureActiveState = SynergyStateManager.GetSingleton<ProcedureActiveState>();
            _procedureActiveState.CallbackHandler.ProcedureViewerAdded();
            ContentSpaceManager.Instance.OnContentSpaceActivatedEvent += OnContentSpaceActivated;
            ContentSpaceManager.Instance.ContentSpaceUnloading += CancelLoading;

            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
            _alignmentState = await SynergyStateManager.GetSingletonAsync<AnchorAlignmentState>(this);
            // Also runs OnContentSpaceActivated when the loading-box state changes, so the version
            // popup gets a chance once the loading box goes away.
            SynergyStateManager.Subscribe(this, OnContentSpaceActivated, _userState.UserLoadingBoxState);
            SynergyStateManager.Subscribe(this, OnAlignmentStateChange, _alignmentState.AlignmentState);

            _managerState = await SynergyStateManager.GetSingletonAsync<ProcedureManagerState>(this);
        }

        private void OnDestroy()
        {
            // While the application quits, no cleanup is done at all.
            if (PlatformState.IsQuitting)
            {
                return;
            }

            CommonSetupScript.StaticReference.ContentSpaceManager.Loader.ReleaseReservedMemory(this);
            _procedureActiveState?.CallbackHandler.ProcedureViewerRemoved();

            _procedureManagerState?.ProcedureManager.UnloadedProcedure(this);
            // Removes every state subscription owned by this viewer, including those made in Awake
            // and in SetupAsync.
            SynergyStateManager.ClearAllSubscriptions(this);

            ContentSpaceManager.Instance.OnContentSpaceActivatedEvent -= OnContentSpaceActivated;
            ContentSpaceManager.Instance.ContentSpaceUnloading -= CancelLoading;
        }

        public override ContentViewerSetup GetSpecificContentViewerSetup()
        {
            // Copies the player's live state into the setup first, so the returned setup holds the
            // current panel, language, guidance, jump and volume values.
            UpdateViewerState();
            return ProcedureViewerSetup;
        }

        /// <summary>
        /// The stored panel visibility and volume are applied on every client. Only the master
        /// client requests the initial Play transition, and only when the stored setup says the
        /// procedure was started.
        /// </summary>
        private void ApplyStoredViewerStates()
        {
            _procedurePlayer.State.PanelVisible.Set(ProcedureViewerSetup.PanelVisible, false);
            _procedurePlayer.State.Volume.Set(ProcedureViewerSetup.Volume, false);
            
            if(!PhotonNetwork.IsMasterClient)
            {
                return;
            }

            if (ProcedureViewerSetup.Started)
            {
                _procedurePlayer.RequestInitialPlayState(ProcedureTransitionType.Play);
            }
        }

        /// <summary>
        /// Unsubscribes itself for good once this client is not master, the space is not an AR
        /// space, or it has already realigned. While it stays subscribed and alignment turns
        /// Disabled, it asks the network sync to repeat all speech.
        /// </summary>
        void OnAlignmentStateChange()
        {
            var contentSpace = ContentSpaceManager.Instance.ActiveContentSpace;
            if (contentSpace == null)
            {
                return;
            }

            if (!PhotonNetwork.IsMasterClient || !contentSpace.IsARSpace || contentSpace.ReAligned)
            {
                SynergyStateManager.Unsubscribe(this, OnAlignmentStateChange);
                return;
            }

            if (_alignmentState.AlignmentState.Value == AnchorAlignmentState.EAlignmentState.Disabled && this._networkSync != null)
            {
                this._networkSync.RequestAllRepeatSpeak();
            }
        }

        /// <summary>
        /// Does nothing until a player state exists and has been set up at least once, so default
        /// values never overwrite a stored setup.
        /// </summary>
        void UpdateViewerState()
        {
            var procedurePlayerState = GetProcedurePlayer()?.State;
            if (procedurePlayerState == null)
            {
                return;
            }

            if (!procedurePlayerState.SetupOnce.Value)
            {
                return;
            }

            // In edit mode the stored Started flag is left untouched, so editing does not change
            // whether viewers start playing on load.
            if (_procedureManagerState.ProcedureMode.Value != ProcedureManagerState.Mode.Edit)
            {
                ProcedureViewerSetup.Started = procedurePlayerState.Mode.Value == ProcedurePlayerMode.STARTED;
            }
            ProcedureViewerSetup.PanelVisible = procedurePlayerState.PanelVisible.Value;
            ProcedureViewerSetup.Language = procedurePlayerState.ActiveLanguage.Value;
            ProcedureViewerSetup.GuidanceEnabled = procedurePlayerState.GuidanceEnabled.Value;
            ProcedureViewerSetup.JumpEnabled = procedurePlayerState.JumpEnabled.Value;
            ProcedureViewerSetup.Volume = procedurePlayerState.Volume.Value;
        }

        public override void RequestSetToggleLock(bool locked)
        {
            // Relies on Setup having created _networkSync.
            _networkSync.RequestSetToggleLock(locked);
        }

        /// <summary>
        /// The order matters. Base setup runs first, then the old setup format is converted, the
        /// sync component is ensured, viewer state and paths are created, the player is initialised
        /// with the sync, the sync with the player, and finally the UI with the player's State.
        /// </summary>
        public override void Setup(Transform contentParent, BelvoTo.ContentSystem.Viewers.IContentViewer viewerRoot, ContentSetup contentSetup, out BelvoTo.InternalBackend.SynergyHttpError setupError)
        {
            base.Setup(contentParent, viewerRoot, contentSetup, out setupError);

            _procedureManagerState = SynergyStateManager.GetSingleton<ProcedureManagerState>();

            _viewerRoot.GetComponent<ObjectManipulator>().IsNearGrabAllowed = false;

            // Only the exact GenericJsonSetup type is converted. It is serialized to JSON and read
            // back as a ProcedureViewerSetup, so its stored values carry into the new type.
            if (_viewerRoot.ContentViewerSetup?.GetType() == typeof(GenericJsonSetup))
            {
                Debug.Log("[ProcedureViewer] Migrating procedure viewer from old format to new format...");
                string json = JsonHelper.ToJson(_viewerRoot.ContentViewerSetup, false, TypeNameHandling.Auto, NullValueHandling.Include);
                
                _viewerRoot.ContentViewerSetup = JsonHelper.FromJson(json, typeof(ProcedureViewerSetup), ContentSpaceSetup.RestrictedJsonTypes) as ContentViewerSetup;
            }

            // Added once. A repeated Setup call reuses the existing component instead of adding a
            // second one.
            if (_networkSync == null)
            {
                _networkSync = _viewerRoot.gameObject.AddComponent<ProcedureNetworkSync>();
            }

            State = new ProcedureViewerState(this);
            UpdatePaths();

            _procedurePlayer = GetComponent<ProcedurePlayer>();
            _procedurePlayer.Init(this, _networkSync);

            _procedureUI = GetComponentInChildren<ProcedureUI>();

            _networkSync.Init(_procedurePlayer);
            _procedureUI.Init(this, _procedurePlayer.State, _networkSync);

            _viewerRoot.GetComponent<ObjectManipulatorOverride>().ShowNearGrabLockPopup = false;

            _viewerRoot.OnLockChanged += OnLockChanged;

        }

        /// <summary>
        /// Forwards the change to the network sync and hides the bounds UI while locked. Before
        /// ContentLoaded has found the content menu, only the sync is told.
        /// </summary>
        private void OnLockChanged(bool locked)
        {
            _networkSync.SendLockChangeIfMaster(locked);

            if (_contentMenu != null)
            {
                _contentMenu.SetForceHideBoundsUI(locked);
            }
        }

        public override bool Is3DViewer()
        {
            return true;
        }

        /// <summary>
        /// The base class is unpacked first, then the same JSON string is turned into the procedure
        /// that ContentLoaded later checks.
        /// </summary>
        protected override async Task UnpackJson(string jsonStr)
        {
            Debug.Log("ProcedureViewer UnpackJson");
            await base.UnpackJson(jsonStr);

            _loadedProcedure = Procedure.DeserializeProcedure(jsonStr);
            Debug.Log("Loaded Procedure");
        }

        /// <summary>
        /// Two early failures, a missing procedure (PartialContent) and a failed version check
        /// (UpgradeRequired), both set the player to ERROR and release reserved memory. If the
        /// manager opens the procedure as an editor or returns an error, the result is (true,
        /// thatError) and the player is not set up here.
        /// </summary>
        protected override async Task<(bool, BelvoTo.InternalBackend.SynergyHttpError)> ContentLoaded()
        {
            var loadingSystem = CommonSetupScript.StaticReference.ContentSpaceManager.Loader;

            // Reset for each load, so the popup can show again for newly loaded content.
            _didCheckProcedureVersion = false;
            Debug.Log("ProcedureViewer ContentLoaded");
            await base.ContentLoaded();

            if (_loadedProcedure == null)
            {
                _procedurePlayer.State.Mode.Set(ProcedurePlayerMode.ERROR);
                loadingSystem.ReleaseReservedMemory(this);
                return (false, new BelvoTo.InternalBackend.SynergyHttpError(System.Net.HttpStatusCode.PartialContent, "No procedure deserialized", true));
            }

            var versionCheckSuccess = CheckVersion(out string versionCheckMessage);
            if (!versionCheckSuccess)
            {
                _procedurePlayer.State.Mode.Set(ProcedurePlayerMode.ERROR);
                loadingSystem.ReleaseReservedMemory(this);
                return (false, new BelvoTo.InternalBackend.SynergyHttpError(BelvoTo.InternalBackend.Analytics.SynergyErrorStatus.UpgradeRequired, versionCheckMessage, true));
            }

            _contentMenu = _viewerRoot.UIRoot.GetComponentInChildren<ContentEditMenu>();
            _contentMenu.SetForceHideBoundsUI(_viewerRoot.IsLocked);
            new BelvoTo.InternalBackend.Analytics.CustomAnalyticsEvent("Procedure Loaded", new Dictionary<string, object>());

            Debug.Log("ProcedureViewer wait for loadedprocedure");
            var asEditorResult = await _procedureManagerState.ProcedureManager.LoadedProcedure(this);

            // UpdatePaths does nothing outside edit mode. If the mode is Edit by this point, the
            // editor file path is filled in here.
            UpdatePaths();

            if (asEditorResult.Item1 || asEditorResult.Item2 != null)
            {
                Debug.Log("ProcedureViewer will load as editor " + (asEditorResult.Item1) + "" + (asEditorResult.Item2?.ToString() ?? "NULL"));
                return (true, asEditorResult.Item2);
            }

            bool success = true;
            BelvoTo.InternalBackend.SynergyHttpError err = null;

            Debug.Log("ProcedureViewer ContentLoaded wait for player lock");
            // GetLock returns a cancellation source or null. With null, setup is skipped and the
            // method returns (true, null).
            var finishQuicklySource = await _procedurePlayer.GetLock(true);
            Debug.Log("ProcedureViewer got player lock");

            if (finishQuicklySource != null)
            {
                try
                {
                    // No previous step is passed, so SetupAsync ends by applying the stored viewer
                    // states rather than jumping to a step.
                    err = await SetupAsync(_loadedProcedure, null, finishQuicklySource, false);

                    if (err != null)
                    {
                        success = false;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    success = false;
                    err = new BelvoTo.InternalBackend.SynergyHttpError(System.Net.HttpStatusCode.PartialContent, ex.Message, true);
                }
                finally
                {
                    // The lock is always freed, even when setup throws. An exception is logged
                    // and reported as a failure.
                    await _procedurePlayer.FreeLock(finishQuicklySource);
                    Debug.Log("ProcedureViewer Freed lock");
                }
            }

            return (success, err);
        }

        /// <summary>
        /// Runs at most once per load, and only when a procedure with a MeltaTroVersion exists.
        /// Outside edit mode the popup gets an Ok button with no action plus "Exit training". In
        /// edit mode the editor is told the load failed and only "Exit" is offered. Both exit
        /// buttons close the world immediately.
        /// </summary>
        void ShowIncompatibleVersionPopup()
        {
            if (_didCheckProcedureVersion)
            {
                return;
            }

            if (_loadedProcedure == null)
            {
                return;
            }

            if (_loadedProcedure?.MeltaTroVersion == null)
            {
                return;
            }

            _didCheckProcedureVersion = true;

            bool isEditMode = _managerState != null && _managerState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit;

            var versionCheckSuccess = CheckVersion(out string versionCheckMessage, isEditMode ? "procedure" : "training");
            if (versionCheckSuccess)
            {
                return;
            }

            if (isEditMode)
            {
                CommonSetupScript.StaticReference.ProcedureEditor.ProcedureFailedLoad();
            }

            string exitText = isEditMode ? "Exit" : "Exit training";
            List<PopupButton> buttons = new List<PopupButton>
            {
            };


            if (!isEditMode)
            {
                buttons.Add(new PopupButton("Ok", null, StylableButton.ColorTheme.DenyRequest));
            }


            buttons.Add(new PopupButton(exitText, (() =>
               {
                   CommonSetupScript.StaticReference.InWorldSettingsUI.CloseAndExitImmediately();
               }), StylableButton.ColorTheme.DenyRequest));

            RequestPopupSettings popupSettings = new RequestPopupSettings
            {
                Header = "Incompatible version",
                Message = versionCheckMessage,
                MessageType = PopupManager.MessageType.Error,
                Buttons = buttons,
            };

            PopupManager.Instance.CallRequestPopup(popupSettings);
        }

        /// <summary>
        /// procedureVersion is the first app version that supports the procedure's internal format
        /// count. It fails when that is unknown, or when the procedure is newer than the app and
        /// the app is below the minimum live version. Example: app 2.3, procedure 2.5, minimum 2.4
        /// gives the update message. It also fails when the procedure is newer than both the app
        /// and the maximum live version. Example: app 2.5, procedure 2.6, maximum 2.5 gives the
        /// incompatible message.
        /// </summary>
        bool CheckVersion(out string message, string procedureTerminology = "procedure")
        {
            message = null;

            int[] procedureVersion = ProcedureVersioningUtils.GetFirstVersionForInternalTarget(_loadedProcedure.InternalFormatCount);

            int[] synergyVersion = ApplicationInformationUtility.Instance.GetVersionArray();

            // Without a version response both limits fall back to the app's own version. The first
            // rule can then only fail on an unknown version, and the second fails whenever the
            // procedure is newer than the app.
            string minLiveVersion = _userState.VersionResponse?.Value?.minimumLiveVersion ?? ApplicationInformationUtility.Instance.VersionString;
            string maxLiveVersion = _userState.VersionResponse?.Value?.maximumLiveVersion ?? ApplicationInformationUtility.Instance.VersionString;

            if (procedureVersion == null || (ApplicationInformationUtility.VersionCompare(procedureVersion, synergyVersion) > 0
                && ApplicationInformationUtility.VersionCompare(synergyVersion, minLiveVersion) < 0))
            {
                message = "This " + procedureTerminology + " was made for a newer version of MeltaTro. Please update MeltaTro to newest version.";
                return false;
            }

            if (ApplicationInformationUtility.VersionCompare(procedureVersion, synergyVersion) > 0 && ApplicationInformationUtility.VersionCompare(procedureVersion, maxLiveVersion) > 0)
            {
                message = "This " + procedureTerminology + " was made with an incompatible version of MeltaTro.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shown only while a content space is active and the loading box is not enabled, so the
        /// popup does not appear behind the loading screen.
        /// </summary>
        private void OnContentSpaceActivated()
        {
            if (ContentSpaceManager.Instance.ActiveContentSpace == null || _userState.UserLoadingBoxState.Value == SynergyUserState.LoadingBoxState.Enabled)
            {
                return;
            }

            ShowIncompatibleVersionPopup();
        }

        void CancelLoading(ContentSpace space)
        {
            // Does nothing when no setup is running, because the token is null then.
            _loadingCancellationToken?.Cancel();
        }

        /// <summary>
        /// Sets the title only when it is not blank, then runs the player's setup. A reported
        /// failure or a cancellation puts the player into ERROR; any other exception reaches the
        /// caller. It then sets the bounds and either jumps back to the encoded previous step or
        /// applies the stored viewer states. The result is the player's error, which is null after
        /// a cancellation.
        /// </summary>
        async private Task<BelvoTo.InternalBackend.SynergyHttpError> SetupAsync(Procedure procedure, string previousEncoded, CancellationTokenSource finishQuicklySource, bool editMode)
        {
            Debug.Log("ProcedureViewer SetupAsync");

            BelvoTo.InternalBackend.SynergyHttpError error = null;

            _loadingCancellationToken = new CancellationTokenSource();


            if(!string.IsNullOrWhiteSpace(procedure.Title))
            {
                _text.text = procedure.Title;
            }


            // Keeps ActiveProcedureInSpace in step with the player's mode changes.
            SynergyStateManager.Subscribe(this, OnProcedureModeChanged, _procedurePlayer.State.Mode);

            try
            {
                var (success, err) = await _procedurePlayer.SetupAsync(procedure, State, _loadingCancellationToken.Token, editMode);
                error = err;
                if (!success)
                {
                    Debug.LogError("Failed to setup procedure " + (error?.ErrorText ?? "UnknownError"));
                    _procedurePlayer.State.Mode.Set(ProcedurePlayerMode.ERROR);
                }
            }
            catch (OperationCanceledException ex)
            {
                Debug.LogError("SetupAsync exception " + ex);
                _procedurePlayer.State.Mode.Set(ProcedurePlayerMode.ERROR);
            }

            // From here on, CancelLoading has nothing left to cancel.
            _loadingCancellationToken = null;


            // PlacementBounds takes precedence, and AutoBounds is used only when no placement
            // bounds are set.
            SetBounds(procedure.PlacementBounds ?? procedure.AutoBounds, procedure.FreeBoundsPlacement);

            if (previousEncoded != null)
            {
                await _procedurePlayer.ProgressTo(previousEncoded, finishQuicklySource.Token, _viewerRoot.IsLocked);
            }
            else
            {
                ApplyStoredViewerStates();
            }

            return error;
        }

        private void OnProcedureModeChanged()
        {
            // Recomputed over the whole space each time, not just for this viewer.
            _procedureActiveState.ActiveProcedureInSpace.Set(ProcedureViewerUtil.HasActiveProcedureInSpace());
        }

        /// <summary>
        /// Falls back to the file name for a null or empty title. A whitespace-only title is still
        /// shown, unlike in SetupAsync.
        /// </summary>
        public void SetTitle(Procedure procedure)
        {
            if (!string.IsNullOrEmpty(procedure.Title))
            {
                _text.text = procedure.Title;
                return;
            }

            _text.text = _fileName;
        }

        /// <summary>
        /// A null bounds leaves the override as it is. With free placement the stored center is
        /// kept. Otherwise the box is centred horizontally with its bottom at the origin: a height
        /// of 2 gives a center y of 1, so the box spans 0 to 2.
        /// </summary>
        void SetBounds(Bounds? bounds, bool freeBounds)
        {
            if (_viewerRoot == null)
            {
                return;
            }

            if (_boundsOverride == null)
            {
                _boundsOverride = _viewerRoot.GetComponent<BoundsControlOverride>();
            }

            if (bounds == null)
            {
                return;
            }

            if (freeBounds)
            {
                _boundsOverride.BoundsOverride.center = bounds.Value.center;
            }
            else
            {
                _boundsOverride.BoundsOverride.center = new Vector3(0, bounds.Value.size.y * 0.5f, 0);
            }

            _boundsOverride.BoundsOverride.size = bounds.Value.size;
        }

        /// <summary>
        /// Refreshes the bounds override as a side effect. The size comes from the placement
        /// bounds, then the auto bounds, and is Vector3.one when neither exists, for example before
        /// a procedure is loaded.
        /// </summary>
        public override Vector3 GetContentSize()
        {
            var procedure = GetProcedure();
            SetBounds(procedure?.PlacementBounds ?? procedure?.AutoBounds, procedure?.FreeBoundsPlacement ?? false);

            return procedure?.PlacementBounds?.size ?? procedure?.AutoBounds?.size ?? Vector3.one;
        }

        public string GetFileName()
        {
            return _fileInfo.originalFileName;
        }

        /// <summary>
        /// Under the player lock, it records the current step in encoded form, clears the player,
        /// sets up the new procedure in edit mode, returns to that step, and then saves to the
        /// local file. Without a lock it returns null and changes nothing. Exceptions are logged
        /// and returned as a PartialContent error.
        /// </summary>
        public async Task<BelvoTo.InternalBackend.SynergyHttpError> ChangeProcedureContent(Procedure newProcedure)
        {
            Debug.Log("ChangeProcedureContent");
            BelvoTo.InternalBackend.SynergyHttpError err = null;

            var finishQuicklySource = await _procedurePlayer.GetLock(true);
            if (finishQuicklySource != null)
            {
                Debug.Log("Got lock for changing content");
                try
                {
                    var previousEncoded = _procedurePlayer.GetPreviousStepEncoded();
                    Debug.Log("Previousencoded " + previousEncoded);
                    _procedurePlayer.ClearProcedure();

                    err = await SetupAsync(newProcedure, previousEncoded, finishQuicklySource, true);
                    await _procedureManagerState.ProcedureManager.SaveToLocalFile(false);

                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    err = new BelvoTo.InternalBackend.SynergyHttpError(System.Net.HttpStatusCode.PartialContent, ex.Message, true);
                }
                finally
                {
                    await _procedurePlayer.FreeLock(finishQuicklySource);
                    Debug.Log("ChangeProcedureContent Freed lock");
                }
            }

            return err;
        }

        public byte[] SerializeFile()
        {
            // Serializes whatever procedure the player currently holds.
            return ProcedureFileUtils.SerializeFileProcedure(GetProcedure());
        }

        public async Task<bool> UploadLanguageFile(string languageCode, string tempFilePath, Action<UploadStatus, float> progress = null)
        {
            // Language files are addressed by the procedure ID together with its short name.
            return await ProcedureFileUtils.UploadLanguageFile(languageCode, tempFilePath, State.ProcedureID, State.ProcedureShortName.Value, progress);
        }

        public async Task<(string, BelvoTo.InternalBackend.SynergyHttpError)> DownloadLanguageFile(string languageCode)
        {
            // The read-only-shared flag comes from the backend reference and is false when that
            // reference is missing.
            return await ProcedureFileUtils.DownloadLanguageFile(languageCode, State.ProcedureID, State.ProcedureShortName.Value, State.BackendReference?.Value?.sharedReadOnlyFile ?? false);
        }

        /// <summary>
        /// Returns unless the viewer was loaded from disk or the preferences say the last edit came
        /// from disk. The write time is read under the semaphore, and a missing file leaves it at
        /// default, which is never newer. The early return in the inner catch still passes through
        /// the outer finally, so _checkRunning is always cleared.
        /// </summary>
        public async Task CheckForChanges(System.Threading.SemaphoreSlim updateLock, bool quietCheck = false)
        {
            if (_checkRunning)
                return;

            _checkRunning = true;

            if (!State.IsLoadedFromDisk.Value && !ProcedureManager.GetPrefsLastEditIsDisk())
            {
                _checkRunning = false;
                return;
            }

            try
            {
                UpdatePaths();

                var filePath = State.EditorProcedureFilePath.Value;
                if (filePath != null)
                {
                    await updateLock.WaitAsync();
                    DateTime writeTime = default;
                    try
                    {
                        if (File.Exists(filePath))
                        {
                            writeTime = File.GetLastWriteTime(filePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError($"[{nameof(ProcedureViewerState)}] Failed to get last write time for Procedure: {ex}");
                        return;
                    }
                    finally
                    {
                        updateLock.Release();
                    }

                    // The semaphore has already been released here, so it is free when
                    // LoadNewVersionFromDisk waits on it.
                    if (writeTime > _lastWriteTime)
                    {
                        Debug.Log($"LastWriteTime {_lastWriteTime} changed to NEWER {writeTime} full {writeTime.ToLongTimeString()}");
                        _lastWriteTime = writeTime;
                        await LoadNewVersionFromDisk(updateLock);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"[{nameof(ProcedureViewerState)}] Failed to check for changes on Procedure: {ex}");
            }
            finally
            {
                _checkRunning = false;
            }
        }

        /// <summary>
        /// Loads the editor file under the semaphore. A missing path or file returns (false, null),
        /// and a load error returns (false, error). On success it stores the new write time and
        /// marks disk as the edit source. The procedure is handed to the manager only after the
        /// semaphore is released. After a logged exception, the method still reaches that call and
        /// returns (true, null).
        /// </summary>
        public async Task<(bool, BelvoTo.InternalBackend.SynergyHttpError)> LoadNewVersionFromDisk(System.Threading.SemaphoreSlim updateLock)
        {
            Procedure newProcedure = null;
            DateTime newLastWriteTime = default;
            await updateLock.WaitAsync();
            try
            {
                Debug.Log("LoadNewVersionFromDisk " + (this.State.EditorProcedureFilePath.Value ?? "NULL"));
                if (State.EditorProcedureFilePath.Value != null && File.Exists(State.EditorProcedureFilePath.Value))
                {
                    Debug.Log("File exists");
                    var filePath = State.EditorProcedureFilePath.Value;
                    (Procedure, BelvoTo.InternalBackend.SynergyHttpError, DateTime) result = await ProcedureFileUtils.LoadProcedure(filePath);
                    newProcedure = result.Item1;
                    var error = result.Item2;
                    newLastWriteTime = result.Item3;
                    if (error != null)
                    {
                        Debug.LogError("Could not load new version of " + filePath);
                        return (false, error);
                    }
                    Debug.Log($"LastWriteTime {_lastWriteTime} changed to {newLastWriteTime}");
                    _lastWriteTime = newLastWriteTime;

                    State.IsLoadedFromDisk.Set(true);
                    ProcedureManager.SetPrefsLastEditIsDisk(true);
                }
                else
                {
                    return (false, null);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            finally
            {
                updateLock.Release();
            }
            _procedureManagerState.ProcedureManager.PossiblyLoadChangedProcedure(newProcedure);
            return (true, null);
        }

        /// <summary>
        /// Creates the folder if needed. When content metadata is Ready, it generates metadata and
        /// copies its memory usage into both the initial and the peak estimates. The save callback
        /// stores the file's write time, so a later CheckForChanges reloads only for a file written
        /// after this save. Metadata is published only after a successful save.
        /// </summary>
        public async Task<(bool, BelvoTo.InternalBackend.SynergyHttpError)> SaveToDisk(System.Threading.SemaphoreSlim updateLock)
        {
            Debug.Log($"LastWriteTime SaveToDisk {_lastWriteTime}");

            bool success = false;
            BelvoTo.InternalBackend.SynergyHttpError err = null;
            ProcedureMetadata procedureMetadata = null;
  
            await updateLock.WaitAsync();
            try
            {
                if (State.EditorProcedureFolder.Value != null && State.EditorProcedureFilePath.Value != null)
                {
                    if (!Directory.Exists(State.EditorProcedureFolder.Value))
                    {
                        Directory.CreateDirectory(State.EditorProcedureFolder.Value);
                    }


                    var procedure = GetProcedure();

                    if (_procedureManagerState.ProcedureContentMetadataState.Value == ProcedureManagerState.EProcedureContentMetadataState.Ready)
                    {
                        procedureMetadata = await Analyzer.ProcedureMetadataGenerator.CreateMetadata(procedure, _procedurePlayer);
                        if (procedureMetadata != null)
                        {
                            procedure.MemoryUsageInitial = procedure.MemoryUsagePeak = procedureMetadata.MemoryUsage;
                            procedure.HasIndividualMemoryEstimates = true;
                        }
                    }

                    var result = await ProcedureFileUtils.SaveProcedureAsync(
                        procedure,
                        procedureMetadata,
                        State.EditorProcedureFilePath.Value,
                        onFinished: t =>
                        {
                            Debug.Log($"LastWriteTime {_lastWriteTime} changed to {t}");
                            _lastWriteTime = t;
                        });
                    success = result.Item1;
                    err = result.Item2;
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            finally
            {
                updateLock.Release();
            }

            if(success && procedureMetadata != null)
            {
                _procedureManagerState.ProcedureMetadata.Set(procedureMetadata);
            }

            return (success, err);
        }

        /// <summary>
        /// Acts only in edit mode and only while no file path has been set yet. The path is the
        /// short name plus ".sxrp" inside the last edit folder taken from the preferences. If that
        /// file does not exist, both the folder and the path become null. Both values are set
        /// inside one CallbackAsOne call, so they change together.
        /// </summary>
        public void UpdatePaths()
        {
            //only valid for edit mode
            if (_procedureManagerState.ProcedureMode.Value != ProcedureManagerState.Mode.Edit || !string.IsNullOrEmpty(State.EditorProcedureFilePath.Value))
                return;

            string filename = State.ProcedureShortName.Value + ".sxrp";
            string procedureFolder = ProcedureManager.GetPrefsLastEditPath();
            string procedureFilePath = Path.Combine(procedureFolder, filename);
            if (!File.Exists(procedureFilePath))
            {
                Debug.LogError("Could not find " + procedureFilePath);
                procedureFolder = null;
                procedureFilePath = null;
            }
            
            Debug.Log("Setting EditorProcedureFilePath to " + (procedureFilePath ?? "NULL"));

            SynergyStateManager.CallbackAsOne(() =>{
            State.EditorProcedureFolder.Set(procedureFolder);
            State.EditorProcedureFilePath.Set(procedureFilePath);
            });
        }

        public byte[] GetProcedureThumbnailFromDisk()
        {
            // Reads the thumbnail from the current editor file path, which is null outside edit
            // mode or when the file was not found.
            return ProcedureFileUtils.GetProcedureThumbnailFromDisk(State.EditorProcedureFilePath.Value);

        }
    }
}
