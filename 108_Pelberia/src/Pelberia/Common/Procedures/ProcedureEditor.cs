/*
 * Runs the procedure editing session. It watches shared state for the edit mode, the current
 * procedure viewer and the content space load state, opens the editor once the live player reaches
 * detailed preview, and tears the session down on exit or failure. Edits go through a JSON editor
 * manager whose undo events bump a counter and a timestamp, and Update turns these into delayed
 * local saves. Window layouts are stored per WindowSetupMode and reapplied by moving the live
 * player to a stored state target. Scene clicks are raycast and mapped back to trackers in the
 * hierarchy windows, while publishing, version upgrades, content reports and speech import or
 * export run through popups.
 */
using Synergy.SynergyAppState;
using Synergy.StateManager;
using UnityEngine;
using Pelberia.Common.UI;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;
using Synergy.CsharpUtil.AsyncHelpers;
using Synergy.Modules.PopupSystem;
using BelvoTo.ContentSystem;
using BelvoTo.Utilities;
using BelvoTo.InternalBackend;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Common.PerformanceReport;
using System;
using System.IO;
using Common.CVI;
using Pelberia.Common.VoiceGuidance;
using Common.Procedures;
using BelvoTo.InternalBackend.Analytics;
using SynergyXR.Util;
using Modules.BackendConnection.FileUpload;
using SynergyXR.ContentProcessingModule.Analyzer;
using SynergyXR.ContentProcessingModule.Util;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Validation;
using Pelberia.Common.Setup;
using Pelberia.Common.Procedures.Analyzer;
using Pelberia.Logger;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Needs ProcedureModelImport, JsonEditorManager and ProcedureEditViewSync on the same
    /// GameObject, because Awake fetches them with GetComponent and uses them without null checks.
    /// </summary>
    public class ProcedureEditor : MonoBehaviour
    {
        [SerializeField] private RectTransform _mainCanvasHolder;
        [SerializeField] private RectTransform _leftSideArea;
        public RectTransform LeftArea => _leftSideArea;
        [SerializeField] private ProcedureEditDock _dock;
        public ProcedureEditDock Dock => _dock;

        [Header("Window Placement")]
        [SerializeField] private float _windowTopMargin = 60f;
        /// <summary>
        /// Used as the bottom edge for the main window and as the base of SecondaryWindowBottom.
        /// </summary>
        [SerializeField] private float _mainWindowBottomMargin = 200f;
        [SerializeField] private float _secondaryWindowBottomMargin = 2000f;

        [SerializeField] private MainJsonWindow _mainWindowPrefab;
        [SerializeField] private TopHierarchyWindow _topHierachyPrefab;
        [SerializeField] private JsonWindow _hierarchyWindowPrefab;
        [SerializeField] private ThumbnailCreator _thumbnailCreator;

        [SerializeField] private SpriteDictionary _spriteDictionary;

        [Header("Content Configuration")]
        [SerializeField] private ModelPhotoBoothController _contentPhotoBooth;
        [SerializeField] private JsonWindow _contentHierarchyWindowPrefab;
        [SerializeField] private GameObject _contentImportIssuePopup;
        [SerializeField] private ProcedureAnimController _animControl;
        [SerializeField] private ColliderRenderer _highlightColliderRenderer;
        /// <summary>
        /// Null when no collider renderer is assigned, thanks to the null-conditional access.
        /// </summary>
        public List<Collider> HighlightedColliders => _highlightColliderRenderer?.HandpickedColliders;

        [Header("Physical Space Setup")]
        [SerializeField] private PhysicalSpaceHolder _physicalSpacePrefab;

        private ProcedureModelImport _modelImport;
        public ProcedureModelImport ModelImport => _modelImport;
        private ProcedureManagerState _managerState;
        public ProcedureManagerState ManagerState => _managerState;
        private JsonEditorManager _jsonEditorManager;
        public JsonEditorManager WindowManager => _jsonEditorManager;
        public ThumbnailCreator ThumbnailCreator => _thumbnailCreator;
        private ProcedureEditViewSync _viewSync;

        public bool ProcedureOpened { get; set; }

        public bool ToggleExpandOnClick;

        public event System.Action OnEditorLoading;
        public event System.Action OnEditorLoaded;
        public event System.Action OnEditorClosed;
        public event System.Action OnEditorFailedLoad;

        private SynergyPopup _overwriteRequestPopup;

        private Procedure _procedure;
        private Procedure _liveProcedure;
        private ProcedurePlayer _livePlayer;
        public ProcedurePlayer CurrentLivePlayer => _livePlayer;
        public ModelPhotoBoothController ContentPhotoBooth => _contentPhotoBooth;
        private ProcedureManager _procedureManager;
        private ContentSpaceManagerState _contentSpaceState;
        private SynergyUserState _userState;
        private bool _wasHoveringGizmo;

        /// <summary>
        /// Seconds from Time.timeSinceLevelLoadAsDouble at the last recorded or suppressed action.
        /// CheckForDelayedSave measures the quiet period from here.
        /// </summary>
        private double _lastActionTime;
        /// <summary>
        /// Number of undo-driven actions since the last save. SaveCallback resets it to zero, and
        /// CheckForDelayedSave only saves while it is positive.
        /// </summary>
        private int _unsavedActionsWaiting;
        /// <summary>
        /// Quiet period in seconds after the last action before an autosave starts.
        /// </summary>
        private const float _timeToWaitBeforeSaving = 5f;
        /// <summary>
        /// The backlog limit: a save starts without waiting for quiet time once more than this many
        /// actions are pending, so the 11th action triggers it.
        /// </summary>
        private const int _maxUnsavedActionsWaiting = 10;
        /// <summary>
        /// Set for the whole of SaveCallback so that Update does not start a second save while one
        /// is awaiting the local file write.
        /// </summary>
        private bool _savingInProgress;
        public JsonSearchField SearchField => _dock.SearchField;


        private SynergyPopup _publishProgressPopup;

        private SynergyPopup _loadingProgressPopup;
        /// <summary>
        /// Example: a dock TotalHeight of 80 with the default margin of 60 gives a window top of 80
        /// + 120 = 200.
        /// </summary>
        public float WindowTop => _dock.TotalHeight + _windowTopMargin * 2;
        public float WindowBottom => _mainWindowBottomMargin;
        public float MainWindowBottom => _mainWindowBottomMargin;
        /// <summary>
        /// Places secondary windows halfway into the space left between top and bottom. Example:
        /// layout height 1000, WindowTop 200, WindowBottom 200 and margin 10 give 200 + 10 + (1000
        /// - 200 - 200 - 10) / 2 = 505.
        /// </summary>
        public float SecondaryWindowBottom => WindowBottom + _jsonEditorManager.VerticalWindowMargin + (_jsonEditorManager.GetLayoutRect().height - WindowTop - WindowBottom - _jsonEditorManager.VerticalWindowMargin) / 2;

        /// <summary>
        /// Null until the editor manager is assigned in Awake, so callers during startup must
        /// handle a null stack.
        /// </summary>
        public UndoStack UndoStack => _jsonEditorManager != null ? _jsonEditorManager.Undo : null;

        /// <summary>
        /// Private backing delegate so that RefreshWindowSetup can raise the event while outside
        /// code can only add or remove handlers.
        /// </summary>
        private event System.Action _onWindowModeChanged;
        public event System.Action OnWindowModeChanged
        {
            add { _onWindowModeChanged += value; }
            remove { _onWindowModeChanged -= value; }
        }

        /// <summary>
        /// Remembers transforms and components picked by earlier clicks so that repeated clicks on
        /// the same spot drill one level deeper. It is cleared whenever a click is rejected or hits
        /// nothing.
        /// </summary>
        private readonly HashSet<Component> _previouslySelectedComponents = new HashSet<Component>();

        /// <summary>
        /// Holds one WindowSetup per mode. ResetEditor rebuilds it from _initialWindowSetups, and
        /// SetWindowMode stores the outgoing setup here before switching.
        /// </summary>
        private Dictionary<WindowSetupMode, WindowSetup> _modeDict = new Dictionary<WindowSetupMode,WindowSetup>();
        [SerializeField] private List<WindowSetup> _initialWindowSetups = new List<WindowSetup>();
        /// <summary>
        /// Starts as a blank setup. SetWindowMode compares its Mode against the requested one, and
        /// the inspector methods write their root and frame into it so they can be restored later.
        /// </summary>
        [HideInInspector] public WindowSetup CurrentWindowSetup = new WindowSetup();

        private AsyncActorBlocker _uiBlocker = new AsyncActorBlocker();
        public AsyncActorBlocker SaveBlocker => _managerState.ProcedureManager.LocalSaveBlocker;
        public AsyncActorBlocker UIBlocker => _uiBlocker;

        /// <summary>
        /// Separate subscription owner so that OnDoneLoadingProcedure can drop just this
        /// subscription with ClearAllSubscriptions without touching the ones registered on this
        /// component.
        /// </summary>
        object _editOpenSub = new object();
        /// <summary>
        /// Async void: everything before the first await runs synchronously during Awake. State
        /// subscriptions and the disk-change handler only attach after all three state singletons
        /// have resolved.
        /// </summary>
        private async void Awake()
        {
            SpriteDictionary.Active = _spriteDictionary;
            _modelImport = GetComponent<ProcedureModelImport>();
            _jsonEditorManager = GetComponent<JsonEditorManager>();
            // The editor manager is initialised before the model import and before the window
            // margins are set. WindowTop reads the dock height, so the dock must be serialized by
            // now.
            _jsonEditorManager.Init(this);
            ModelImport.Init(this);
            _jsonEditorManager.SetWindowMargins(WindowTop, WindowBottom);
            Debug.Log("JsonEditorManager assigned " + (_jsonEditorManager?.name ?? "NULL"));
            _viewSync = GetComponent<ProcedureEditViewSync>();
            Debug.Log("ProcedureEditWindow Awake");
            // From here on, Awake continues after Unity has already called OnEnable and possibly
            // Update. Members that read _managerState can therefore see null until this await
            // completes.
            _managerState = await SynergyStateManager.GetSingletonAsync<ProcedureManagerState>(this);
            SynergyUserState userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);

            _userState = userState;
            ContentSpaceManagerState contentSpaceState = await SynergyStateManager.GetSingletonAsync<ContentSpaceManagerState>(this);

            _contentSpaceState = contentSpaceState;
            _viewSync.Init(this, _jsonEditorManager);
            // The handler runs whenever the procedure mode or the edit root path changes, so it
            // switches the canvas and the window listeners in and out of edit mode.
            SynergyStateManager.Subscribe(this, OnEditorStateChanged, _managerState.ProcedureMode, _managerState.ProcedureEditRootPath);
            // Tracks both the mode and the current viewer, so a new viewer or leaving edit mode
            // re-binds the live player.
            SynergyStateManager.Subscribe(this, OnRuntimeProcedureChanged, _managerState.ProcedureMode, _managerState.CurrentIProcedureViewer);
            _procedureManager = _managerState.ProcedureManager;
            _procedureManager.OnContentHasChangedOnDisk += OnContentHasChangedOnDisk;

            // Connection loss and space unloading both funnel into OnSpaceStateChanged, which can
            // exit the open procedure.
            SynergyStateManager.Subscribe(this, OnSpaceStateChanged, _contentSpaceState.LoadState, _userState.ConnectionState);
            MonoSingleton<ContentSpaceManager>.Instance.ContentSpaceLoadFailed += ContentSpaceLoadFailed;

        }

        private void OnEnable()
        {
            // Click start records gizmo hover so that the later click handler can ignore clicks
            // that began on a gizmo.
            InputUtil.Instance.OnClick += CheckForSceneObjectClicked;
            InputUtil.Instance.OnClickStart += CheckHoveredGizmo;

            // The physical space holder follows this component's enabled state. It is only created
            // in SetupPhysicalSpace.
            if (_physicalSpaceHolder != null)
            {
                _physicalSpaceHolder.gameObject.SetActive(true);
            }
        }

        private void OnDisable()
        {
            InputUtil.Instance.OnClick -= CheckForSceneObjectClicked;
            InputUtil.Instance.OnClickStart -= CheckHoveredGizmo;

            // Closes the publish, loading and overwrite popups so none stay on screen while the
            // editor is disabled.
            CloseProgressPopups();

            if (_physicalSpaceHolder != null)
            {
                _physicalSpaceHolder.gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            // Polls the autosave rule once per frame. Undo events only record the action time and
            // count, so the save itself always starts here.
            CheckForDelayedSave();
        }

        /// <summary>
        /// Leaves the open procedure when the space is not at least Loading or the connection state
        /// is Failed or AuthFailed. When no procedure is open and the space is loading, a loading
        /// spinner is shown.
        /// </summary>
        private void OnSpaceStateChanged()
        {
            if (_contentSpaceState == null 
                || _contentSpaceState.LoadState.Value < ContentSpaceManagerState.SpaceLoadState.Loading
                || _userState == null || _userState.ConnectionState.Value == SynergyUserState.NetworkState.Failed || _userState.ConnectionState.Value == SynergyUserState.NetworkState.AuthFailed)
            {
                if (_procedure != null)
                    Exit();
            }
            // Checked after the exit branch, so a space still loading with no open procedure shows
            // the spinner. ShowLoadingPopup itself refuses a second spinner and only shows one in
            // Edit mode.
            if (_procedure == null && _contentSpaceState != null && _contentSpaceState.LoadState.Value >= ContentSpaceManagerState.SpaceLoadState.Loading)
            {
                ShowLoadingPopup(false);
            }
        }

        /// <summary>
        /// Subscribes to viewer and loading-box changes on its own owner object.
        /// OnDoneLoadingProcedure then fires on each change until the editor can start.
        /// </summary>
        private void OpenEditorWhenReady()
        {
            SynergyStateManager.Subscribe(
                _editOpenSub,
                OnDoneLoadingProcedure,
                _managerState.CurrentIProcedureViewer,
                _userState.UserLoadingBoxState);
        }

        private void OnDoneLoadingProcedure()
        {
            // Starts the editor only while the space is still in the Loading state and the manager
            // is in Edit mode. Other states leave the subscription waiting.
            if (_contentSpaceState != null
                && _contentSpaceState.LoadState.Value == ContentSpaceManagerState.SpaceLoadState.Loading
                && _managerState.ProcedureManager.State.ProcedureMode.Value == ProcedureManagerState.Mode.Edit)
            {
                if (_managerState.CurrentProcedureViewer?.State != null)
                {
                    // Clears the subscription before starting the coroutine, so later state
                    // changes cannot start DoEditProcedure a second time.
                    SynergyStateManager.ClearAllSubscriptions(_editOpenSub);
                    CoroutineRunner.StartCoroutine(DoEditProcedure());
                }
            }
        }

        /// <summary>
        /// Raises the failure event before Discard resets the mode and closes all windows, so
        /// listeners still see the failed session's state.
        /// </summary>
        public async Task ProcedureFailedLoad()
        {
            OnEditorFailedLoad?.Invoke();
            await Discard();
        }
        /// <summary>
        /// Waits two frames and then polls every frame until the live player reaches
        /// DetailedPreview. It gives up if the viewer disappears or the space drops below Loading.
        /// </summary>
        private IEnumerator DoEditProcedure()
        {
            OnEditorLoading?.Invoke();
            // RTG focus camera reset, skipped when no instance exists.
            RTG.MonoSingleton<RTG.RTFocusCamera>.Get?.Reset();

            // wait a couple of frames for everything to setup
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            ProcedureViewer viewer;
            ProcedurePlayer player;
            do
            {
                // Yields before each check so that the polling never blocks a frame.
                yield return null;
                viewer = _managerState.CurrentProcedureViewer;
                if (viewer == null || _contentSpaceState.LoadState.Value < ContentSpaceManagerState.SpaceLoadState.Loading)
                    yield break;
                player = viewer.GetProcedurePlayer();
            }
            while (player == null || player.State == null || player.State.Mode.Value < ProcedurePlayerMode.DetailedPreview);

            Debug.Log("Calling EditProcedure after initial load");
            // Not awaited. EditProcedureAndNotifyLoaded catches and logs its own exceptions, so
            // the coroutine continues at once.
            _ = EditProcedureAndNotifyLoaded();

            // Starts together with EditProcedure, without waiting for it. It waits for the
            // SaveBlocker lock, so its metadata save does not overlap other lock holders.
            CreateMissingContentMetadata();
        }

        /// <summary>
        /// Raises the loaded notification only after EditProcedure succeeds. A thrown exception is
        /// logged and the loaded event and popup close never happen.
        /// </summary>
        private async Task EditProcedureAndNotifyLoaded()
        {
            try
            {
                await EditProcedure();
                StartCoroutine(InvokeOnEditorLoaded());
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Three end-of-frame waits give the windows time to lay out before the camera stores its
        /// initial position and the loading spinner closes.
        /// </summary>
        private IEnumerator InvokeOnEditorLoaded()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            OnEditorLoaded?.Invoke();
            RTG.MonoSingleton<RTG.RTFocusCamera>.Get?.StoreInitialPos();
            RTG.MonoSingleton<RTG.RTFocusCamera>.Get?.Reset();
            CloseLoadingPopup();

            // The compatibility warning is awaited before the upgrade prompt, so the two popups
            // never appear at the same time.
            Func<Task> checkVersions = async () =>
            {
                await CheckLoadedProcedureVersion();
                await UpgradeProcedureRuntimeVersion();
            };
            var task = checkVersions();
            // Keeps the coroutine alive until both version popups and any resulting saves have
            // finished.
            yield return new WaitUntil(() => task.IsCompleted);
        }


        /// <summary>
        /// Warns when the procedure's internal format maps to no known application version, or to
        /// one newer than the running application. Example: procedure 3.2.0 against application
        /// 3.1.5 makes VersionCompare positive and shows the popup.
        /// </summary>
        async Task CheckLoadedProcedureVersion()
        {
            var procedureSynergyVersion = ProcedureVersioningUtils.GetFirstVersionForInternalTarget(_procedure.InternalFormatCount);
            var currentSynergyVersion = ApplicationInformationUtility.Instance.GetVersionArray();
            if (procedureSynergyVersion == null || ApplicationInformationUtility.VersionCompare(procedureSynergyVersion, currentSynergyVersion) > 0)
            {
                
                var popupSettings = new RequestPopupSettings
                {
                    Header = "Incompatible version",
                    Message = "This procedure was made for a newer version of SynergyXR and might not work properly. Please update SynergyXR to newest version.",
                    MessageType = PopupManager.MessageType.Warning,
                    Buttons = new List<PopupButton> {
                        new PopupButton("Ok"), 
                    }
                };
                await MonoSingleton<PopupManager>.Instance.CallRequestPopupAsync(popupSettings);
            }
        }

        /// <summary>
        /// True only when a procedure is loaded and its recorded runtime version, or the latest
        /// suggested version when none is recorded, still has newer runtime behaviour available.
        /// </summary>
        public bool IsProcedureRuntimeVersionUpgradable()
        {
            var procedure = _managerState?.CurrentProcedureViewer?.GetProcedure();
            if (procedure is null)
                return false;

            var currentSynergyVersion = ProcedureVersioningUtils.GetLatestSuggestedVersion().ToList();
            return ProcedureVersioningUtils.HasNewerRuntimeBehaviour(procedure.MeltaTroVersion ?? currentSynergyVersion);
        }

        public async Task UpgradeProcedureRuntimeVersion(bool forcePrompt = false)
        {
            // Refreshes the dock both before the check and after an upgrade, so the dock reflects
            // the current version state.
            QuickRefresh();
            if (!IsProcedureRuntimeVersionUpgradable())
                return;

            var procedure = _managerState?.CurrentProcedureViewer?.GetProcedure();
            if (procedure is null)
                return;

            var currentSynergyVersion = ProcedureVersioningUtils.GetLatestSuggestedVersion().ToList();
            // A procedure without a recorded version is treated as already on the latest suggested
            // version.
            var procedureSynergyVersion = procedure.MeltaTroVersion ?? currentSynergyVersion;

            var lastPromptedVersion = procedure.LastUpgradePromptVersion ?? new List<int>();
            // Example: last prompt at [2,3] against a current [2,4] compares below zero, so the
            // user has not yet been asked about this version. A missing record becomes an empty
            // list.
            bool promptedBefore = ApplicationInformationUtility.VersionCompare(lastPromptedVersion.ToArray(), currentSynergyVersion.ToArray()) >= 0;

            // Skips the prompt once the user has been asked about this version, unless the call
            // forces a prompt or the procedure auto-updates.
            if (!forcePrompt && promptedBefore && procedure.VersionBehaviour != Procedure.EditorVersionBehaviour.AutoUpdate)
                return;

            var upgradeMessages = ProcedureVersioningUtils.GetRuntimeBehaviourUpgradeTexts(procedureSynergyVersion);

            // Auto-updating procedures upgrade silently and then show a summary popup with a
            // revert option. Other procedures get asked first.
            bool promptUser = forcePrompt || procedure.VersionBehaviour != Procedure.EditorVersionBehaviour.AutoUpdate;
            bool showUpgradedMessage = !promptUser;
            // With no change texts, only the new version is mentioned. Otherwise each change
            // becomes a bulleted line.
            string popupMessageText = upgradeMessages.Count > 0
                ? $" The following has changed up until SynergyXR {string.Join('.', currentSynergyVersion)}:\n\n{string.Join("\n", upgradeMessages.Select(message => $"• {message}"))}"
                : $"SynergyXR {string.Join('.', currentSynergyVersion)} is now available.";

            int upgradeResult;
            if (promptUser)
            {
                var popupSettings = new RequestPopupSettings
                {
                    Header = "Upgrade procedure?",
                    Message = $"This procedure was made for SynergyXR {string.Join('.', procedureSynergyVersion)}. {popupMessageText}",
                    MessageType = PopupManager.MessageType.Warning,
                    Buttons = new List<PopupButton>
                    {
                        new PopupButton("Don't upgrade"),
                        new PopupButton("Upgrade"),
                        new PopupButton("Always upgrade", btnStyle: StylableButton.ColorTheme.You),
                    },
                    TextAlignment = TextAlignment.Left,
                    BlockingBackgroundSettings = new BlockingBackgroundSettings { DisplayBlockingBackground = true },
                };

                // The returned index follows the button order: 0 is Don't upgrade, 1 is Upgrade
                // and 2 is Always upgrade.
                upgradeResult = await MonoSingleton<PopupManager>.Instance.CallRequestPopupAsync(popupSettings);
            }
            else
            {
                // Uses the Always upgrade index, so the AutoUpdate behaviour is set again below.
                upgradeResult = 2; // Auto upgrades
            }

            // Recorded before the decision, so declining also suppresses the prompt for this
            // version on the next load.
            procedure.LastUpgradePromptVersion = new List<int>(currentSynergyVersion);

            if (upgradeResult < 1)
            {
                // Saves even when the user declines, so the prompt version recorded above is
                // written to the local file.
                await SaveCallback(true, "Please wait");
                return;
            }

            procedure.MeltaTroVersion = currentSynergyVersion;
            if (upgradeResult == 2)
            {
                // Only Always upgrade switches the behaviour. Plain Upgrade keeps the current
                // behaviour.
                procedure.VersionBehaviour = Procedure.EditorVersionBehaviour.AutoUpdate;
            }
            await SaveCallback(true, "Upgrading procedure");
            QuickRefresh();

            if (showUpgradedMessage)
            {
                popupMessageText = upgradeMessages.Count > 0
                    ? $". The following has changed:\n\n{string.Join("\n", upgradeMessages.Select(message => $"• {message}"))}"
                    : ".";

                var popupSettings = new RequestPopupSettings
                {
                    Header = "Procedure upgraded",
                    Message = $"The procedure was upgraded to SynergyXR {string.Join('.', currentSynergyVersion)}{popupMessageText}",
                    MessageType = PopupManager.MessageType.Warning,
                    Buttons = new List<PopupButton>
                    {
                        new PopupButton($"Revert to {string.Join('.', procedureSynergyVersion)}"),
                        new PopupButton("Ok"),
                    },
                    TextAlignment = TextAlignment.Left,
                    BlockingBackgroundSettings = new BlockingBackgroundSettings { DisplayBlockingBackground = true },
                };

                upgradeResult = await MonoSingleton<PopupManager>.Instance.CallRequestPopupAsync(popupSettings);

                // Index 0 is the Revert button. It restores the previous version and sets Fixed,
                // so later loads no longer auto-update.
                if (upgradeResult == 0)
                {
                    procedure.MeltaTroVersion = procedureSynergyVersion;
                    procedure.VersionBehaviour = Procedure.EditorVersionBehaviour.Fixed;
                    
                    await SaveCallback(true, "Downgrading procedure");
                }

            }
        }

        /// <summary>
        /// Async void, started from DoEditProcedure. It returns without work when the save lock
        /// cannot be obtained.
        /// </summary>
        private async void CreateMissingContentMetadata()
        {
            string savingLockId = await SaveBlocker.ActorWaitForLock(nameof(CreateMissingContentMetadata));
            if (savingLockId is null)
                return;

            try
            {

                var procedure = _managerState.CurrentProcedureViewer.GetProcedure();
                var player = _managerState.CurrentProcedureViewer.GetProcedurePlayer();

                // Clears stale metadata and marks generation as in progress. RefreshMetadata does
                // nothing until the state returns to Ready.
                _managerState.ProcedureMetadata.Set(null);

                _managerState.ProcedureContentMetadataState.Set(ProcedureManagerState.EProcedureContentMetadataState.Generating);

                // Validation constants are fetched before the generators run.
                await ContentReportUtil.GetValidationConstants();
                // Fills in missing content metadata first, then updates the memory estimates for
                // the same procedure and player.
                await ProcedureMetadataGenerator.CreateMissingMetadata(procedure, player);
                await ProcedureMetadataGenerator.UpdateContentMemoryEstimates(procedure, player);

                _managerState.ProcedureContentMetadataState.Set(ProcedureManagerState.EProcedureContentMetadataState.Ready);

                // Saves the regenerated metadata locally while this method still holds the save
                // lock.
                await _managerState.ProcedureManager.SaveToLocalFile(true);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                // Releases the lock in every case, including when a generator throws and the
                // exception is only logged.
                SaveBlocker.ActorReleaseLock(savingLockId);
            }
        }

        /// <summary>
        /// If nothing is selected after the selections are re-evaluated, all scene-side edit
        /// visuals are cleared too.
        /// </summary>
        public void RefreshEditViewSelections()
        {
            _jsonEditorManager.RefreshSelections();

            if (_jsonEditorManager.CurrentlySelectedItem == null)
            {
                _viewSync.ClearAllVisible();
            }
        }

        public async Task RefreshMetadata()
        {
            // Returns without work unless metadata generation has reached Ready, so no refresh
            // runs while metadata is missing or being generated.
            if (_managerState.ProcedureContentMetadataState != ProcedureManagerState.EProcedureContentMetadataState.Ready)
            {
                return;
            }
            var playerAEC = _managerState.CurrentProcedureViewer.GetProcedurePlayer();
            var metadata = await ProcedureMetadataGenerator.CreateMetadata(playerAEC.State.Procedure.Value, playerAEC);
            // A null result keeps the previous metadata instead of clearing it.
            if (metadata != null)
            {
                _managerState.ProcedureMetadata.Set(metadata);
            }
        }

        private void OnDestroy()
        {
            // Clears the edited object unless the application is quitting.
            HideProcedure();
            SynergyStateManager.ClearAllSubscriptions(this);
            _jsonEditorManager.OnActiveWindowsChanged -= OnActiveWindowsChanged;
            if (_procedureManager != null)
                _procedureManager.OnContentHasChangedOnDisk -= OnContentHasChangedOnDisk;
            // SafeInstance is used for the check so that a manager already torn down during
            // shutdown is not touched.
            if (MonoSingleton<ContentSpaceManager>.SafeInstance != null)
                MonoSingleton<ContentSpaceManager>.Instance.ContentSpaceLoadFailed -= ContentSpaceLoadFailed;


            _uiBlocker.Destroy();

            // The holder is parented under the content space, not under this object, so it is
            // destroyed explicitly.
            if (_physicalSpaceHolder != null)
            {
                Destroy(_physicalSpaceHolder.gameObject);
                _physicalSpaceHolder = null;
            }
        }

        /// <summary>
        /// Runs when the procedure manager reports new content on disk. It reloads immediately when
        /// there is nothing to lose; otherwise it asks the user.
        /// </summary>
        private async void OnContentHasChangedOnDisk(Procedure newProcedure,  bool inLoadingBox)
        {

            // Without an undo stack there is no edit state to protect, so the new content is
            // loaded directly.
            if (_jsonEditorManager?.Undo == null)
            {
                LoadAndDiscard(newProcedure, inLoadingBox);
                return;
            }
            bool dirty = _jsonEditorManager.Undo.IsDirty;

            // A clean stack with no history loses nothing on reload, so no prompt is shown.
            if (!dirty && !_jsonEditorManager.Undo.HasContent)
            {
                await LoadAndDiscard(newProcedure, inLoadingBox);
                return;
            }


            RequestPopupSettings settings = new RequestPopupSettings
            {
                Header = "Procedure changed on disk",
                Message = dirty ? "This procedure has unsaved changes" : "",
                MessageType = PopupManager.MessageType.Important,
                Buttons = new List<PopupButton>
                {
                    new PopupButton(dirty ? "Load\n(discard my changes)" : "Load\n(discard undo history)", () => LoadAndDiscard(newProcedure, false)),
                    new PopupButton("Ignore changes on Disk"),
                },
                BlockingBackgroundSettings = new BlockingBackgroundSettings { DisplayBlockingBackground = true },
            };

            // Marked before the user answers, so choosing Ignore needs no further bookkeeping.
            _jsonEditorManager.Undo.MarkAsDiskChangeIgnored();
            _jsonEditorManager.RequestLayout(JsonWindow.LayoutLevel.Structure);
            // Closes any earlier overwrite prompt, so only one is on screen at a time.
            CloseOverwriteRequestPopup();
            _overwriteRequestPopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(settings);
        }

        /// <summary>
        /// Swaps the viewer's content for the given procedure and then rebuilds the editor for it.
        /// The loading spinner stays open when the editor still has to wait for the player.
        /// </summary>
        private async Task LoadAndDiscard(Procedure procedure, bool inLoadingBox)
        {

            ShowLoadingPopup(inLoadingBox);

            bool closeLoadingPopup = true;

            try
            {
                // A non-null error leaves _procedure unchanged and skips all editor setup.
                var error = await _managerState.CurrentProcedureViewer.ChangeProcedureContent(procedure);

                if (_jsonEditorManager != null && error == null)
                {
                    _procedure = procedure;

                    // EditOnly builds the windows immediately. Other edit modes prepare the edited
                    // object and wait for the player to reach detailed preview.
                    if (_managerState.ProcedureEditMode.Value == ProcedureManagerState.EditMode.EditOnly)
                    {
                        await ShowProcedure();
                    }
                    else
                    {
                        await SetupNewProcedure();

                        // The spinner is handed over to InvokeOnEditorLoaded, which closes it once
                        // the editor has loaded.
                        closeLoadingPopup = false;
                        OpenEditorWhenReady();
                    }
                }
                // The finally block below still runs on this early return.
                return;
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to load " + e);
            }
            finally
            {
                if (closeLoadingPopup)
                    CloseLoadingPopup();

                // Reflects whether a procedure is held after the attempt, on success, on error and
                // on exception alike.
                ProcedureOpened = _procedure != null;
            }
        }

        /// <summary>
        /// Shows at most one spinner. It is skipped inside a loading box, while any other progress
        /// popup is showing, or outside Edit mode.
        /// </summary>
        private void ShowLoadingPopup(bool inLoadingBox)
        {
            if (_loadingProgressPopup != null)
                return;

            if (!inLoadingBox
                && !MonoSingleton<PopupManager>.Instance.IsShowingProgressPopups()
                && _managerState != null && _managerState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit)
            {
                _loadingProgressPopup = MonoSingleton<PopupManager>.Instance.CallProgressSpinner("Getting things ready");
            }
        }
        /// <summary>
        /// Safe to call when no spinner is open, and it always clears the field so the next
        /// ShowLoadingPopup can open a new spinner.
        /// </summary>
        private void CloseLoadingPopup()
        {
            if (_loadingProgressPopup != null)
                _loadingProgressPopup.ClosePopup();

            _loadingProgressPopup = null;
        }
        private void ClosePublishPopup()
        {
            if (_publishProgressPopup != null)
            {
                _publishProgressPopup.ClosePopup();
            }
            _publishProgressPopup = null;
        }

        private void CloseOverwriteRequestPopup()
        {
            if (_overwriteRequestPopup != null)
            {
                _overwriteRequestPopup.ClosePopup();
            }
            _overwriteRequestPopup = null;
        }

        /// <summary>
        /// Closes every popup this component tracks, used when the component is disabled.
        /// </summary>
        private void CloseProgressPopups()
        {
            ClosePublishPopup();
            CloseLoadingPopup();
            CloseOverwriteRequestPopup();
        }

        /// <summary>
        /// Set by SetTopLevel to the activator ID of the shown top-level root; null when no
        /// top-level window is shown.
        /// </summary>
        public string TopLevelID { get; set; }

        /// <summary>
        /// Re-binds to the current viewer's player mode. Leaving Edit mode or losing the viewer
        /// drops the live references.
        /// </summary>
        private void OnRuntimeProcedureChanged()
        {
            if (_managerState.ProcedureMode.Value != ProcedureManagerState.Mode.Edit)
            {
                _liveProcedure = null;
                _livePlayer = null;
            }

            var cpv = _managerState.CurrentIProcedureViewer.Value;

            if (cpv is not null)
            {
                var player = ((ProcedureViewer)cpv).GetProcedurePlayer();
                // Unsubscribes first, so the handler is registered at most once even when the
                // viewer changes repeatedly.
                SynergyStateManager.Unsubscribe(this, OnLiveProcedureStateChanged);
                var state = player.State;
                SynergyStateManager.Subscribe(this, OnLiveProcedureStateChanged, state.Mode);
            }
            else
            {
                _liveProcedure = null;
                _livePlayer = null;
            }
        }

        /// <summary>
        /// Treats the player's procedure as live only at DetailedPreview or above. Any change in
        /// the live procedure moves the element and transform handlers to the new player and
        /// rebuilds the hierarchy window.
        /// </summary>
        private async void OnLiveProcedureStateChanged()
        {
            Procedure newLiveProcedure = null;
            ProcedurePlayer newLivePlayer = null;
            var cpv = _managerState.CurrentProcedureViewer;
            if (cpv != null)
            {
                newLivePlayer = cpv.GetProcedurePlayer();
                var state = newLivePlayer.State;
                if (state.Mode >= ProcedurePlayerMode.DetailedPreview)
                {
                    newLiveProcedure = state.Procedure;
                }
            }

            // Compares references. A player falling below DetailedPreview yields null here, which
            // also counts as a change.
            if (newLiveProcedure != _liveProcedure) // if procedure has changed (and is returning to edit mode)
            {
                _liveProcedure = newLiveProcedure;

                if (_livePlayer != null)
                {
                    _livePlayer.OnElementsParentChanged -= OnElementsParentChanged;
                    _livePlayer.OnTransformsChanged -= OnTransformsChanged;
                }

                _livePlayer = newLivePlayer;

                // If the viewer is gone but the previous live procedure was not null,
                // newLivePlayer is null at this point and there is no player to subscribe to.
                if (_livePlayer != null)
                {
                    _livePlayer.OnElementsParentChanged += OnElementsParentChanged;
                    _livePlayer.OnTransformsChanged += OnTransformsChanged;
                }

                // Spawns or refreshes the hierarchy window for the new live player.
                await RefreshAndShowHierarchy();
            }
        }

        /// <summary>
        /// Feeds the current elements parent into the open hierarchy window, if any, so it shows
        /// the new transforms.
        /// </summary>
        private void OnTransformsChanged()
        {
            var elementsParentWindow = _jsonEditorManager.GetOpenWindow(_hierarchyWindowPrefab);

            if (elementsParentWindow != null)
            {
                elementsParentWindow.UpdateData(_livePlayer.ElementsParent);
            }
        }

        /// <summary>
        /// Refreshes collider visuals before updating the hierarchy window, since the set of scene
        /// elements has changed.
        /// </summary>
        private void OnElementsParentChanged(ElementsParent obj)
        {
            ColliderRenderer.RefreshColliderRenderers();

            var elementsParentWindow = _jsonEditorManager.GetOpenWindow(_hierarchyWindowPrefab);

            if (elementsParentWindow != null)
            {
                elementsParentWindow.UpdateData(_livePlayer.ElementsParent);
            }
        }
        /// <summary>
        /// Null empties the current collider list. Otherwise the renderer is given the caller's
        /// list, and Refresh redraws in both cases.
        /// </summary>
        public void SetHighlightedColliders(List<Collider> colliders)
        {
            if (_highlightColliderRenderer != null)
            {
                if (colliders == null)
                    _highlightColliderRenderer.HandpickedColliders.Clear();
                else
                    _highlightColliderRenderer.HandpickedColliders = colliders;
                _highlightColliderRenderer.Refresh();
            }

        }

        /// <summary>
        /// Uses the renderer field without the null check that SetHighlightedColliders applies.
        /// </summary>
        public void SetHighlightedSocketCollider(BoxCollider collider)
        {
            _highlightColliderRenderer.SocketCollider = collider;
            _highlightColliderRenderer.Refresh();
        }

        /// <summary>
        /// Edit mode shows the canvas, initialises the dock and hooks window and refresh events.
        /// Any other mode hides the canvas and unhooks the events.
        /// </summary>
        private void OnEditorStateChanged()
        {
            if (_managerState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit)
            {
                _mainCanvasHolder?.gameObject.SetActive(true);
                _dock.Init(this, _managerState);
                _jsonEditorManager.OnActiveWindowsChanged += OnActiveWindowsChanged;
                _jsonEditorManager.OnRefresh += QuickRefresh;
            }
            else
            {
                _mainCanvasHolder?.gameObject.SetActive(false);
                _jsonEditorManager.OnActiveWindowsChanged -= OnActiveWindowsChanged;
                _jsonEditorManager.OnRefresh -= QuickRefresh;
            }

            // Clears the edited object unless the manager is in Edit mode with a non-empty edit
            // root path.
            if ((_managerState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit && !string.IsNullOrEmpty(_managerState.ProcedureEditRootPath)) == false)
                _jsonEditorManager.SetEditedObject(null, null);
        }

        /// <summary>
        /// When the last window closes, any pending overwrite prompt is closed with it.
        /// </summary>
        private void OnActiveWindowsChanged(List<JsonWindow> windows)
        {
            if (windows.Count == 0)
            {
                CloseOverwriteRequestPopup();
            }
        }

        private void HideProcedure()
        {
            if (PlatformState.IsQuitting)
                return;

            _jsonEditorManager.SetEditedObject(null, null);
        }
        /// <summary>
        /// A fresh open sets up the procedure and spawns its windows. Resuming from test play only
        /// reshows the hidden windows and reapplies the current window setup.
        /// </summary>
        private async Task ShowProcedure(bool resumeFromPlay = false)
        {
            Debug.Log("ShowProcedure");

            if (!resumeFromPlay)
            {
                await SetupNewProcedure();
                await ShowProcedureWindows();
            }

            _jsonEditorManager.ShowAllWindows();
            if (resumeFromPlay)
            {
                await RefreshWindowSetup();
            }
        }

        /// <summary>
        /// Prepares language data and hands the procedure to the editor manager. It stops early if
        /// SetEditedObject reports failure, and then no autosave hooks are attached.
        /// </summary>
        private async Task SetupNewProcedure()
        {
            Debug.Log("SetupNewProcedure");

            await ProcedureLanguageData.GeneralInit();

            if (!await _jsonEditorManager.SetEditedObject(_procedure, Procedure.GetProcedureDeserializeSettings()))
                return;

            ProcedureContentUtility.ClearTempDeletedFiles();

            // Every do, undo, redo and async apply only records the time and count. Update decides
            // when the save actually starts.
            _jsonEditorManager.Undo.OnPostDoAction += (a) => { RequestAutoSave(); };
            _jsonEditorManager.Undo.OnPostUndoAction += (a, b) => { RequestAutoSave(); };
            _jsonEditorManager.Undo.OnPostRedoAction += (a) => { RequestAutoSave(); };
            _jsonEditorManager.Undo.OnApplyAsyncPostHook += RequestAutoSave;

            SetupPhysicalSpace();
        }

        PhysicalSpaceHolder _physicalSpaceHolder;
        /// <summary>
        /// Recreates the physical space holder under the current content space, removing any
        /// earlier one first.
        /// </summary>
        void SetupPhysicalSpace()
        {
            if (_physicalSpaceHolder != null)
            {
                Destroy(_physicalSpaceHolder.gameObject);
                _physicalSpaceHolder = null;
            }
            var cUndo = ContentSpaceManager.SafeInstance;
            // Returns early only when the current content space reports that it is not a physical
            // space.
            if (cUndo?.CurrentContentSpace?.IsPhysicalSpace == false)
                return;

            // Reset to an identity local transform so that the holder lines up with the content
            // space origin.
            _physicalSpaceHolder = Instantiate(_physicalSpacePrefab, ContentSpaceManager.Instance.CurrentContentSpace.transform);
            _physicalSpaceHolder.transform.localPosition = Vector3.zero;
            _physicalSpaceHolder.transform.localRotation = Quaternion.identity;
            _physicalSpaceHolder.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Publishes the procedure. It saves locally, builds a content report for analytics, lets
        /// the user cancel on warnings, uploads the procedure and its language files, and then
        /// offers to save a changed placement to the space.
        /// </summary>
        public async Task SaveToBackend(bool showStatusPopup = true, bool showWarnings = true)
        {
            ClosePublishPopup();
            _publishProgressPopup = showStatusPopup
                ? MonoSingleton<PopupManager>.Instance.CallProgressSpinner(CalcSaveText(default, default))
                : null;
            // Notifies every non-null cache entry of the live player before the upload starts.
            foreach (var cb in CurrentLivePlayer.Cache.GetCache())
            {
                if (cb != null)
                    cb.ProcedureSavingToWorkspace();
            }

            // The local save completes before the backend upload, so the uploaded content matches
            // the file on disk.
            await SaveCallback(false, "Saving");
            // Generate the Content-Report and send to Analytics
            ProcedureContentReport report = null;
            ValidationConstants validationConstants = await ContentReportUtil.GetValidationConstants();
            try
            {
                // No metadata means no report, so the warning popup below is skipped.
                if (_managerState.ProcedureMetadata.Value != null)
                {
                    report = ProcedureAnalyzer.CreateReport(_managerState.ProcedureMetadata.Value, validationConstants);
                    if (report != null)
                    {
                        new CustomAnalyticsEvent("ContentReportGenerated", new Dictionary<string, object>
                        {
                            { "Reason", "ProcedureUploaded" },
                            { "Type", report.GetType().Name },
                            { "HasErrors", report.HasErrors() },
                            { "HasWarnings", report.HasWarnings() },
                            { "Report", AnalyticsUtil.GetAnalyticsObject(report) }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Report errors are sent to analytics and logged but do not stop the upload.
                new CustomAnalyticsEvent("ContentReportGenerationError", new Dictionary<string, object>
                {
                    { "ErrorMessage", e.Message },
                    { "Exception", SynergyLogger.FormatExceptionAsString(e) },
                });
                Debug.LogError("[ContentProcessing] Error generating procedure performance report");
                Debug.LogException(e);
            }
            // Show the report overview popup if warnings are to be shown and the report has any warnings or severe warnings
            if (report != null && showWarnings)
            {
                // A null report view yields an empty entry list, which produces no warnings.
                var entriesList = ProcedurePerformanceReportView.CreateFromReport(report, validationConstants)?.Overview.GetEntries() ?? new List<ReportEntry>();
                // Each aggregation step appends one entry's issues and filters by severity, so the
                // result is every issue of that severity across all entries.
                var allWarnings = entriesList.Aggregate(new List<Issue>(), (current, entry) => current.Concat(entry.Issues).Where(issue => issue.Severity == IssueSeverity.Warning).ToList());
                var severeWarnings = entriesList.Aggregate(new List<Issue>(), (current, entry) => current.Concat(entry.Issues).Where(issue => issue.Severity == IssueSeverity.Error).ToList());
                if (allWarnings.Any() || severeWarnings.Any())
                {
                    ClosePublishPopup();
                    // Severe warnings take priority. Example: 2 errors and 5 warnings read "2
                    // severe warnings", and a single warning with no errors reads "1 warning".
                    var totalWarningsCount = severeWarnings.Any() ? severeWarnings.Count : allWarnings.Count;
                    var warningOrSevereWarningText = severeWarnings.Any() ? "Severe Warnings" : "Warnings";
                    var warningText = (severeWarnings.Any()
                                           ? "severe warning"
                                           : "warning") + (totalWarningsCount > 1 ? "s" : "");
                    var popupSettings = new RequestPopupSettings
                    {
                        Header = warningOrSevereWarningText,
                        Message = $"The procedure has {totalWarningsCount} {warningText}. Users of the procedure may not have the intended experience, in particular on VR headsets.",
                        MessageType = severeWarnings.Any() ? PopupManager.MessageType.Error : PopupManager.MessageType.Important,
                        BlockingBackgroundSettings = new BlockingBackgroundSettings { DisplayBlockingBackground = true },
                        Buttons = new List<PopupButton>
                        {
                            new PopupButton("Cancel", btnStyle: StylableButton.ColorTheme.No),
                            new PopupButton("Upload"),
                        }
                    };
                    // Index 0 is Cancel, which aborts the publish. The progress spinner was
                    // already closed above.
                    int cancelOrUpload = await MonoSingleton<PopupManager>.Instance.CallRequestPopupAsync(popupSettings);
                    if (cancelOrUpload == 0)
                        return;

                    // Reopens the spinner for the upload, since the warning popup replaced it.
                    _publishProgressPopup = showStatusPopup
                        ? MonoSingleton<PopupManager>.Instance.CallProgressSpinner(CalcSaveText(default, default))
                        : null;
                }


            }

            string fileError = null;
            try
            {
                await _managerState.CurrentProcedureViewer.GetProcedurePlayer().LocalizedLoader.SaveAllLanguageData();

                // A null procedure info means the backend save failed. The language file upload is
                // then skipped and the returned error, or a default message, is shown.
                var (procInfo, saveError) = await _managerState.ProcedureManager.SaveToBackend();

                if (procInfo is not null)
                {
                    // OnUploadStep updates the spinner text with the upload status and percentage.
                    fileError = await _managerState.ProcedureManager.SaveAllLanguageFiles(OnUploadStep);
                }
                else
                    fileError = saveError ?? "Failed to save procedure to backend";
            }
            finally
            {
                // The spinner closes even when one of the saves throws; the exception still
                // propagates to the caller.
                ClosePublishPopup();
            }

            if (fileError is not null)
            {
                RequestPopupSettings popupSettings = new RequestPopupSettings
                {
                    Header = "Save error",
                    Message = fileError,
                    MessageType = PopupManager.MessageType.Error,
                    Buttons = new List<PopupButton> { new PopupButton("Ok") },
                };
                MonoSingleton<PopupManager>.Instance.CallRequestPopup(popupSettings);
            }
            else
            {
                // Only after a successful upload is the user asked whether to store a changed
                // procedure placement in the space.
                if (_managerState.ProcedurePosChangedInPB.Value)
                {
                    var settings = new RequestPopupSettings
                    {
                        Header = "Save placement",
                        Message = $"You have changed the position of the procedure in this space.{Environment.NewLine}Do you want to save this position to the space?",
                        MessageType = PopupManager.MessageType.Warning,
                        BlockingBackgroundSettings = new BlockingBackgroundSettings { DisplayBlockingBackground = true },
                        Buttons = new List<PopupButton> {
                            new PopupButton("No"),
                            new PopupButton("Yes")
                        }
                    };
                    int buttonIndex = await MonoSingleton<PopupManager>.Instance.CallRequestPopupAsync(settings);
                    // Index 1 is Yes, which saves the space and clears the placement flag.
                    if (buttonIndex == 1)
                    {
                        await SaveSpaceFeedback();
                    }
                }
            }
        }

        /// <summary>
        /// Called from the undo hooks. It restarts the quiet period and adds one to the pending
        /// count.
        /// </summary>
        private void RequestAutoSave()
        {
            _lastActionTime = UnityEngine.Time.timeSinceLevelLoadAsDouble;
            _unsavedActionsWaiting++;
        }

        /// <summary>
        /// Mark editing as dirty to postpone auto-saving. Usually, auto-saving is triggered when Undo records an action. However, sometimes
        /// a better place to call it is if we know upcoming operations can escalate into a lot of Undos that we want to record as one.
        /// </summary>
        public void SuppressAutoSave()
        {
            _lastActionTime = UnityEngine.Time.timeSinceLevelLoadAsDouble;
        }

        /// <summary>
        /// Starts a local save once actions are pending and either 5 seconds have passed without
        /// new actions or more than 10 have queued. Example: an action at t=12.0 saves at the first
        /// frame after t=17.0 if nothing else happens.
        /// </summary>
        private void CheckForDelayedSave()
        {
            if (_savingInProgress)
                return;

            if (_unsavedActionsWaiting <= 0)
                return;

            if (UnityEngine.Time.timeSinceLevelLoadAsDouble > _lastActionTime + _timeToWaitBeforeSaving
                || _unsavedActionsWaiting > _maxUnsavedActionsWaiting)
            {
                _ = SaveCallback();
            }
        }

        /// <summary>
        /// Builds the editor windows in order: main, top hierarchy, elements hierarchy, an empty
        /// inspector, then the initial content-list layout.
        /// </summary>
        public async Task ShowProcedureWindows()
        {
            Debug.Log("ShowProcedureWindows");
            Dock.WindowBar.gameObject.SetActive(true);
            await ShowMainWindow();
            await ShowTopHierarchy();
            await RefreshAndShowHierarchy();
            SetInspectorContent(null, null, true);
            Debug.Log("Ready to active initial");
            await SetInitialWindowSetup();
            Dock.PlayStopGroup?.gameObject.SetActive(true);
        }

        private async Task SetInitialWindowSetup()
        {
            await SetWindowMode(WindowSetupMode.ContentList);
        }

        /// <summary>
        /// Stores the outgoing setup together with the live player's detailed position, then
        /// activates the setup for the new mode, creating it when the mode is new. Requesting the
        /// current mode does nothing.
        /// </summary>
        public async Task SetWindowMode(WindowSetupMode newMode)
        {
            Debug.Log("Changing editor mode from " + CurrentWindowSetup.Mode + " to " + newMode);
            if (newMode == CurrentWindowSetup.Mode)
                return;

            var oldData = CurrentWindowSetup;

            //Set current to be new target
            if (_modeDict.TryGetValue(oldData.Mode, out var existingDataEntry) && oldData != existingDataEntry)
            {
                Debug.LogError("Two window setups for same mode");
            }

            // Also records setups that were never in the dictionary, such as the blank one created
            // by ResetEditor.
            _modeDict[oldData.Mode] = oldData;

            // Wraps the player's current detailed index in a new target, so switching back to this
            // mode returns the player to the same step.
            oldData.StateTarget = new DetailedStateTarget(_livePlayer.State.DetailedIndexTarget);

            if (!_modeDict.TryGetValue(newMode, out var newData))
            {
                Debug.Log("Adding new mode " + newMode + " to dict");

                newData = new WindowSetup();
                newData.Mode = newMode;
                _modeDict.Add(newMode, newData);
            }

            CurrentWindowSetup = newData;

            await RefreshWindowSetup();
        }

        /// <summary>
        /// Applies CurrentWindowSetup. The player moves to the stored target first, then listeners
        /// are told, then the top-level window and the inspector are rebuilt from stored addresses.
        /// </summary>
        private async Task RefreshWindowSetup()
        {
            var newData = CurrentWindowSetup;

            await AdvanceProcedureTo(newData.StateTarget);

            _onWindowModeChanged?.Invoke();

            SetTopLevel(newData);

            SetInspectorContentByPath(newData.InspectorRoot, newData.InspectorFrameID);
            _jsonEditorManager.RefreshSelections();

            if (_jsonEditorManager.CurrentlySelectedItem == null)
            {
                _viewSync.ClearAllVisible();
            }
        }

        /// <summary>
        /// Returns null without spawning anything when no main prefab is assigned, or when the
        /// spawned window is not a MainJsonWindow.
        /// </summary>
        public async Task<MainJsonWindow> ShowMainWindow()
        {
            if (_mainWindowPrefab != null)
            {
                var window = await _jsonEditorManager.SpawnNewWindow(WindowTop, MainWindowBottom, _mainWindowPrefab, null, _procedure);

                MainJsonWindow mainWindow = window as MainJsonWindow;

                return mainWindow;
            }
            return null;
        }

        /// <summary>
        /// The top hierarchy window is created hidden. SetTopLevel activates it when the current
        /// setup has a top-level root.
        /// </summary>
        public async Task<JsonWindow> ShowTopHierarchy()
        {
            if (_topHierachyPrefab != null)
            {
                JsonWindow topHierarchy = await _jsonEditorManager.SpawnNewWindow(WindowTop, SecondaryWindowBottom, _topHierachyPrefab, null, null);
                topHierarchy.gameObject.SetActive(false);

                return topHierarchy;
            }
            return null;
        }

        /// <summary>
        /// Closes the top hierarchy window only if it is currently open.
        /// </summary>
        public void CloseTopHierarchy()
        {
            var activeTopLevel = _jsonEditorManager.GetOpenWindow(_topHierachyPrefab);

            if (activeTopLevel != null)
            {
                _jsonEditorManager.DeRegisterAndDestroyWindow(activeTopLevel);
            }
          
        }

        public async Task<JsonWindow> ShowHierarchy()
        {
            if (_hierarchyWindowPrefab != null)
            {
                Debug.Log("JsonEditorManager use " + (_jsonEditorManager?.name ?? "NULL") + " liveplayer " + (_livePlayer?.name ?? "NULL"));

                // Passes null as data when there is no live player or elements parent.
                return await _jsonEditorManager.SpawnNewWindow(WindowTop, SecondaryWindowBottom, _hierarchyWindowPrefab, null, _livePlayer?.ProcedureElementsParent?.GetComponent<ElementsParent>());
            }
            return null;
        }

        /// <summary>
        /// Shows the animation controls for the inspected object before the content hierarchy
        /// window opens.
        /// </summary>
        public async Task<JsonWindow> ShowContentHierarchy(HierarchyTransformTarget objRoot)
        {
            if (_contentHierarchyWindowPrefab != null)
            {
                ShowAnimControlIfAnimation(objRoot?.TargetTransform.gameObject, false);
                return await _jsonEditorManager.SpawnNewWindow(WindowTop, SecondaryWindowBottom, _contentHierarchyWindowPrefab, null, objRoot);
            }
            return null;
        }

        /// <summary>
        /// Hides the animation controls when the content hierarchy window closes.
        /// </summary>
        public void OnHideContentHierarchy()
        {
            _animControl.gameObject.SetActive(false);
        }

        public void OnRefreshContentConfigObject(GameObject modifiedContentObject)
        {
            ShowAnimControlIfAnimation(modifiedContentObject, refresh: true);
        }

        /// <summary>
        /// Hides the animation controls first, then shows them only if the object or any child,
        /// including inactive ones, has an Animation component.
        /// </summary>
        private void ShowAnimControlIfAnimation(GameObject objRoot, bool refresh)
        {
            _animControl.gameObject.SetActive(false);

            if (objRoot != null)
            {
                var animations = objRoot.GetComponentsInChildren<Animation>(true);
                if (animations != null && animations.Length > 0)
                {
                    _animControl.gameObject.SetActive(true);
                    _animControl.SetupAnimControl(animations, refresh);
                }
            }
        }
        
        (string, List<Issue>) GetEntriesText(List<ReportEntry> entries, IssueSeverity severity)
        {
            // Lists at most five issues of one severity under their entry descriptions, blank
            // lines between entries, then counts the rest. Example: entry A with 3 errors and B
            // with 4 list all of A, two of B, and "... and 2 more."
            var entriesIssues = new List<Issue>();
            var firstIssues = new List<Issue>();
            var lines = new List<string>();
            foreach (var entry in entries)
            {
                var issues = entry.Issues.Where(issue => issue.Severity == severity).ToList();
                if (issues.Any())
                {
                    entriesIssues.AddRange(issues);
                    if (firstIssues.Count < 5)
                    {
                        // Adds a separator before every entry after the first one shown.
                        if (firstIssues.Count > 0)
                            lines.Add("");
                        var description = "◦  " + entry.Description + (!string.IsNullOrEmpty(entry.FormattedValue) ? " (" + entry.FormattedValue + ")" : "");
                        lines.Add(description);
                    }
                    
                    foreach (var issue in issues)
                    {
                        if (firstIssues.Count < 5)
                        {
                            var issueText = "    -  " + issue.Description;
                            lines.Add(issueText);
                            firstIssues.Add(issue);
                        }
                    }
                }
            }

            var remainingIssuesCount = entriesIssues.Count - firstIssues.Count;
            if (remainingIssuesCount > 0)
            {
                lines.Add("");
                lines.Add("... and " + remainingIssuesCount + " more.");
            }

            // Trim removes any leading or trailing blank line left by the separators.
            var text = string.Join("\n", lines).Trim();
            return (text, entriesIssues);
        }

        /// <summary>
        /// Flattens the whole report tree into newline-separated text for the clipboard.
        /// </summary>
        string GetReportText(ContentReport contentReport)
        {
            var lines = GetReportLines(contentReport);
            return string.Join("\n", lines).Trim();
        }

        /// <summary>
        /// Recursive. Each level of child report adds two spaces of indentation. Reports without
        /// entries or children produce no lines, so empty branches vanish from the text.
        /// </summary>
        List<string> GetReportLines(ContentReport contentReport, int indent = 0)
        {
            string indentText = new string(' ', indent);

            var result = new List<string>();

            if (contentReport == null)
                return result;

            // Only return if there are entries or child reports
            bool hasAnyEntries = contentReport.Entries?.Any() == true;
            var children = contentReport.ChildContentReports().ToList();
            bool hasAnyChildren = children.Any();

            if (!hasAnyEntries && !hasAnyChildren)
                return result;

            // Reports without a content name are labelled "?".
            string containerName = contentReport.Metadata?.ContentName ?? "?";
            result.Add(indentText + "◦ " + containerName + ":");

            // Add entries
            foreach (var entry in contentReport.Entries)
            {
                // Entries with neither issues nor a value are left out.
                if (entry.Issues.Any() || !string.IsNullOrEmpty(entry.FormattedValue))
                {
                    var entryText = indentText + "  - " + entry.Description + (!string.IsNullOrEmpty(entry.FormattedValue) ? ": " + entry.FormattedValue : "");
                    result.Add(entryText);

                    foreach (var issue in entry.Issues)
                    {
                        // Any severity other than Error is labelled Warning.
                        var severityText = issue.Severity == IssueSeverity.Error ? "Error" : "Warning";
                        result.Add(indentText + "      ! " + severityText + ": " + issue.Description);

                        if (!string.IsNullOrEmpty(issue.Mitigation))
                        {
                            result.Add(indentText + "        Suggested mitigation: " + issue.Mitigation);
                        }
                    }
                }
            }

            // Add children recursively
            foreach (var childReport in children)
            {
                result.AddRange(GetReportLines(childReport, indent + 2));
            }

            return result;
        }

        /// <summary>
        /// Bridges the popup callbacks to a task: Force Import completes it with true, while the
        /// close and copy buttons complete it with false.
        /// </summary>
        public async Task<bool> ShowContentImportErrorAsync(ContentReport contentReport)
        {
            var tcs = new TaskCompletionSource<bool>();
            ShowContentImportError(contentReport, OnCancel: () => tcs.TrySetResult(false),
                OnForce: () => tcs.TrySetResult(true));
            return await tcs.Task;
        }
        /// <summary>
        /// Reports with no entries show nothing, so the callbacks never run in that case.
        /// </summary>
        public void ShowContentImportError(ContentReport contentReport, Action OnCancel = null, Action OnForce = null)
        {
            var entries = contentReport.AllEntries();
            if (entries is null || entries.Count == 0)
                return;

            var (errorText, errorIssues) = GetEntriesText(entries, IssueSeverity.Error);
            var (warningText, warningEntries) = GetEntriesText(entries, IssueSeverity.Warning);
            // Errors take precedence. Only when there are no errors can the warning popup appear,
            // and only the error popup offers Force Import.
            if (errorIssues.Any())
            {
                MonoSingleton<PopupManager>.Instance.CallCustomPopup(_contentImportIssuePopup.transform,
                    new List<Action>
                    {
                        () =>
                        {
                            // Tags are stripped from the report text before it goes to the
                            // clipboard.
                            GUIUtility.systemCopyBuffer = ModelReplaceReport.RemoveTags(GetReportText(contentReport));
                            MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings()
                                { Message = "Report copied to clipboard", MessageType = PopupManager.MessageType.Warning });
                            OnCancel?.Invoke();
                        },
                        () => { OnCancel?.Invoke(); }
                    },
                    new ConfirmationIssuePopup.ConfirmationIssuePopupSettings
                    {
                        Header = $"Import failed", Subheader = $"We encountered an issue while processing your import.",
                        Message = errorText, MessageType = PopupManager.MessageType.Error, Buttons = new List<PopupButton>
                        {
                            new PopupButton("Copy to clipboard"),
                            new PopupButton("Close"),
                        },
                        BlockingBackgroundSettings = new BlockingBackgroundSettings { DisplayBlockingBackground = true },
                        ConfirmText = "I understand this may cause performance issues or instability, but I accept the risk and choose to proceed",
                        ForceButton = new PopupButton("Force Import", OnForce, StylableButton.ColorTheme.You),
                    });
            }
            else if (warningEntries.Any())
            {
                // The warning popup has the same copy and close behaviour but no confirmation or
                // force option.
                MonoSingleton<PopupManager>.Instance.CallCustomPopup(_contentImportIssuePopup.transform,
                    new List<Action>
                    {
                        () =>
                        {
                            GUIUtility.systemCopyBuffer = ModelReplaceReport.RemoveTags(GetReportText(contentReport));
                            MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings()
                                { Message = "Report copied to clipboard", MessageType = PopupManager.MessageType.Warning });
                            OnCancel?.Invoke();
                        },
                        OnCancel,
                        () => { OnCancel?.Invoke(); }
                    },
                    new ConfirmationIssuePopup.ConfirmationIssuePopupSettings
                    {
                        Header = $"Import warning",
                        Subheader = $"{warningEntries.Count} issue{((warningEntries.Count > 1) ? "s were" : " was")} detected during the import process.",
                        Message = warningText, MessageType = PopupManager.MessageType.Important, BlockingBackgroundSettings =
                            new BlockingBackgroundSettings { DisplayBlockingBackground = true }, Buttons = new List<PopupButton>
                        {
                            new PopupButton("Copy to clipboard"),
                            new PopupButton("Close")
                        }
                    });
            }
        }

        /// <summary>
        /// Spawns the elements hierarchy window and then pushes the live player's elements parent
        /// into it.
        /// </summary>
        public async Task RefreshAndShowHierarchy()
        {
            await ShowHierarchy();
            RefreshHierarchyIfShown();
        }

        /// <summary>
        /// Rebuilds the player's references after instances change, then refreshes collider visuals
        /// and the hierarchy window. Nothing happens without a live player.
        /// </summary>
        public void InstanceChange()
        {
            if (CurrentLivePlayer == null)
                return;
            CurrentLivePlayer.SetupReferences();
            ColliderRenderer.RefreshColliderRenderers();
            RefreshHierarchyIfShown();
        }

        public void RefreshHierarchyIfShown()
        {
            // Uses FindActiveWindow, unlike the other hierarchy lookups, which use GetOpenWindow.
            var elementsParentWindow = _jsonEditorManager.FindActiveWindow(_hierarchyWindowPrefab);

            if (elementsParentWindow != null)
            {
                elementsParentWindow.UpdateData(_livePlayer?.ElementsParent);
            }
        }

        /// <summary>
        /// Maps an upload step to spinner text. Any status other than Processing or Publishing
        /// shows a percentage.
        /// </summary>
        private string CalcSaveText(UploadStatus status, float percent)
        {
            if (status == UploadStatus.Processing)
                return "Processing";
            if (status == UploadStatus.Publishing)
                return "Publishing";

            // The percentage is a fraction times 100 with no decimals. Example: 0.456 becomes
            // "Uploading (46%)".
            return $"Uploading ({(percent*100).ToString("F0")}%)";
        }

        /// <summary>
        /// Writes the procedure to the local file. Autosave and explicit saves share this path, and
        /// failures are only logged.
        /// </summary>
        private async Task SaveCallback(bool forceSpinner = false, string savingText = "Saving")
        {
            _savingInProgress = true;
            // The counter is cleared at the start, so actions recorded during the save wait for
            // the next quiet period.
            _unsavedActionsWaiting = 0;
            SynergyPopup progressPopup = null;
            if (forceSpinner)
            {
                progressPopup = MonoSingleton<PopupManager>.Instance.CallProgressSpinner(savingText);
            }

            try
            {
                await _managerState.ProcedureManager.SaveToLocalFile();

                CloseOverwriteRequestPopup();

                // On success the spinner closes here and the layout is refreshed. Nulling the
                // variable stops the finally block from closing it again.
                if (progressPopup)
                {
                    progressPopup.ClosePopup();
                    progressPopup = null;
                    _jsonEditorManager.RequestLayout(JsonWindow.LayoutLevel.Structure);
                }

            }
            catch (Exception e)
            {
                Debug.LogError("Failed to save " + e);
            }
            finally
            {
                // Cleared even after a failed save, so autosave can try again on a later frame.
                _savingInProgress = false;
                if (progressPopup)
                {
                    progressPopup.ClosePopup();
                }
            }
        }
        /// <summary>
        /// Opens the viewer's procedure in the editor. A locked viewer enters EditOnly and shows
        /// the windows; otherwise the edit mode is set to TestPlay.
        /// </summary>
        private async Task EditProcedure(bool resumeFromPlay = false)
        {
            Debug.Log("EditProcedure called");
            if (_managerState.CurrentProcedureViewer?.State == null)
                return;
            bool isLocked = _managerState.CurrentProcedureViewer.IsLocked;
            var procedure = _managerState.CurrentProcedureViewer.GetProcedure();
            var player = _managerState.CurrentProcedureViewer.GetProcedurePlayer();

            _procedure = procedure;


            // Resuming from test play keeps the per-mode window setups, so the previous layout
            // comes back.
            if (!resumeFromPlay)
                ResetEditor();

            if (isLocked)
            {
                _managerState.ProcedureEditMode.Set(ProcedureManagerState.EditMode.EditOnly);
                // The detailed-edit transition is requested before the windows are built.
                player.RequestInitialPlayState(ProcedureTransitionType.DetailedEdit);
                await ShowProcedure(resumeFromPlay);
            }
            else
            {
                _managerState.ProcedureEditMode.Set(ProcedureManagerState.EditMode.TestPlay);
            }
        }

        /// <summary>
        /// Rebuilds the per-mode setups from copies of the serialized defaults, so edits during a
        /// session do not change them. Two defaults with the same Mode make Dictionary.Add throw.
        /// </summary>
        private void ResetEditor()
        {
            _modeDict.Clear();

            foreach (var init in _initialWindowSetups)
            {
                WindowSetup winSetup = new WindowSetup(init);
                _modeDict.Add(winSetup.Mode, winSetup);
            }


            // A blank setup differs from every stored mode, so the next SetWindowMode call always
            // applies.
            CurrentWindowSetup = new WindowSetup();
        }

        /// <summary>
        /// Discards the session, then tells listeners it has closed and clears the
        /// placement-changed flag.
        /// </summary>
        public async Task Exit()
        {
            await Discard();

            OnEditorClosed?.Invoke();


            _managerState.ProcedurePosChangedInPB.Set(false);
        }

        /// <summary>
        /// Returns the manager to Normal mode and clears metadata, then closes all windows, ends
        /// the view session and forgets the procedure.
        /// </summary>
        private async Task Discard()
        {
            Debug.Log("ProcedureEditor Discard");

            _managerState?.ProcedureMode.Set(ProcedureManagerState.Mode.Normal);
            _managerState?.ProcedureEditMode.Set(ProcedureManagerState.EditMode.None);
            _managerState?.ProcedureMetadata.Set(null);
            await _jsonEditorManager.CloseAll();
            _viewSync.CleanupSession();
            _procedure = null;
            ProcedureOpened = false;
            ProcedureContentUtility.ClearTempDeletedFiles();
        }

        /// <summary>
        /// Any content space load failure ends the editing session, whatever the reason.
        /// </summary>
        private void ContentSpaceLoadFailed(ContentSpaceManager.ContentSpaceLoadFailedReason reason, string arg2, string arg3)
        {
            Exit();
        }

        /// <summary>
        /// Wraps SaveSpace in a spinner. A null result or an exception shows a failure message,
        /// while success clears the placement-changed flag.
        /// </summary>
        private async Task SaveSpaceFeedback()
        {
            var popup = MonoSingleton<PopupManager>.Instance.CallProgressSpinner("Saving space");
            BackendFileInfo file = null;
            try
            {
                file = await SaveSpace();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                popup.ClosePopup();
            }
            if (file != null)
            {
                _managerState.ProcedurePosChangedInPB.Set(false);
            }
            else
            {
                MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings { Message = "Failed to save space", MessageType = PopupManager.MessageType.Error });
            }
        }

        /// <summary>
        /// Completes with the saved file info, or with null when saving fails.
        /// </summary>
        public async Task<BackendFileInfo> SaveSpace()
        {
            TaskCompletionSource<BackendFileInfo> saveCompletion = new TaskCompletionSource<BackendFileInfo>();

            var contentSpaceManager = MonoSingleton<ContentSpaceManager>.Instance;

            // if SpawnVRPanorama was on, create a new panorama right before save
            SpawnVRPanorama vRPanorama = FindObjectOfType<SpawnVRPanorama>();
            // With a panorama component in the scene, a fresh panorama is captured and awaited
            // before the space is saved.
            if (vRPanorama != null)
            {
                TaskCompletionSource<bool> panoramaCompletion = new TaskCompletionSource<bool>();
                vRPanorama.TakePanorama(() =>
                {
                    panoramaCompletion.SetResult(true);
                });
                await panoramaCompletion.Task;
            }

            // The space is saved whether or not refreshing its file info succeeds. A refresh error
            // is only logged before the same save call runs.
            MonoSingleton<ContentSpaceManager>.Instance.Loader.RefreshContentSpaceFileInfo(contentSpaceManager.ActiveContentSpace.GetContentSpaceSetup(), () =>
            {
                contentSpaceManager.SaveContentSpace(customThumbnail: vRPanorama?.TakeThumbnail(), customPanoThumbnail: vRPanorama?.PanoThumbnailImage, 
                    onFinished: (savedFile) => saveCompletion.SetResult(savedFile), onFailedSaving: (err) => saveCompletion.SetResult(null));

            }, err =>
            {
                UnityEngine.Debug.LogError($"SaveSpace.RefreshContentSpaceFileInfo error: {err.ErrorText}", this);
                contentSpaceManager.SaveContentSpace(customThumbnail: vRPanorama?.TakeThumbnail(), customPanoThumbnail: vRPanorama?.PanoThumbnailImage, 
                    onFinished: (savedFile) => saveCompletion.SetResult(savedFile), onFailedSaving: _ => saveCompletion.SetResult(null));

            });
            return await saveCompletion.Task;

        }

        /// <summary>
        /// Moves the live player to the stored detailed state. RefreshWindowSetup awaits this
        /// before rebuilding windows.
        /// </summary>
        public async Task AdvanceProcedureTo(DetailedStateTarget address)
        {
            await _livePlayer.GoToDetailedEditorState(address);
        }
        /// <summary>
        /// Saves locally before switching the edit mode to TestPlay, so the test run uses saved
        /// content. The optional state target is set before the mode change.
        /// </summary>
        public async Task SaveAndTestPlay(StateTarget stateTarget = null)
        {
            CloseMenus();
            WindowManager.HideAllWindows(false, true);
            var progressPopup = MonoSingleton<PopupManager>.Instance.CallProgressSpinner("Entering playmode");
            await SaveCallback(forceSpinner: false, savingText: "Saving");

            if (stateTarget != null)
                _managerState.TestPlayStateTarget.Set(stateTarget);

            if (_managerState.ProcedureEditMode.Value == ProcedureManagerState.EditMode.EditOnly
                && _managerState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit)
            {
                _managerState.ProcedureEditMode.Set(ProcedureManagerState.EditMode.TestPlay);
            }

            // Afterwards the test-play target is set to (-1, -1).
            _managerState.TestPlayStateTarget.Set(new StateTarget(-1, -1));
            progressPopup.ClosePopup();
        }

        /// <summary>
        /// Looks up the window by the fixed ID string it registers with.
        /// </summary>
        public JsonWindow GetMainWindow()
        {
            return WindowManager.GetWindowFromId("PROCEDUREMAIN");
        }

        public JsonWindow GetTopLevelWindow()
        {
            return WindowManager.GetWindowFromId("TOPHIERARCHY");
        }

        public ProcedureContentConfigurationWindow GetContentConfigurationWindow()
        {
            return WindowManager.GetWindowFromId("CONTENTCONFIGURATION") as ProcedureContentConfigurationWindow;
        }

        /// <summary>
        /// Runs at click start and records whether a gizmo was hovered, so
        /// CheckForSceneObjectClicked can ignore a click that began on a gizmo.
        /// </summary>
        private void CheckHoveredGizmo(Vector2 obj)
        {
            _wasHoveringGizmo = RTG.RTGizmosEngine.Get?.HoveredGizmo != null;
        }

        /// <summary>
        /// Maps a scene click to an item in the editor. It works differently depending on whether
        /// the content hierarchy window (photo booth content) is open.
        /// </summary>
        private void CheckForSceneObjectClicked(Vector2 clickPosition)
        {
            // Clicks are rejected with no procedure, during test play, after a gizmo press, or
            // over UI. Each rejection also resets the drill-down memory.
            if (_procedure == null
                || _managerState.ProcedureEditMode.Value == ProcedureManagerState.EditMode.TestPlay 
                || _wasHoveringGizmo
                || (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()))
            {
                _previouslySelectedComponents.Clear();
                return;
            }

            var worldObjWindow = _jsonEditorManager.GetOpenWindow(_hierarchyWindowPrefab);
            var contentHierarchyWindow = _jsonEditorManager.GetOpenWindow(_contentHierarchyWindowPrefab);

            bool isSelectingContentPhoto = contentHierarchyWindow != null;

            var ignored = new HashSet<GameObject>();

            // In photo booth mode the set holds the booth's active direct children. Otherwise it
            // holds the live GameObjects of all model, image and video content instances.
            if (isSelectingContentPhoto)
            {
                foreach (Transform child in _contentPhotoBooth.ContentParent)
                {
                    if (child.gameObject.activeInHierarchy)
                        ignored.Add(child.gameObject);
                }
            }
            else // select main content
            {
                // loop content configurations to find GameObjects instances which have been instantiated from content configurations
                var contentConfigurations = new List<ContentConfiguration>();
                contentConfigurations.AddRange(_procedure.ContentConfigurations ?? new List<ContentConfiguration>());
                contentConfigurations.AddRange(_procedure.Images ?? new List<ImageContentConfiguration>());
                contentConfigurations.AddRange(_procedure.Videos ?? new List<VideoContentConfiguration>());

                foreach (var contentConfiguration in contentConfigurations)
                {
                    // Loop the content instances in each configuration
                    // (each configuration may have one or several content instances. Multi-instance content has one content instance per spawned instance)
                    foreach (var contentInstance in contentConfiguration.Instances ?? new List<ContentInstance>())
                    {
                        // Instance UIDs have their prefix removed before the reference manager
                        // lookup. Instances with no spawned object are skipped.
                        var gameObject = CurrentLivePlayer.ReferenceManager.GetGameObject(ProcedureIDSet.RemovePrefix(contentInstance.UID));
                        if (gameObject != null)
                            ignored.Add(gameObject);
                    }
                }
            }

            // The photo booth always considers colliders. Main content does so only when colliders
            // are globally shown.
            bool showColliders = isSelectingContentPhoto || ColliderRenderer.ShowColliders;

            if (!MonoSingleton<SceneObjectRaycasting>.Instance.RaycastSceneObject(Camera.main,
                Input.mousePosition, ignored, _previouslySelectedComponents, ProcedureEditViewSync.GizmoNames,
                showColliders, out var hitRoot, out var hitChild))
            {
                // A miss clears the selection and the drill-down memory, and removes focus from
                // whichever hierarchy window was in use.
                _previouslySelectedComponents.Clear();
                _jsonEditorManager.SetSelectedItemManually(null, null, false);
        
                if (isSelectingContentPhoto)
                {
                    contentHierarchyWindow.ClearFocus();
                    contentHierarchyWindow.RequestLayout(JsonWindow.LayoutLevel.Structure);
                }
                else
                {
                    worldObjWindow.ClearFocus();
                    worldObjWindow.RequestLayout(JsonWindow.LayoutLevel.Structure);
                }

                return;
            }

            SelectGameObject(hitChild, hitRoot, true);
        }

        /// <summary>
        /// Picks which object in the hit hierarchy to select, pulses its highlight and focuses the
        /// matching tracker. Repeated clicks go deeper, using _previouslySelectedComponents.
        /// </summary>
        public void SelectGameObject(Component hitChild, GameObject hitRoot, bool addToPreviouslySelectedComponents = false)
        {
            JsonWindow mainDockWindow = GetMainWindow();
            JsonWindow worldObjWindow = _jsonEditorManager.GetOpenWindow(_hierarchyWindowPrefab);

            JsonWindowFrame contentFrame = mainDockWindow?.GetFrameFromId("CONTENT");

            JsonWindowFrame contentConfigFrame = GetTopLevelWindow()?.GetFrameFromId("TOPHIERARCHYCONTENT");

            var contentHierarchyWindow = _jsonEditorManager.GetOpenWindow(_contentHierarchyWindowPrefab);

            // True only when the main window's CONTENT frame is the active one. The content
            // instance is then also selected there.
            bool hitContentWindowObject = mainDockWindow?.ActiveFrame == contentFrame && contentFrame != null;

            bool wasSelectingPhotoBoothContent = contentHierarchyWindow != null;

            bool ignoreCollider = false;
            Component highestNonHitObjectInHierarchy = hitChild;

            if (wasSelectingPhotoBoothContent)
            {
                if (hitChild is Collider && !_previouslySelectedComponents.Contains(hitChild.transform))
                {
                    // the first click on a collider selects its transform instead of the collider
                    ignoreCollider = true;

                    highestNonHitObjectInHierarchy = hitChild.transform;
                }

                // The next click on the same collider finds its transform in the set, so it
                // selects the collider itself.
                _previouslySelectedComponents.Add(hitChild.transform);

            }
            else
            {
                // work up the hierarchy until we find a component which doesn't have its own tracker
                while (highestNonHitObjectInHierarchy.transform.parent != null)
                {
                    // Walks up from the hit to hitRoot, stopping below an ancestor that was
                    // already selected. Example: for Root > A > B > C with a hit on C, repeated
                    // clicks select Root, then A, then B, then C.
                    if (highestNonHitObjectInHierarchy.transform == hitRoot.transform)
                    {
                        break;
                    }
                    var parent = highestNonHitObjectInHierarchy.transform.parent;
                    if (_previouslySelectedComponents.Contains(parent))
                        break;

                    highestNonHitObjectInHierarchy = parent;
                }

                // Reached when the parent was already chosen, which is the final step of the
                // drill-down in the example above.
                if (highestNonHitObjectInHierarchy.transform == hitChild.transform)
                {
                    // we didn't find an object higher in the hierarchy which could have a tracker,
                    // we must be targetting another kind of object, say, an image component
                    _previouslySelectedComponents.Add(hitChild);
                    highestNonHitObjectInHierarchy = hitChild.transform;
                }
            }

            // Recording the chosen object is what makes the next click on the same spot stop one
            // level lower.
            if (addToPreviouslySelectedComponents)
                _previouslySelectedComponents.Add(highestNonHitObjectInHierarchy);

            CurrentLivePlayer.EditHighlights.PulseHighlight(highestNonHitObjectInHierarchy.gameObject);

            // select the tracker corresponding to the object selected in the scene
            if (wasSelectingPhotoBoothContent)
            {
                TypeInstanceTracker contentSetupSelection = GetContentSetupObjectListTracker(hitChild, highestNonHitObjectInHierarchy, contentHierarchyWindow, ignoreCollider);
                FocusTracker(contentSetupSelection, true);
            }
            else
            {
                TypeInstanceTracker objListSelection = GetObjectListTracker(highestNonHitObjectInHierarchy, worldObjWindow);

                // While the content frame is active, the hierarchy tracker is only focused, not
                // selected, so the selection can go to the content instance below.
                FocusTracker(objListSelection, !hitContentWindowObject);

                if (hitContentWindowObject)
                {
                    // also highlight the content instance node in the window which shows content
                    var contentInstanceTracker = GetContentInstanceTracker(hitRoot, contentConfigFrame);

                    if (contentInstanceTracker != null)
                    {
                        var selectedUndoIdChain = contentInstanceTracker.GetUndoIdChain();

                        // The tracker two levels above the instance is shown in the CONTENT
                        // inspector.
                        var contentConfigTracker = contentInstanceTracker.Parent.Parent;
                        SetInspectorContent(contentConfigTracker, "CONTENT");
                        // The frame's value and height are recomputed before the address lookup,
                        // so the lookup sees the new inspector content.
                        contentFrame.Tracker.InvalidateValue();
                        contentFrame.Tracker.CalcDisplayHeight();
                        if (contentFrame.TryGetTrackerFromAddress(selectedUndoIdChain, out var selectedInstance, out var yPos))
                        {
                            contentFrame.Window.Manager.CurrentlySelectedItem = selectedInstance;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Does nothing for a null tracker. Otherwise it expands the tracker's parents, optionally
        /// selects it, and scrolls its window to it.
        /// </summary>
        private void FocusTracker(TypeInstanceTracker tracker, bool select)
        {
            if (tracker == null)
                return;

            JsonWindow window = tracker.Frame.Window;

            tracker.ExpandParents(false);
            if (select)
            {
                _jsonEditorManager.SetSelectedItemManually(tracker, null, false);
            }
            window.FocusTracker(tracker, FocusHandler.FocusState.SignalChange | FocusHandler.FocusState.Scroll);
            window.RequestLayout(JsonWindow.LayoutLevel.Structure);
        }

        /// <summary>
        /// Finds the content instance tracker whose spawned object lies on the path from the top of
        /// the scene hierarchy down to hitRoot.
        /// </summary>
        private TypeInstanceTracker GetContentInstanceTracker(GameObject hitRoot, JsonWindowFrame contentTabFrame)
        {
            var allInstances = contentTabFrame?.Tracker?.FindChildrenOfType(typeof(ContentInstance)) ?? new List<TypeInstanceTracker>();
            var pathUp = new List<GameObject>();
            GameObject cp = hitRoot;
            // The path excludes the topmost ancestor, since the loop stops at the object with no
            // parent.
            while (cp.transform.parent != null)
            {
                pathUp.Insert(0, cp);
                cp = cp.transform.parent.gameObject;
            }

            TypeInstanceTracker matchedInstance = null;

            foreach (var inst in allInstances)
            {
                var contInst = inst.Value as ContentInstance;
                var contInstGo = CurrentLivePlayer.ReferenceManager.GetGameObject(ProcedureIDSet.RemovePrefix(contInst.UID));
                var index = pathUp.IndexOf(contInstGo);
                if (index >= 0)
                {
                    matchedInstance = inst;
                    // Each match trims the path to the objects below it, so a later instance only
                    // matches if it lies beneath the previous match.
                    pathUp = pathUp.GetRange(index + 1, pathUp.Count - (index + 1));
                }
            }

            return matchedInstance;
        }

        /// <summary>
        /// Returns null when the hierarchy window is not open or has no tracker for that transform.
        /// </summary>
        private TypeInstanceTracker GetObjectListTracker(Component highestNonHitObjectInHierarchy,
            JsonWindow hierarchy)
        {
            var currentObjectTracker = hierarchy?.ActiveFrame.Tracker;

            return currentObjectTracker?.FindChildWithValue(highestNonHitObjectInHierarchy.transform);
        }

        /// <summary>
        /// Resolves a photo booth click to a tracker. A collider clicked for the second time maps
        /// to its own tracker; otherwise the matching transform's tracker is used.
        /// </summary>
        private TypeInstanceTracker GetContentSetupObjectListTracker(Component hitChild, Component highestNonHitObjectInHierarchy,
            JsonWindow contentWindow, bool skipColliderSelection)
        {
            TypeInstanceTracker rootTracker = contentWindow?.ActiveFrame.Tracker;
            var allHierarchy = rootTracker?.FindChildrenOfType(typeof(HierarchyTransformTarget)) ??
                               new List<TypeInstanceTracker>();
            var allColliders = rootTracker?.FindChildrenOfType(typeof(HierarchyColliderTarget)) ??
                               new List<TypeInstanceTracker>();

            // if a collider was clicked again and no other object was hit, select the collider itself
            if (!skipColliderSelection && hitChild is Collider && highestNonHitObjectInHierarchy.transform == hitChild.transform)
            {
                foreach (var colHierTracker in allColliders)
                {
                    var colHierVal = (HierarchyColliderTarget)colHierTracker.Value;
                    if (colHierVal.Collider == hitChild
                        && colHierVal.TryToFindTracker(out var colTracker, true))
                    {
                        return colTracker;
                    }
                }
            }

            foreach (var hierTracker in allHierarchy)
            {
                var hierVal = (HierarchyTransformTarget)hierTracker.Value;
                if (hierVal.TargetTransform == highestNonHitObjectInHierarchy.transform)
                {
                    var contentTracker = hierTracker;
                    // Prefers the tracker the hierarchy target can resolve. It falls back to the
                    // hierarchy entry itself.
                    if (hierVal.TryToFindTracker(out var barTracker, true))
                        contentTracker = barTracker;

                    return contentTracker;
                }
            }

            return null;
        }

        /// <summary>
        /// Shows the top-level window for the setup's root address, or hides it and clears the
        /// inspector when the setup has no root or does not use the top level.
        /// </summary>
        public void SetTopLevel(WindowSetup setup)
        {
            Debug.Log("SetTopLevel " + setup);

            TopHierarchyWindow window = _jsonEditorManager.GetOpenWindow(_topHierachyPrefab) as TopHierarchyWindow;

            // Reset first, so it stays null when the top hierarchy window is not open.
            TopLevelID = null;
            if (window == null)
                return;

            if (setup.TopLevelRoot == null || !setup.UseTopLevel)
            {
                window.gameObject.SetActive(false);
                SetInspectorContent(null, null);
                _jsonEditorManager.RefreshInspectorSelection();
            }
            else
            {
                TopLevelID = setup.TopLevelActivatorID;
                // Resolves the stored address through the undo stack, so the current object is
                // shown even after edits.
                var obj = UndoStack.GetObjectFromAddress(setup.TopLevelRoot);
                // The last ID in the address names the root. An empty address gives null.
                var lastID = setup.TopLevelRoot.Count > 0 ? setup.TopLevelRoot.Last() : null;
                Debug.Log("Setting up toplevelobject " + obj.GetType());
                window.GetFrameFromMode(setup.Mode).SetRootObject(obj.GetType(), obj, lastID, setup.TopLevelRoot);
                window.SetTitle(setup.TopLevelTitle);
                window.SetIcon(setup.TopLevelIcon);
                window.gameObject.SetActive(true);
                _jsonEditorManager.RefreshInspectorSelection();
            }

            // Relayout runs in both branches, because hiding or showing the top-level window
            // changes the space other windows get.
            _jsonEditorManager.RelayoutActiveWindows();
        }

        public TypeInstanceTracker CurrentInspectorTracker { get; set; }

        /// <summary>
        /// Shows the object at the given undo address in a frame of the main tab window and records
        /// the address and frame in CurrentWindowSetup, so the inspector comes back after a mode
        /// switch.
        /// </summary>
        public void SetInspectorContentByPath(List<string> trackerPath, string inspectorFrameID, bool expand = true)
        {
            Debug.Log("SetInspectorContentByPath " + trackerPath.ToStringList() + " : " + (inspectorFrameID ?? "NULL"));
            JsonTabWindow window = _jsonEditorManager.GetOpenWindow(_mainWindowPrefab) as JsonTabWindow;

            if (window == null)
            {
                Debug.Log("No tab window");
                return;
            }
            var data = CurrentWindowSetup;
            // The frame ID is stored even when the path resolves to nothing.
            data.InspectorFrameID = inspectorFrameID;

            object content = null;

            if (!trackerPath.IsNullOrEmpty())
            {
                data.InspectorRoot = trackerPath;
                content = UndoStack.GetObjectFromAddress(trackerPath);
            }

            if (content != null)
            {
                // The root is set on the frame named by the argument, while the tracker stored
                // afterwards comes from the window's active frame.
                window.GetFrameFromId(inspectorFrameID)
                    .SetRootObject(content?.GetType() ?? typeof(string), content, trackerPath.Last(), data.InspectorRoot);

                if (expand)
                {
                    // Expanding highlights, scrolls to and expands the same address in the
                    // top-level window.
                    GetTopLevelWindow().FocusAddress(data.InspectorRoot, FocusHandler.FocusState.Highlight | FocusHandler.FocusState.Scroll | FocusHandler.FocusState.Expand);
                }
            }
            else
            {
                // An unresolved or empty path clears both the stored root and the frame's content.
                data.InspectorRoot = null;
                Debug.Log("Null inspector selection based on trackerPath " + trackerPath.ToStringList() + " frameid " + inspectorFrameID);
                window.GetFrameFromId(inspectorFrameID)
                    ?.SetRootObject(typeof(string), null, null, null);
            }

            CurrentInspectorTracker = window.ActiveFrame?.Tracker;
            _jsonEditorManager.RequestLayout(JsonWindow.LayoutLevel.Structure);
        }

        /// <summary>
        /// Ignores requests for any frame other than the current setup's inspector frame, so
        /// windows cannot take over another frame's inspector.
        /// </summary>
        public void SetInspectorContent(TypeInstanceTracker selectedTracker, string inspectorFrameID, bool expand = true)
        {
            if (inspectorFrameID != CurrentWindowSetup.InspectorFrameID)
                return;

            if (selectedTracker == null)
            {
                SetInspectorContentByPath(null, inspectorFrameID, expand);
                return;
            }

            var trackerPath = selectedTracker.GetUndoIdChain();

            SetInspectorContentByPath(trackerPath, inspectorFrameID, expand);
        }

        /// <summary>
        /// Copies the setup's top-level and inspector fields into the current setup and reapplies
        /// it. The current Mode and StateTarget are kept.
        /// </summary>
        public async void SetFromWindowSetup(WindowSetup setup)
        {
            var data = CurrentWindowSetup;
            data.TopLevelRoot = setup.TopLevelRoot;
            data.TopLevelTitle = setup.TopLevelTitle;
            data.TopLevelActivatorID = setup.TopLevelActivatorID;

            data.InspectorRoot = setup.InspectorRoot;
            data.InspectorFrameID = setup.InspectorFrameID;

            await RefreshWindowSetup();
        }

        /// <summary>
        /// Flushes language data before exporting, so the file contains the latest speech. A failed
        /// export is logged and reported in a popup.
        /// </summary>
        public async Task ExportSpeech(string path)
        {
            var localizedLoader = ManagerState.CurrentProcedureViewer.GetProcedurePlayer().LocalizedLoader;

            await localizedLoader.SaveAllLanguageData(false);

            try
            {
                await VoiceGuidanceImportExport.ExportSpeech(path, _procedure, localizedLoader.AllLanguageBundles);

                MonoSingleton<PopupManager>.Instance.CallFadePopup(new RequestPopupSettings
                {
                    Message = "Successfully exported " + Path.GetFileName(path) + ".",
                    ActiveTime = 3f,
                });
            }
            catch (Exception e)
            {
                Debug.LogError("Export speech failed: " + e.Message);
                Debug.LogException(e);
                MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
                {
                    Header = "Export failed",
                    Message = "An error occurred while exporting speech. Please try again.",
                    MessageType = PopupManager.MessageType.Warning,
                    Buttons = new List<PopupButton>
                    {
                        new PopupButton("Ok"),
                    }
                });
            }
        }

        /// <summary>
        /// Reads speech entries from the file, asks for confirmation if there are warnings, and
        /// applies them as one undoable action. Any exception becomes an error popup.
        /// </summary>
        public async Task ImportSpeech(string path)
        {
            try
            {
                var voiceEntries = VoiceGuidanceImportExport.ImportSpeech(path);

                // An empty result is treated as a format problem and stops the import before any
                // change.
                if (voiceEntries.Count == 0)
                {
                    MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
                    {
                        Header = "Import failed",
                        Message = "No speech entries found in the file. Please ensure that the file is in the correct format.\n\nYou may want to make an export and compare the exported file to the one you want to import.",
                        MessageType = PopupManager.MessageType.Warning,
                        Buttons = new List<PopupButton>
                        {
                            new PopupButton("Ok"),
                        }
                    });
                    return;
                }

                var proceed = await ShowImportSpeechWarningPopup(voiceEntries);
                if (!proceed) 
                    return;

                // Recorded on the undo stack, so the import can be undone like any other edit.
                _jsonEditorManager.Undo.RecordAndPerformAction(new ImportVoiceRecord(voiceEntries, this));

                MonoSingleton<PopupManager>.Instance.CallFadePopup(new RequestPopupSettings
                {
                    Message = "Successfully imported " + Path.GetFileName(path) + ".",
                    ActiveTime = 3f,
                });
            }
            catch (Exception e)
            {
                Debug.LogError("Import speech failed: " + e.Message);
                Debug.LogException(e);
                MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
                {
                    Header = "Import failed",
                    Message = "An error occurred while importing speech. Please check the file and try again.",
                    MessageType = PopupManager.MessageType.Warning,
                    Buttons = new List<PopupButton>
                    {
                        new PopupButton("Ok"),
                    }
                });
            }
        }

        /// <summary>
        /// Returns true without asking when there are no warnings. Otherwise it shows all warnings
        /// and returns true only for Yes.
        /// </summary>
        private async Task<bool> ShowImportSpeechWarningPopup(List<VoiceGuidanceImportExport.VoiceEntry> voiceEntriesInFile)
        {
            var warnings = await VoiceGuidanceImportExport.GetImportSpeechWarnings(
                voiceEntriesInFile, 
                _procedure, 
                ManagerState.CurrentProcedureViewer.GetProcedurePlayer().LocalizedLoader.AllLanguageBundles);
            
            if (!warnings.Any())
                return true;

            var result = await MonoSingleton<PopupManager>.Instance.CallRequestPopupAsync(new RequestPopupSettings
            {
                Header = "Import warning",
                Message = string.Join("\n\n", warnings) + "\n\nDo you want to continue?",
                MessageType = PopupManager.MessageType.Warning,
                Buttons = new List<PopupButton>
                {
                    new PopupButton("No"), 
                    new PopupButton("Yes", btnStyle: StylableButton.ColorTheme.No) 
                },
                BlockingBackgroundSettings = new BlockingBackgroundSettings { DisplayBlockingBackground = true },
            });

            return result == 1;
        }

        /// <summary>
        /// Forwards to the dock, skipped when no dock is assigned.
        /// </summary>
        public void QuickRefresh()
        {
            _dock?.QuickRefresh();
        }

        SynergyPopup _uploadPopup;
        /// <summary>
        /// Opens the publish confirmation, closing any earlier one first. The Publish button closes
        /// the menus and runs SaveToBackend with status and warnings shown.
        /// </summary>
        public void PublishFunction()
        {
            if (_uploadPopup != null)
            {
                _uploadPopup.ClosePopup();
                _uploadPopup = null;
            }

            var popupSettings = new RequestPopupSettings
            {
                Header = "Publish procedure",
                Message = "Publish your work updating all spaces that contain this procedure",
                MessageType = PopupManager.MessageType.Save,
                Buttons = new List<PopupButton>
                {
                    new PopupButton("Cancel"), 
                    new PopupButton("Publish", async () => {
                        CloseMenus();
                        await SaveToBackend();
                    })
                },
                BlockingBackgroundSettings = new BlockingBackgroundSettings { DisplayBlockingBackground = true },
            };

            // A version warning replaces the default message, recolours the Publish button and
            // raises the popup's importance. The button texts stay the same.
            string warningMsg = ProcedureVersioningUtils.GetUploadWarning();

            if (!string.IsNullOrEmpty(warningMsg))
            {
                popupSettings.Message = warningMsg;
                popupSettings.Buttons[0].SetText("Cancel");
                popupSettings.Buttons[1].SetText("Publish");
                popupSettings.Buttons[1].SetColor(StylableButton.ColorTheme.You);
                popupSettings.MessageType = PopupManager.MessageType.Important;
            }

            _uploadPopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(popupSettings);
        }

        /// <summary>
        /// Progress callback for the language file upload. It does nothing when no publish spinner
        /// is open.
        /// </summary>
        private void OnUploadStep(UploadStatus status, float percent)
        {
            _publishProgressPopup?.SetText(CalcSaveText(status, percent));
        }

        /// <summary>
        /// Leaves test play and returns to editing. Passing true keeps the stored window setups and
        /// reshows the hidden windows instead of rebuilding them.
        /// </summary>
        public async void FunctionStopPlaying()
        {
            try
            {

                CloseMenus();
                await EditProcedure(true);
            }
            catch (Exception error)
            {
                Debug.LogException(error);
            }
        }

        /// <summary>
        /// Saves, exits the session and closes the in-world settings UI. The finally block closes
        /// the UI even when saving or exiting fails.
        /// </summary>
        public async void FunctionCloseAndExit()
        {
            try
            {
                try
                {
                    CloseMenus();

                    // Blocks the menu UI before the save, so no other menu action starts while the
                    // session closes.
                    _managerState.BlockMenuUI.Set(true);
                    await SaveCallback(true, "Saving");
                    await Exit();
                }
                catch (Exception error)
                {
                    Debug.LogException(error);
                }
                finally
                {
                    CommonSetupScript.StaticReference.InWorldSettingsUI.CloseAndExitImmediately();
                }
            }
            catch (Exception error)
            {
                Debug.LogException(error);
            }
        }

        /// <summary>
        /// Delegates to the dock, which owns the menus.
        /// </summary>
        public void CloseMenus()
        {
            _dock.CloseMenus();
        }
    }
}
