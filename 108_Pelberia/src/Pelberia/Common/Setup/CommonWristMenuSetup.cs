/*
 * Wires wrist-menu button events to in-session actions: opening content, equipment, portal and
 * tips browsers, showing list windows, spawning text, measurement, whiteboard and web viewers,
 * handing out pens and erasers, muting, toggling 3D drawing and stepping through procedures.
 * Initialize must run first. It creates the browsers and list windows once, parks them hidden at x
 * = 2000, and subscribes to procedure and alignment state so that changes there close open
 * windows. Opening a window first closes the others through CloseAllBrowserWindows, then moves the
 * chosen window in front of this object with WorldspacePlacer. CreateWristMenu attaches the
 * handler set to a menu's WristMenuFunctions, and DestroyWristMenu detaches the same set.
 */
using Microsoft.MixedReality.Toolkit.Input;
using Photon.Voice.Unity;
using Pelberia.Common.ContentSystem;
using Pelberia.Common.Drawing;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.PerformanceReport;
using Pelberia.Common.Procedures;
using Pelberia.Common.WorldSpaceUI;
using Synergy.Modules.PopupSystem;
using Synergy.Shared;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using static BelvoTo.Common.Multiplayer.WebBrowserViewer;
using BelvoTo.ContentSystem;
using BelvoTo.Synergy.Common.MRTKIntegration;
using BelvoTo.Synergy.Shared.Tools;
using BelvoTo.Synergy.Shared.UI;
using BelvoTo.Synergy.Shared.WristMenu;
using BelvoTo.Utilities;

namespace Pelberia.Common.Setup
{
    /// <summary>
    /// Uses wristmenu spawning instead of preset UI, to be reused by the mobile and XR setups
    /// </summary>
    public class CommonWristMenuSetup : InSessionMenuSetup
    {
        /// <summary>
        /// Selects which static browser SpawnBrowser positions and opens; Content is the only
        /// member that reads the optional content type argument.
        /// </summary>
        public enum SpawnBrowserType
        {
            Content,
            Equipment,
            Portal,
            TipsAndTricks
        }

        /// <summary>
        /// The browser and list window prefabs below are instantiated once in Initialize and kept
        /// hidden, while the screenshot canvas prefab is handed to the function manager on each
        /// capture.
        /// </summary>
        [Header("Content Prefabs")]
        [SerializeField]
        protected GameObject _screenshotCanvasPrefab = null;

        [SerializeField]
        protected SpacePortalBrowser _portalBrowserPrefab = null;

        [SerializeField]
        protected ContentThumbnailBrowser _contentThumbnailBrowserPrefab = null;

        [SerializeField]
        protected EquipmentThumbnailBrowser _equipmentThumbnailBrowserPrefab = null;

        /// <summary>
        /// This prefab and the ones through _iotDataPointListPrefab must carry their matching list
        /// window component somewhere in their hierarchy, because SpawnListWindowInstances finds it
        /// with GetComponentInChildren and casts the result to AbstractListWindow.
        /// </summary>
        [SerializeField]
        protected GameObject _participantListPrefab = null;

        [SerializeField]
        protected GameObject _environmentLockListPrefab = null;

        [SerializeField]
        protected GameObject _spaceReportPrefab = null;

        [SerializeField]
        protected GameObject _iotDeviceListPrefab = null;

        [SerializeField]
        protected GameObject _iotDataPointListPrefab = null;

        /// <summary>
        /// Initialize instantiates this prefab whenever TipsAndTricksWindowInstance is empty and
        /// keeps its TipsAndTricksDisplayer component as the static instance.
        /// </summary>
        [SerializeField]
        protected GameObject _tipsAndTricksPrefab = null;

        [SerializeField]
        private GameObject _webAdressBar = null;

        [SerializeField]
        [Tooltip("Resource path of the laser prefab. The laser prefab must have the LineTool.cs attached.")]
        protected string _laserPrefabResourceString = "Laser";

        [SerializeField]
        [Tooltip("Resource path of the pen prefab. The pen prefab must have the PenbrushScript.cs attached.")]
        protected string _penPrefabResourceString = "Brush";

        /// <summary>
        /// When true, each new pen grab deletes the pen spawned by the previous grab before
        /// spawning another, so only the latest pen exists for undo and redo; when false, earlier
        /// pens stay in the scene and only _currentPen moves to the new one.
        /// </summary>
        [SerializeField]
        private bool _deleteOldPenWhenSpawningNew;

        [Header("Lock/Unlock All")]
        [SerializeField]
        private Sprite _spriteLockAll;

        [SerializeField]
        private Sprite _spriteUnlockAll;

        /// <summary>
        /// Icon on the fade popup raised by OnMuteAllOthers.
        /// </summary>
        [Header("Mute")]
        [SerializeField]
        private Sprite _spriteMute;

        /// <summary>
        /// OnAllow3DDrawing picks one of these two sprites according to the allowed flag for its
        /// fade popup.
        /// </summary>
        [Header("3D Drawing")]
        [SerializeField]
        private Sprite _spriteAllow3DDrawing;

        [SerializeField]
        private Sprite _spriteDisallow3DDrawing;

        [SerializeField]
        protected WristMenu _wristMenu;

        /// <summary>
        /// Refreshed from the common setup on every exit or save click rather than cached once.
        /// </summary>
        protected InWorldSettingsUI _settingsUI;
        protected FunctionManager _functionManager;
        private MultiplayerStateManager _multiplayerStateManager;
        /// <summary>
        /// Pen spawned by the latest pen grab that was not a hand-tracking event; cleared only when
        /// _deleteOldPenWhenSpawningNew removes it.
        /// </summary>
        protected PaintBrushBase _currentPen;
        private InternetBrowserManager _internetBrowserManager;

        /// <summary>
        /// Holds every spawn-able ListWindow and its type definition.
        /// </summary>
        private List<(GameObject windowPrefab, System.Type windowType)> ListWindowDefinitions = null;

        /// <summary>
        /// Holds references to currently spawned ListWindows to call Hide/Show on.
        /// </summary>
        private Dictionary<System.Type, AbstractListWindow> ListWindowInstances = new Dictionary<System.Type, AbstractListWindow>();

        /// <summary>
        /// The last popup of each kind is kept so that a repeated click closes it before raising a
        /// new one, leaving at most one popup of that kind from this class on screen.
        /// </summary>
        private SynergyPopup _muteAllPopup;

        private SynergyPopup _lockContentPopup;

        private SynergyPopup _3DDrawingPopup;

        /// <summary>
        /// Distance handed to WorldspacePlacer when placing list windows; SpawnBrowser passes its
        /// own literal 1.5 for the thumbnail, portal and tips browsers.
        /// </summary>
        [SerializeField]
        private float _windowSpawnDistance = 1.5f;

        /// <summary>
        /// Vertical pivot passed to WorldspacePlacer for both browsers and list windows.
        /// </summary>
        [SerializeField]
        private float _windowVerticalPivot = 1f;

        /// <summary>
        /// Layer mask passed to SetValidUIWorldspacePosition when placing either kind of window.
        /// </summary>
        [SerializeField]
        protected LayerMask _raycastLayerMask = 0;

        /// <summary>
        /// Fetched in Initialize; the unit swap handlers report the chosen unit to the backend
        /// through its callback handler.
        /// </summary>
        private SynergyBackendUserSettings _userBackendState;

        /// <summary>
        /// Assigned inside a WaitForSingleton callback, so it stays null until the procedure state
        /// exists; OnProcedureStateChanged is subscribed only after the assignment.
        /// </summary>
        private ProcedureManagerState _procedureManagerState;

        /// <summary>
        /// Assigned the same deferred way as the procedure state, just before
        /// OnAlignmentStateChange is subscribed.
        /// </summary>
        private AnchorAlignmentState _alignmentState;

        /// <summary>
        /// Static, so every CommonWristMenuSetup shares one instance of each browser; Initialize
        /// creates a browser only while its property is null, and the private setters keep
        /// assignment inside this class.
        /// </summary>
        public static ContentThumbnailBrowser ContentThumbnailBrowserInstance
        {
            get;
            private set;
        }

        public static EquipmentThumbnailBrowser EquipmentThumbnailBrowserInstance
        {
            get;
            private set;
        }

        public static SpacePortalBrowser PortalBrowserInstance
        {
            get;
            private set;
        }

        public static TipsAndTricksDisplayer TipsAndTricksWindowInstance
        {
            get;
            private set;
        }

        /// <summary>
        /// Calls the base first, then caches managers, creates windows and subscribes to state.
        /// Windows exist, parked and hidden, before any wrist button is pressed, so opening one
        /// later only moves and shows it.
        /// </summary>
        public override void Initialize(CommonSetupScript commonSetup)
        {
            base.Initialize(commonSetup);

            _functionManager = commonSetup.FunctionManager;
            _multiplayerStateManager = commonSetup.MultiplayerStateManager;

            // FindObjectOfType returns null when the scene has no InternetBrowserManager;
            // OnBrowserInstanceSpawned checks for that before using it.
            _internetBrowserManager = FindObjectOfType<InternetBrowserManager>();

            // Instantiates and references all ListWindows at once. The used windows will be determined by the WristButton clicked event
            if (ListWindowInstances.Count == 0)
                SpawnListWindowInstances(commonSetup);

            // Spawn thumbnail browser inactive and hidden
            if (ContentThumbnailBrowserInstance == null && _contentThumbnailBrowserPrefab != null)
            {
                // The x = 2000 position keeps the freshly spawned browser out of view until
                // SpawnBrowser moves it in front of this object.
                ContentThumbnailBrowserInstance = Instantiate(_contentThumbnailBrowserPrefab, new Vector3(2000, 0, 0), Quaternion.identity);
                ContentThumbnailBrowserInstance.HideWindow();
            }

            // Spawn thumbnail browser inactive and hidden
            if (EquipmentThumbnailBrowserInstance == null && _equipmentThumbnailBrowserPrefab != null)
            {
                EquipmentThumbnailBrowserInstance = Instantiate(_equipmentThumbnailBrowserPrefab, new Vector3(2000, 0, 0), Quaternion.identity);
                EquipmentThumbnailBrowserInstance.HideWindow();
            }

            if (PortalBrowserInstance == null && _portalBrowserPrefab != null)
            {
                PortalBrowserInstance = Instantiate(_portalBrowserPrefab, new Vector3(2000, 0, 0), Quaternion.identity);
                PortalBrowserInstance.HideWindow();
            }

            if (TipsAndTricksWindowInstance == null)
            {
                TipsAndTricksWindowInstance = Instantiate(_tipsAndTricksPrefab, new Vector3(2000, 0, 0), Quaternion.identity).GetComponent<TipsAndTricksDisplayer>();
                TipsAndTricksWindowInstance.HideWindow();
            }

            _userBackendState = SynergyStateManager.GetSingleton<SynergyBackendUserSettings>(this);

            // WaitForSingleton defers the lookup and subscription until the procedure state
            // exists; the callback then reads the singleton and listens to its edit mode.
            SynergyStateManager.WaitForSingleton<ProcedureManagerState>(this, () =>
            {
                _procedureManagerState = SynergyStateManager.GetSingleton<ProcedureManagerState>(this);
                SynergyStateManager.Subscribe(this, OnProcedureStateChanged, _procedureManagerState.ProcedureEditMode);
            });

            // Same deferral for the anchor alignment state, listening to its AlignmentState value.
            SynergyStateManager.WaitForSingleton<AnchorAlignmentState>(this, () =>
            {
                _alignmentState = SynergyStateManager.GetSingleton<AnchorAlignmentState>(this);
                SynergyStateManager.Subscribe(this, OnAlignmentStateChange, _alignmentState.AlignmentState);
            });
        }

        /// <summary>
        /// Entering content editing or procedure playback first closes the browsers, then hides
        /// every list window. The second call is needed because CloseAllBrowserWindows(Other)
        /// leaves Other-group windows that allow several visible open. Any other edit mode leaves
        /// windows as they are.
        /// </summary>
        private void OnProcedureStateChanged()
        {
            switch (_procedureManagerState.ProcedureEditMode.Value)
            {
                case ProcedureManagerState.EditMode.EDITING_CONTENT:
                    CloseAllBrowserWindows(AbstractListWindow.ListWindowGroup.Other);
                    CloseAllListWindowInstances();
                    break;
                case ProcedureManagerState.EditMode.PLAYING_PROCEDURE:
                    CloseAllBrowserWindows(AbstractListWindow.ListWindowGroup.Other);
                    CloseAllListWindowInstances();
                    break;
            }
        }

        /// <summary>
        /// Once an anchor exists, the four browsers close, along with every list window except
        /// Other-group windows that allow several visible; other alignment states change nothing.
        /// </summary>
        private void OnAlignmentStateChange()
        {
            if (_alignmentState.AlignmentState.Value == AnchorAlignmentState.EAlignmentState.HAS_ANCHOR)
                CloseAllBrowserWindows(AbstractListWindow.ListWindowGroup.Other);
        }

        /// <summary>
        /// called by common setup to push functionality onto wrist menu buttons.
        /// </summary>
        /// <param name="wristMenu"></param>
        protected virtual void CreateWristMenu(WristMenu wristMenu)
        {
            Debug.Log("CreateWristMenu " + GetInstanceID());
            WristMenuFunctions wristFunctions = wristMenu.GetComponent<WristMenuFunctions>();
            wristFunctions.OnExitEvent += FunctionsOnExitEvent;
            wristFunctions.OnSaveEvent += FunctionsOnSaveEvent;
            wristFunctions.OnContentEvent += FunctionsOnContentEvent;
            wristFunctions.OnEquipmentEvent += FunctionsOnEquipmentEvent;
            // The participant, environment list and space report handlers are removed in
            // DestroyWristMenu.
            wristFunctions.OnParticipantListEvent += FunctionsOnParticipantEvent;
            wristFunctions.OnEnvironmentListEvent += FunctionsOnEnvironmentListEvent;
            wristFunctions.OnSpaceReportEvent += FunctionsOnSpaceReportEvent;
            
            // The attention ping and video chat managers are optional on the common setup and
            // register on the menu through their own methods only when present.
            if (_commonSetup.AttentionPingManager != null)
            {
                _commonSetup.AttentionPingManager.AddAttentionPingFunctions(wristFunctions);
            }

            wristFunctions.OnCaptureImageEvent += FunctionsOnCaptureImageEvent;
            wristFunctions.OnTextClickEvent += FunctionsOnTextClickEvent;
            wristFunctions.OnMeasurementClickedEvent += FunctionsOnMeasurementClicked;
            wristFunctions.OnCMSwaplickedEvent += FunctionsOnSwapToCM;
            wristFunctions.OnInchesSwapClickedEvent += FunctionsOnSwapToInches;
            wristFunctions.OnWebBrowserClickEvent += FunctionsOnWebBrowserClickEvent;
            wristFunctions.OnTipsAndTricksEvent += FunctionsOnTipsAndTricksEvent;

            if (_commonSetup.VideoChatUIManager != null)
            {
                _commonSetup.VideoChatUIManager.SubscribeToWristMenu(wristMenu);
            }

            wristFunctions.OnPenColorGrabEvent += FunctionsOnPenGrabEvent;

            wristFunctions.OnBoardClickEvent += FunctionsOnBoardClickEvent;
            wristFunctions.OnEraserGrabEvent += FunctionsOnEraserGrabEvent;

            wristFunctions.OnDrawingMenuGroupClosed += OnDrawingMenuGroupClosed;

            wristFunctions.OnMuteAllOthersEvent += OnMuteAllOthers;
            wristFunctions.On3DDrawingAllowedEvent += OnAllow3DDrawing;
            
            // The four procedure handlers act on whatever procedure viewer is current at click
            // time and do nothing when there is none.
            wristFunctions.ProcedurePanelUpdate += OnProcedurePanelUpdate;
            wristFunctions.ProcedureRepeatSpeakEvent += OnProcedureRepeatSpeakEvent;
            wristFunctions.ProcedurePreviousOperationEvent += OnProcedurePreviousOperationEvent;
            wristFunctions.ProcedureNextOperationEvent += OnProcedureNextOperationEvent;
        }

        /// <summary>
        /// called by common setup to remove all subscribtions from wrist menu
        /// </summary>
        /// <param name="wristMenu"></param>
        protected virtual void DestroyWristMenu(WristMenu wristMenu)
        {
            WristMenuFunctions wristFunctions = wristMenu.GetComponent<WristMenuFunctions>();
            wristFunctions.OnExitEvent -= FunctionsOnExitEvent;
            wristFunctions.OnSaveEvent -= FunctionsOnSaveEvent;
            wristFunctions.OnContentEvent -= FunctionsOnContentEvent;
            wristFunctions.OnEquipmentEvent -= FunctionsOnEquipmentEvent;
            wristFunctions.OnParticipantListEvent -= FunctionsOnParticipantEvent;
            wristFunctions.OnEnvironmentListEvent -= FunctionsOnEnvironmentListEvent;
            wristFunctions.OnSpaceReportEvent -= FunctionsOnSpaceReportEvent;

            if (_commonSetup.AttentionPingManager != null)
            {
                _commonSetup.AttentionPingManager.RemoveAttentionPingFunctions(wristFunctions);
            }

            wristFunctions.OnCaptureImageEvent -= FunctionsOnCaptureImageEvent;
            wristFunctions.OnTextClickEvent -= FunctionsOnTextClickEvent;
            wristFunctions.OnMeasurementClickedEvent -= FunctionsOnMeasurementClicked;
            wristFunctions.OnCMSwaplickedEvent -= FunctionsOnSwapToCM;
            wristFunctions.OnInchesSwapClickedEvent -= FunctionsOnSwapToInches;
            wristFunctions.OnWebBrowserClickEvent -= FunctionsOnWebBrowserClickEvent;
            wristFunctions.OnTipsAndTricksEvent -= FunctionsOnTipsAndTricksEvent;

            if (_commonSetup != null && _commonSetup.VideoChatUIManager != null)
            {
                _commonSetup.VideoChatUIManager.UnsubscribeFromWristMenu(wristMenu);
            }

            wristFunctions.OnPenColorGrabEvent -= FunctionsOnPenGrabEvent;
            wristFunctions.OnEraserGrabEvent -= FunctionsOnEraserGrabEvent;

            wristFunctions.OnBoardClickEvent -= FunctionsOnBoardClickEvent;

            wristFunctions.OnDrawingMenuGroupClosed -= OnDrawingMenuGroupClosed;

            wristFunctions.OnMuteAllOthersEvent -= OnMuteAllOthers;
            wristFunctions.On3DDrawingAllowedEvent -= OnAllow3DDrawing;
            
            wristFunctions.ProcedurePanelUpdate -= OnProcedurePanelUpdate;
            wristFunctions.ProcedureRepeatSpeakEvent -= OnProcedureRepeatSpeakEvent;
            wristFunctions.ProcedurePreviousOperationEvent -= OnProcedurePreviousOperationEvent;
            wristFunctions.ProcedureNextOperationEvent -= OnProcedureNextOperationEvent;
}

        /// <summary>
        /// When the room is ready, the wrist menu returns to its default group.
        /// </summary>
        protected override void OnRoomReady()
        {
            base.OnRoomReady();
            WristMenu.SetDefaultGroupActive();
        }

        /// <summary>
        /// Leaving the room hides the browsers and every list window except Other-group windows
        /// that allow several visible.
        /// </summary>
        protected override void OnLeftRoom()
        {
            base.OnLeftRoom();
            CloseAllBrowserWindows();
        }

        private void FunctionsOnExitEvent()
        {
            // Exit and save delegate the whole flow to the in-world settings UI.
            _settingsUI = _commonSetup.InWorldSettingsUI;
            _settingsUI.ExitSpaceFlow();
        }

        private void FunctionsOnSaveEvent(WristButton obj)
        {
            _settingsUI = _commonSetup.InWorldSettingsUI;
            _settingsUI.SaveSpaceFlow();
        }

        /// <summary>
        /// The ContentSpawner group is passed so list windows in that group that allow several
        /// visible stay open. Image, 360 video, model and their shared variants open the content
        /// browser on that type. PORTAL opens the portal browser, IOT_DEVICE shows the IoT device
        /// list, and any other type only closes windows.
        /// </summary>
        private void FunctionsOnContentEvent(ContentType type)
        {
            CloseAllBrowserWindows(AbstractListWindow.ListWindowGroup.ContentSpawner);

            switch (type)
            {
                case ContentType.IMAGES:
                case ContentType.VIDEO360:
                case ContentType.MODEL:
                case ContentType.SHARED_MODEL:
                case ContentType.SHARED_VIDEO360:
                    SpawnBrowser(SpawnBrowserType.Content, type);
                    break;
                case ContentType.PORTAL:
                    SpawnBrowser(SpawnBrowserType.Portal);
                    break;
                case ContentType.IOT_DEVICE:
                    FunctionsOnIotDeviceListEvent();
                    break;
            }
        }

        /// <summary>
        /// Allows 3rd parties to spawn a browser (Footpedal triggers 360 menu when triggering equipment menu)
        /// </summary>
        /// <param name="type"></param>
        /// <param name="contentType"> The content type of the content browser. Only works for @SpawnBrowserType.Content </param>
        public void SpawnBrowser(SpawnBrowserType type, ContentType? contentType = null)
        {
            var browser = type switch
            {
                SpawnBrowserType.Content => ContentThumbnailBrowserInstance as MonoBehaviour,
                SpawnBrowserType.Portal => PortalBrowserInstance,
                SpawnBrowserType.Equipment => EquipmentThumbnailBrowserInstance,
                SpawnBrowserType.TipsAndTricks => TipsAndTricksWindowInstance,
                _ => null
            };
            if (browser == null)
            {
                return;
            }

            var window = browser.gameObject;

            // Placement starts from this component's position; SetValidUIWorldspacePosition then
            // adjusts the window using the raycast mask, a distance of 1.5 and the vertical pivot.
            window.transform.position = transform.position;
            WorldspacePlacer.SetValidUIWorldspacePosition(window, _raycastLayerMask, false, 1.5f,
                _windowVerticalPivot);

            switch (type)
            {
                case SpawnBrowserType.Content:
                    // Without an explicit type, the content browser opens on models, so
                    // SpawnBrowser(SpawnBrowserType.Content) behaves like passing
                    // ContentType.MODEL.
                    ContentThumbnailBrowserInstance.OpenBrowser(contentType ?? ContentType.MODEL);
                    break;
                case SpawnBrowserType.Equipment:
                    EquipmentThumbnailBrowserInstance.OpenBrowser();
                    break;
                case SpawnBrowserType.Portal:
                    PortalBrowserInstance.LaunchBrowser();
                    break;
                case SpawnBrowserType.TipsAndTricks:
                    TipsAndTricksWindowInstance.OpenWindow();
                    break;
            }
        }

        /// <summary>
        /// Closes with the ContentSpawner group, as the content handler does, before opening the
        /// equipment browser.
        /// </summary>
        private void FunctionsOnEquipmentEvent()
        {
            CloseAllBrowserWindows(AbstractListWindow.ListWindowGroup.ContentSpawner);
            SpawnBrowser(SpawnBrowserType.Equipment);
        }

        /// <summary>
        /// Closes the equipment, model, image, video and ListWindow-based browsers. If @openingListWindowGroup is given, it will not close other windows in the same group
        /// </summary>
        private void CloseAllBrowserWindows(AbstractListWindow.ListWindowGroup openingListWindowGroup = AbstractListWindow.ListWindowGroup.Other)
        {
            if (EquipmentThumbnailBrowserInstance != null)
            {
                EquipmentThumbnailBrowserInstance.HideWindow();
            }

            if (ContentThumbnailBrowserInstance != null)
            {
                ContentThumbnailBrowserInstance.HideWindow();
            }

            if (PortalBrowserInstance != null)
            {
                PortalBrowserInstance.HideWindow();
            }

            if (TipsAndTricksWindowInstance != null)
            {
                TipsAndTricksWindowInstance.HideWindow();
            }

            foreach (AbstractListWindow window in ListWindowInstances.Values)
            {
                if (window.WindowGroup != openingListWindowGroup || !window.AllowMultipleWindowsVisibleInGroup)
                {
                    window.HideWindow();
                }
            }
        }

        /// <summary>
        /// Hides all list windows by calling HideWindow, without using CloseAllBrowserWindows. This prevents cyclic calls, as ListWindows can Close content spawns without hiding themselves.
        /// </summary>
        private void CloseAllListWindowInstances()
        {
            foreach (AbstractListWindow window in ListWindowInstances.Values)
            {
                window.HideWindow();
            }
        }

        /// <summary>
        /// Each list window handler goes through PrepareShowAndGetListWindow, which closes other
        /// windows and positions the instance; the handler then makes it visible.
        /// </summary>
        private void FunctionsOnParticipantEvent()
        {
            var listWindow = PrepareShowAndGetListWindow<ParticipantListWindow>();
            listWindow.ShowWindow();
        }

        public void FunctionsOnEnvironmentListEvent()
        {
            var listWindow = PrepareShowAndGetListWindow<ContentListWindow>();
            listWindow.ShowWindow();
        }

        public void FunctionsOnSpaceReportEvent()
        {
            var listWindow = PrepareShowAndGetListWindow<SpaceReportWindow>();
            listWindow.ShowWindow();
        }

        private void FunctionsOnIotDeviceListEvent()
        {
            var listWindow = PrepareShowAndGetListWindow<IotDeviceListWindow>();
            listWindow.ShowWindow();
        }

        /// <summary>
        /// The button stays non-interactable for the whole countdown so that a second press cannot
        /// start another capture; the callback clears the EventSystem selection and re-enables it.
        /// </summary>
        public void FunctionsOnCaptureImageEvent(WristButton screenshotButton)
        {
            screenshotButton.Button.interactable = false;
            _functionManager.CountdownToScreenShot(_screenshotCanvasPrefab, () =>
            {
                //when screenshot has been made, lift click selection
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                screenshotButton.Button.interactable = true;
            });
        }

        private void FunctionsOnTextClickEvent(WristButton button)
        {
            SpawnTextViewer();
        }

        private void FunctionsOnMeasurementClicked(WristButton button, MeasurementAxisLock lockMode)
        {
            SpawnMeasurementViewers(lockMode);
        }


        /// <summary>
        /// The unit choice goes two ways: to the other participants through the multiplayer state
        /// manager and into this user's backend preference. Inches sends true, centimetres false.
        /// </summary>
        private void FunctionsOnSwapToInches(WristButton button)
        {
            _multiplayerStateManager.SendSwapToInches(true);
            _userBackendState.CallbackHandler.UserSetUsingInches(true);
        }

        private void FunctionsOnSwapToCM(WristButton button)
        {
            _multiplayerStateManager.SendSwapToInches(false);
            _userBackendState.CallbackHandler.UserSetUsingInches(false);
        }

        /// <summary>
        /// Places a new text viewer 1.8 units along the main camera's forward direction, rotated
        /// from that direction, and lets WorldspacePlacer finish placement once ContentBoardSync
        /// reports the spawned viewer id.
        /// </summary>
        private void SpawnTextViewer()
        {
            Transform camTransform = Camera.main.transform;
            Vector3 position = WorldspacePlacer.CalculateIdealPosition(camTransform.forward, camTransform.position, 1.8f);
            Quaternion rotation = WorldspacePlacer.CalculateIdealRotation(camTransform.forward);

            ContentViewerSetup setup = ContentViewerSetup.WrapBackendFileInfo(ContentSpaceManager.GenerateTextViewerFileInfo());
            _commonSetup.ContentBoardSync.SpawnContent(setup, position, rotation, WorldspacePlacer.HandlePlacementOnSpawnSuccess);
        }

        /// <summary>
        /// Spawns two linked measurement viewers at the same starting pose, each with a fresh GUID
        /// id. The first viewer's file info lists the second's id and the second lists none, so the
        /// link is recorded one way. Both use the same axis lock.
        /// </summary>
        private void SpawnMeasurementViewers(MeasurementAxisLock lockMode)
        {
            Transform camTransform = Camera.main.transform;
            Vector3 position = WorldspacePlacer.CalculateIdealPosition(camTransform.forward, camTransform.position, 1.8f);
            Quaternion rotation = WorldspacePlacer.CalculateIdealRotation(camTransform.forward);

            string firstViewerId = System.Guid.NewGuid().ToString();
            string manualViewerId = System.Guid.NewGuid().ToString();

            ContentViewerSetup setup1 =
                ContentViewerSetup.WrapBackendFileInfo(ContentSpaceManager.GenerateMeasurementViewerFileInfo(firstViewerId,
                    new List<string>() {manualViewerId}, lockMode));

            ContentViewerSetup setup2 =
                ContentViewerSetup.WrapBackendFileInfo(ContentSpaceManager.GenerateMeasurementViewerFileInfo(manualViewerId,
                    new List<string>(), lockMode));

            // The as casts expect WrapBackendFileInfo to return a MeasurementViewerSetup for
            // measurement file info, since the next lines dereference both results.
            var measurementViewerSetup1 = setup1 as MeasurementViewerSetup;
            var measurementViewerSetup2 = setup2 as MeasurementViewerSetup;
            measurementViewerSetup1.DisplayInstructions = true;
            measurementViewerSetup2.DisplayInstructions = true;

            // Any lock other than VERTICAL_IN_WORLD counts as horizontal, so VERTICAL_IN_WORLD
            // gives false for both viewers and every other mode gives true.
            bool isHorizontal = lockMode != MeasurementAxisLock.VERTICAL_IN_WORLD;

            // Both callbacks share isHorizontal; the third argument is true for the first viewer
            // and false for the second.
            _commonSetup.ContentBoardSync.SpawnContent(measurementViewerSetup1, position, rotation, viewerId =>
            {
                WorldspacePlacer.HandleMeasurementPlacementOnSpawnSuccess(viewerId, isHorizontal, true);
            });
            _commonSetup.ContentBoardSync.SpawnContent(measurementViewerSetup2, position, rotation, viewerId =>
            {
                WorldspacePlacer.HandleMeasurementPlacementOnSpawnSuccess(viewerId, isHorizontal, false);
            });
        }


        /// <summary>
        /// Closes with the Other group before opening the tips window; the bool argument is not
        /// read.
        /// </summary>
        private void FunctionsOnTipsAndTricksEvent(bool obj)
        {
            CloseAllBrowserWindows(AbstractListWindow.ListWindowGroup.Other);
            SpawnBrowser(SpawnBrowserType.TipsAndTricks);
        }


        private void FunctionsOnWebBrowserClickEvent(WristButton button)
        {
            SpawnWebBrowsesr();
        }

        /// <summary>
        /// Uses the same camera-relative pose as the text viewer and continues in
        /// OnBrowserInstanceSpawned once the viewer exists.
        /// </summary>
        private void SpawnWebBrowsesr()
        {
            Transform camTransform = Camera.main.transform;
            Vector3 position = WorldspacePlacer.CalculateIdealPosition(camTransform.forward, camTransform.position, 1.8f);
            Quaternion rotation = WorldspacePlacer.CalculateIdealRotation(camTransform.forward);

            ContentViewerSetup setup = ContentViewerSetup.WrapBackendFileInfo(ContentSpaceManager.GenerateWebBrowserFileInfo());
            _commonSetup.ContentBoardSync.SpawnContent(setup, position, rotation, OnBrowserInstanceSpawned);
        }

        /// <summary>
        /// When Initialize found a browser manager, the new viewer is requested as the interactive
        /// browser; placement then runs as for other spawned viewers.
        /// </summary>
        private void OnBrowserInstanceSpawned(string viewerId)
        {
            if (_internetBrowserManager != null)
            {
                _internetBrowserManager.RequestActiveBrowser(viewerId, WebBrowserRole.INTERACTIVE);
            }

            WorldspacePlacer.HandlePlacementOnSpawnSuccess(viewerId);
        }

        #region drawing functions

        /// <summary>
        /// Spawns the eraser through ToolManager and, when it carries an EraseBrushBase, makes the
        /// pressed button's transform its return target before calling the subclass hook.
        /// </summary>
        protected void FunctionsOnEraserGrabEvent(WristButton button, BaseEventData data)
        {
            var penObject = ToolManager.StaticReference.SpawnEraser();
            if (penObject.GetComponent<EraseBrushBase>())
            {
                penObject.GetComponent<EraseBrushBase>().LerpBackToPosition = button.gameObject.transform;
            }

            Debug.Log("data event " + data.GetType());
            OnSpawnedEraser(penObject, button, data);
        }

        /// <summary>
        /// Hook for subclasses, called after the eraser is spawned and configured; empty here.
        /// </summary>
        protected virtual void OnSpawnedEraser(GameObject penObject, WristButton button, BaseEventData data)
        {

        }

        /// <summary>
        /// Spawn pen at given slot when pen icon has been clicked
        /// </summary>
        /// <param name="color"></param>
        protected void FunctionsOnPenGrabEvent(WristButton button, BaseEventData data, int color)
        {
            Debug.Log("OnPenGrabEvent " + ((data == null) ? "NULL" : data.GetType().ToString()));
            Color drawingColor = ToolManager.StaticReference.PenColors[color];
            // A hand-tracking event never spawns a pen. From the UI poke source it recolours the
            // brush that owns the poking controller, and from any other hand source the method
            // returns without effect.
            var handEvent = data as HandTrackingInputEventData;
            if (handEvent != null)
            {
                Debug.Log("OnPenGrabEvent "+handEvent.InputSource.SourceName);
                if (handEvent.InputSource.SourceName == "SynergyUIPoke")
                {
                    (handEvent.Controller as SynergyUIPoker).GetComponentInParent<PaintBrushBase>().SetColor(drawingColor);
                }
                return;
            }

            //select the new pen for buttons etc.
            //when we already have a pen for a button and there is a new pen grab event, destroy the pen and replace with a new one. Makes finding right pen for redo/undo easy.
            if (_currentPen != null && _deleteOldPenWhenSpawningNew)
            { //otherwise we have leftover pens around that call Undos etc.
                _currentPen.DeletePen();
                _currentPen = null;
            }

            // The pen's return target is the button's great-grandparent, three levels up from the
            // button.
            GameObject penObject = ToolManager.StaticReference.SpawnDrawingPen();
            _currentPen = penObject.GetComponent<PaintBrushBase>();
            _currentPen.LerpBackToPosition = button.gameObject.transform.parent.parent.parent;
            _currentPen.DrawingColor = drawingColor;
            // Missing event data is only logged; the pen is already spawned and the subclass hook
            // still runs.
            if(data == null || data.selectedObject == null || data.selectedObject.transform == null)
            {
                Debug.Log("Null event data on pengrabevent");
            }
            OnSpawnedPen(penObject, button, data);
        }

        /// <summary>
        /// Hook for subclasses, called after the pen is spawned with its colour and return target;
        /// empty here.
        /// </summary>
        protected virtual void OnSpawnedPen(GameObject penObject, WristButton button, BaseEventData data)
        {

        }

        #endregion


        #region whiteboard functions

        private void FunctionsOnBoardClickEvent(WristButton button)
        {
            // Takes the camera from the virtual GetVRCameraTransform so subclasses can supply
            // another transform, then spawns an empty viewer 1.8 units in front of it.
            Transform camTransform = GetVRCameraTransform();
            Vector3 position = WorldspacePlacer.CalculateIdealPosition(camTransform.forward, camTransform.position, 1.8f);
            Quaternion rotation = WorldspacePlacer.CalculateIdealRotation(camTransform.forward);

            ContentViewerSetup setup = ContentViewerSetup.WrapBackendFileInfo(ContentSpaceManager.GenerateEmptyViewerFileInfo());
            _commonSetup.ContentBoardSync.SpawnContent(setup, position, rotation, WorldspacePlacer.HandlePlacementOnSpawnSuccess);
        }

        /// <summary>
        /// The default is the main camera, the same transform the other viewer spawns use.
        /// </summary>
        protected virtual Transform GetVRCameraTransform()
        {
            return Camera.main.transform;
        }

        /// <summary>
        /// Notify wristfunction when menu got closed
        /// </summary>
        /// <param name="menu"></param>
        protected virtual void OnDrawingMenuGroupClosed(WristMenuGroup menu) { }

        #endregion

        /// <summary>
        /// Sends the mute request through the multiplayer state manager, closes any earlier mute
        /// popup from this class and raises a new fade popup with _spriteMute.
        /// </summary>
        private void OnMuteAllOthers(WristButton obj)
        {
            _multiplayerStateManager.SendMuteMic(-1, true);

            var message = "Participants muted";

            if (_muteAllPopup != null)
                _muteAllPopup.ClosePopup();

            _muteAllPopup = PopupManager.Instance.CallFadePopup(new PopupSettings()
            {
                Message = message,
                Sprite = _spriteMute
            });
        }

        /// <summary>
        /// Writes the flag into the shared session state and broadcasts that state; the popup's
        /// message and sprite both follow the same flag.
        /// </summary>
        private void OnAllow3DDrawing(bool allowed)
        {
            SharedSessionStateManager sessionState = ContentSpaceManager.GetManager<SharedSessionStateManager>();
            sessionState.State.ThreeDeeDrawingAllowed = allowed;
            sessionState.BroadcastState();

            var message = allowed ? "3D drawing allowed" : "3D drawing disallowed";
            var sprite = allowed ? _spriteAllow3DDrawing : _spriteDisallow3DDrawing;

            if (_3DDrawingPopup != null)
                _3DDrawingPopup.ClosePopup();

            _3DDrawingPopup = PopupManager.Instance.CallFadePopup(new PopupSettings()
            {
                Message = message,
                Sprite = sprite
            });
        }

        private void OnProcedurePanelUpdate()
        {
            // The viewer is looked up again on each click rather than cached, so the handler
            // always acts on the current procedure.
            ProcedureViewer procedure = GetProcedureViewer();
            if (procedure == null)
            {
                return;
            }

            procedure.GetProcedureUI().ProcedurePanelUpdatePressed();
        }

        private void OnProcedureRepeatSpeakEvent()
        {
            ProcedureViewer procedure = GetProcedureViewer();
            if (procedure == null)
            {
                return;
            }

            procedure.GetNetworkSync().RequestAllRepeatSpeak();
        }

        private void OnProcedurePreviousOperationEvent()
        {
            ProcedureViewer procedure = GetProcedureViewer();
            if (procedure == null)
            {
                return;
            }

            procedure.GetProcedurePlayer().State.CallbackHandler.UserPreviousStep();
        }

        private void OnProcedureNextOperationEvent()
        {
            ProcedureViewer procedure = GetProcedureViewer();
            if (procedure == null)
            {
                return;
            }

            procedure.GetProcedurePlayer().State.CallbackHandler.UserNextStep();
        }

        /// <summary>
        /// Returns null when the state singleton is unavailable, or when the current viewer is not
        /// a ProcedureViewer, because of the as cast.
        /// </summary>
        private ProcedureViewer GetProcedureViewer()
        {
            ProcedureManagerState stateSingleton = SynergyStateManager.GetSingleton<ProcedureManagerState>(true);

            if (stateSingleton == null)
            {
                return null;
            }

            return stateSingleton.CurrentIProcedureViewer.Value as ProcedureViewer;
        }

        /// <summary>
        /// Shows wrist menu
        /// </summary>
        protected virtual void ShowWristMenu()
        {
            // Unlike HideWristMenu, this dereferences _wristMenu without a null check.
            _wristMenu.Show();
        }

        /// <summary>
        /// Hides wrist menu
        /// </summary>
        protected virtual void HideWristMenu()
        {
            // The null-conditional skips an unassigned _wristMenu.
            _wristMenu?.Hide();
        }

        /// <summary>
        /// Spawns all existing ListWindow-based browsers, hides them and prepares them for later functions to call ShowWindow on them.
        /// </summary>
        /// <param name="commonSetup"></param>
        private void SpawnListWindowInstances(CommonSetupScript commonSetup)
        {
            // Define all ListWindows
            ListWindowDefinitions = new List<(GameObject windowPrefab, System.Type windowType)>
            {
                // Instantiates and hides all ListWindows
                (_participantListPrefab, typeof(ParticipantListWindow)),
                (_environmentLockListPrefab, typeof(ContentListWindow)),
                (_spaceReportPrefab, typeof(SpaceReportWindow)),
                (_iotDeviceListPrefab, typeof(IotDeviceListWindow)),
                (_iotDataPointListPrefab, typeof(IotDataPointListWindow))
            };

            foreach ((GameObject windowPrefab, System.Type windowType) windowDefinition in ListWindowDefinitions)
            {
                GameObject windowPrefab = windowDefinition.windowPrefab;
                System.Type windowType = windowDefinition.windowType;

                // The explicit cast is needed because the non-generic GetComponentInChildren
                // returns Component.
                AbstractListWindow instantiatedWindow = (AbstractListWindow)Instantiate(windowPrefab, new Vector3(2000, 0, 0), Quaternion.identity).GetComponentInChildren(windowType);
                instantiatedWindow.Initialize(commonSetup);
                instantiatedWindow.HideWindow();
                ListWindowInstances.Add(windowType, instantiatedWindow);
            }

            // IotDataPointListWindow needs a reference to IotDeviceListWindow
            IotDeviceListWindow iotDeviceListWindow = (IotDeviceListWindow)ListWindowInstances[typeof(IotDeviceListWindow)];
            IotDataPointListWindow iotDataPointListWindow = (IotDataPointListWindow)ListWindowInstances[typeof(IotDataPointListWindow)];
            iotDeviceListWindow.IotDataPointListWindow = iotDataPointListWindow;
        }

        /// <summary>
        /// Closes all other browser instances and prepares the given ListWindow instance to be shown.
        /// This method takes care of closing other non-ListWindow-based browsers.
        /// </summary>
        /// <typeparam name="T">The ListWindow subclass to show/prepare</typeparam>
        /// <returns>The prepared ListWindow instance</returns>
        private T PrepareShowAndGetListWindow<T>() where T : AbstractListWindow
        {
            T concreteInstance;

            if (ListWindowInstances.ContainsKey(typeof(T)))
            {
                concreteInstance = ListWindowInstances[typeof(T)] as T;
            }
            else
            {
                return default;
            }

            CloseAllBrowserWindows(concreteInstance.WindowGroup);
            concreteInstance.transform.position = transform.position;
            WorldspacePlacer.SetValidUIWorldspacePosition(concreteInstance.gameObject, _raycastLayerMask, false, _windowSpawnDistance,
                _windowVerticalPivot);

            return concreteInstance;
        }
    }
}
