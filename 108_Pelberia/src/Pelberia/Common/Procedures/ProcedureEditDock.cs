/*
 * Runs a docked toolbar for editing a procedure in a Unity UI. It wires its serialized buttons and
 * a sound toggle to a ProcedureEditor and to shared manager state, and shows or hides itself from
 * that state. Init must run first: it stores the editor and manager state, awaits the
 * content-space and user state singletons, hooks the editor's loaded and closed events, and
 * subscribes to state values so that changes call Refresh. SceneProcedureChanged follows the
 * current procedure viewer and moves its subscription to each new viewer's state. Refresh decides
 * the dock's visibility and the play/stop buttons, then QuickRefresh updates undo/redo, upgrade,
 * the title and the mode groups.
 */
using System.Collections.Generic;
using Common.Audio.Scripts;
using BelvoTo.ContentSystem;
using BelvoTo.Utilities;
using Synergy.SynergyAppState;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Pelberia.Common.Procedures.UI;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using BelvoTo.Synergy.Shared;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Several handlers use _editor and _managerState directly, so they rely on Init having set
    /// both.
    /// </summary>
    public class ProcedureEditDock : MonoBehaviour
    {
        #region Serializefields
        [SerializeField] private TMP_Text _generalText;
        [SerializeField] private GameObject _inSessionGroup;

        [SerializeField] private TMP_Text _procedureNameText;
        [SerializeField] private GameObject _menuGroupOccluder;
        [SerializeField] private GameObject _menuGroup;
        [SerializeField] private GameObject _leftGroup;
        [SerializeField] private RuntimeInfoBar _runtimeInfoBar;
        [SerializeField] private ProcedureSharedWindowBar _windowBar;
        [Header("MainSet Inline Buttons")]
        [SerializeField] private Button _playButton;
        [SerializeField] private Button _stopButton;
        [SerializeField] private Button _undoButton;
        [SerializeField] private Button _redoButton;
        [SerializeField] private Toggle _environmentSoundToggle;
        [SerializeField] private GameObject _environmentSoundOnGraphic;
        [SerializeField] private Button _menuButton;
        [Header("Main menu buttons")]
        [SerializeField] private Button _buttonPlayFromStart;
        [SerializeField] private Button _buttonSaveToWorkspace;
        [SerializeField] private Button _buttonUpgradeProcedure;
        [SerializeField] private Button _buttonOpenHelp;
        [SerializeField] private Button _buttonCloseAndExit;
        [SerializeField] private GameObject _playmodeGroup;
        [SerializeField] private Button _buttonResetToSpawn;
        [SerializeField] private RectTransform _userMenu;
        [SerializeField] private JsonSearchField _searchField;
        [SerializeField] private LanguageChooser _languageChooser;
        [SerializeField] private ProcedurePlayStopGroup _playStopGroup;
        [SerializeField] private Image _reportWarningIcon;
        [SerializeField] private Image _reportErrorIcon;
        #endregion

        #region Serializefields EditSet Buttons
        [Header("EditSet Buttons")]
        [SerializeField] private Button _editCloseButton;
        [SerializeField] private Button _editSaveButton;
        [SerializeField] private Button _editCompareButton;
        #endregion

        /// <summary>
        /// Set by Init; its OnEditorLoaded and OnEditorClosed events are hooked there and unhooked
        /// in OnEditorClosed.
        /// </summary>
        private ProcedureEditor _editor;
        private ProcedureManagerState _managerState;
        private SynergyUserState _userState;

        /// <summary>
        /// Short name of the procedure last seen in SceneProcedureChanged; comparing against it
        /// keeps the not-on-disk warning from repeating for the same procedure.
        /// </summary>
        private string _loadedProcedureName;
        private List<TMP_Dropdown.OptionData> _modeOptions;

        private ContentSpaceManagerState _contentSpaceState;

        /// <summary>
        /// False from Init until OnEditorLoaded fires; while false, Refresh shows the play button
        /// but keeps it non-interactable.
        /// </summary>
        private bool _editorLoaded;
        /// <summary>
        /// Viewer whose state values currently carry the ViewerProcedureChanged subscription; set
        /// to null whenever all subscriptions are cleared, so the next SceneProcedureChanged
        /// subscribes again.
        /// </summary>
        private ProcedureViewer _lastSubscribedViewer;
        private RectTransform _dockRect;

        private const string ProcedureBuilderKnowledgeBaseUrl = "https://docs.example/procedure-builder-help";

        public ProcedureSharedWindowBar WindowBar => _windowBar;
        public ProcedurePlayStopGroup PlayStopGroup => _playStopGroup;

        public JsonSearchField SearchField => _searchField;
        /// <summary>
        /// sizeDelta.y equals the bar's height only when its anchors do not stretch vertically.
        /// </summary>
        public float TotalHeight => _windowBar.GetComponent<RectTransform>().sizeDelta.y;


        #region Buttonlistener


        /// <summary>
        /// Refresh toggles this GameObject active, so listeners are added here and the same set is
        /// removed in OnDisable; that keeps repeated enables from stacking duplicate handlers.
        /// </summary>
        private void OnEnable()
        {
            _buttonSaveToWorkspace?.onClick.AddListener(OnPublishButtonClicked);
            _buttonPlayFromStart?.onClick.AddListener(OnPlayProcedureButtonPressed);
            _buttonUpgradeProcedure?.onClick.AddListener(OnUpgradeProcedureButtonClicked);
            _buttonOpenHelp?.onClick.AddListener(OnOpenHelpClicked);
            _playButton?.onClick.AddListener(OnPlayProcedureButtonPressed);
            _stopButton?.onClick.AddListener(OnStopPlayingButtonPressed);
            _buttonCloseAndExit?.onClick.AddListener(OnCloseAndExit);
            _buttonResetToSpawn?.onClick.AddListener(OnResetToSpawnPosition);
            _menuButton?.onClick.AddListener(OpenMenu);

            // Unlike the buttons, the toggle is not null-conditional and must be assigned.
            _environmentSoundToggle.onValueChanged.AddListener(OnEnvironmentSoundToggled);
            MonoSingleton<EnvironmentSettingsManager>.Instance.OnSettingsChanged += OnEnvironmentSettingsChanged;
            // Settings changes made while the dock was disabled were not received, so the toggle
            // is synced to the current value on each enable.
            UpdateOnEnvironmentSoundToggle();
            
            _undoButton?.onClick.AddListener(OnUndo);
            _redoButton?.onClick.AddListener(OnRedo);
            _editCloseButton?.onClick.AddListener(EditCloseClicked);
            _editSaveButton?.onClick.AddListener(EditSaveClicked);
            _editCompareButton?.onClick.AddListener(EditCompareClicked);
        }

        public void SetCompareButtonState(bool on)
        {
            _editCompareButton?.gameObject.SetActive(on);
        }
        
        /// <summary>
        /// The three edit handlers forward to the content configuration window and do nothing when
        /// the editor returns no window.
        /// </summary>
        private void EditCompareClicked()
        {
            _editor.GetContentConfigurationWindow()?.OnShowReportClicked();
        }
        
        private void EditSaveClicked()
        {
            _editor.GetContentConfigurationWindow()?.SaveClicked();
        }
        
        private void EditCloseClicked()
        {
            _editor.GetContentConfigurationWindow()?.OnCloseClicked();
        }

        private void OnOpenHelpClicked()
        {
            Debug.Log("Button Open Help Clicked");
            // Opens the help page in the platform's default handler for URLs.
            Application.OpenURL(ProcedureBuilderKnowledgeBaseUrl);
        }

        private void OnDisable()
        {
            _buttonSaveToWorkspace?.onClick.RemoveListener(OnPublishButtonClicked);
            _buttonUpgradeProcedure?.onClick.RemoveListener(OnUpgradeProcedureButtonClicked);
            _buttonPlayFromStart?.onClick.RemoveListener(OnPlayProcedureButtonPressed);
            _buttonOpenHelp?.onClick.RemoveListener(OnOpenHelpClicked);
            _playButton?.onClick.RemoveListener(OnPlayProcedureButtonPressed);
            _stopButton?.onClick.RemoveListener(OnStopPlayingButtonPressed);
            _buttonCloseAndExit?.onClick.RemoveListener(OnCloseAndExit);
            _buttonResetToSpawn?.onClick.RemoveListener(OnResetToSpawnPosition);
            MonoSingleton<EnvironmentSettingsManager>.Instance.OnSettingsChanged -= OnEnvironmentSettingsChanged;
            _environmentSoundToggle.onValueChanged.RemoveListener(OnEnvironmentSoundToggled);
            _menuButton?.onClick.RemoveListener(OpenMenu);
            
            _undoButton?.onClick.RemoveListener(OnUndo);
            _redoButton?.onClick.RemoveListener(OnRedo);
            _editCloseButton?.onClick.RemoveListener(EditCloseClicked);
            _editSaveButton?.onClick.RemoveListener(EditSaveClicked);
            _editCompareButton?.onClick.RemoveListener(EditCompareClicked);
        }

        private void OnPlayProcedureButtonPressed()
        {
            // Both the inline play button and the menu's play-from-start button route here.
            _editor?.SaveAndTestPlay(null);
        }

        private async void OnStopPlayingButtonPressed()
        {
            _editor?.FunctionStopPlaying();
        }

        private void OnUndo()
        {
            _editor?.UndoStack?.UserUndo();
        }

        private void OnRedo()
        {
            _editor?.UndoStack?.UserRedo();
        }

        private void OnCloseAndExit()
        {
            _editor?.FunctionCloseAndExit();
        }


        /// <summary>
        /// The user menu is closed before publishing starts, so it is not left open behind later
        /// UI.
        /// </summary>
        private void OnPublishButtonClicked()
        {
            CloseMenus();
            _editor.PublishFunction();
        }

        private void OnUpgradeProcedureButtonClicked()
        {
            CloseMenus();
            _editor.UpgradeProcedureRuntimeVersion(true);
        }

        public void OpenMenu()
        {
            _userMenu.gameObject.SetActive(true);
        }

        public void CloseMenu(GameObject menuGameObject)
        {
            _userMenu.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unlike OpenMenu and CloseMenu, this accepts an unassigned _userMenu.
        /// </summary>
        public void CloseMenus()
        {
            if (_userMenu != null)
            {
                _userMenu.gameObject.SetActive(false);
            }
        }

        #endregion

        /// <summary>
        /// The dock starts inactive; only Refresh turns it back on, once content, user and viewer
        /// state allow it.
        /// </summary>
        public async void Init(ProcedureEditor editor, ProcedureManagerState managerState)
        {
            _editor = editor;
            _editorLoaded = false;
            gameObject.SetActive(false);
            _dockRect = GetComponent<RectTransform>();

            // The window bar receives the play/stop group, and the group receives this dock and
            // the window bar, so both fields need to be assigned before these calls.
            _windowBar?.Init(editor, _playStopGroup);
            _playStopGroup?.Init(this, _windowBar);
            _runtimeInfoBar?.Init(editor);
            _searchField?.Init();
            
            // Clearing first means a second Init does not leave the earlier subscriptions in
            // place.
            SynergyStateManager.ClearAllSubscriptions(this);
            _lastSubscribedViewer = null;
            _managerState = managerState;
            _managerState.BlockMenuUI.Set(false, false);

            // Refresh reads both of these singletons, which is why the editor events are hooked
            // only after the awaits finish.
            _contentSpaceState = await SynergyStateManager.GetSingletonAsync<ContentSpaceManagerState>(this);
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);

            _editor.OnEditorClosed += OnEditorClosed;
            _editor.OnEditorLoaded += OnEditorLoaded;

            Refresh();
            // The first subscription tracks viewer swaps; the second refreshes on any change to
            // the viewer, load state, loading box or menu block.
            SynergyStateManager.Subscribe<ProcedureEditDock>(this, this.SceneProcedureChanged, _managerState.CurrentIProcedureViewer);
            SynergyStateManager.Subscribe<ProcedureEditDock>(this, this.OnMenuStateChanged, _managerState.CurrentIProcedureViewer, _contentSpaceState.LoadState,
                _userState.UserLoadingBoxState, _managerState.BlockMenuUI);
        }
        private void OnEditorLoaded()
        {
            _editorLoaded = true;
            Refresh();
        }

        /// <summary>
        /// Undoes the Init wiring and hides the window bar, play/stop group and menus; a later Init
        /// is needed to wire the dock again.
        /// </summary>
        private void OnEditorClosed()
        {
            _editor.OnEditorClosed -= OnEditorClosed;
            _editor.OnEditorLoaded -= OnEditorLoaded;

            SynergyStateManager.ClearAllSubscriptions(this);
            _lastSubscribedViewer = null;
            this.WindowBar.gameObject.SetActive(false);
            this.PlayStopGroup?.gameObject.SetActive(false);
            CloseMenus();
            _managerState.BlockMenuUI.Set(false, false);
        }

        private void OnResetToSpawnPosition()
        {
            _managerState.ProcedureManager.RestoreSpawnPose();
        }

        private void OnMenuStateChanged()
        {
            Refresh();
        }

        private void ViewerProcedureChanged()
        {
            SceneProcedureChanged();
        }

        public RectTransform DockRect => _dockRect;
        /// <summary>
        /// Runs from the viewer subscription and from ViewerProcedureChanged, so it must handle
        /// both a new viewer and changed values on the same viewer.
        /// </summary>
        private void SceneProcedureChanged()
        {
            Debug.Log("Scene Procedure Changed ");
            var newViewer = _managerState.CurrentProcedureViewer;
            // Subscriptions move only when the viewer object itself changes; a value change on the
            // same viewer skips straight to the name check.
            if (_lastSubscribedViewer != newViewer)
            {
                if (_lastSubscribedViewer != null)
                {
                    // Drops the old viewer's callbacks before the new viewer's state values are
                    // subscribed.
                    SynergyStateManager.Unsubscribe<ProcedureEditDock>(this, ViewerProcedureChanged);
                }
                _lastSubscribedViewer = newViewer;
                if (newViewer != null)
                {
                    var state = newViewer.State;
                    // Any change to the file path, short name, edit mode, backend reference or
                    // ghosted flag reruns this method through ViewerProcedureChanged.
                    SynergyStateManager.Subscribe<ProcedureEditDock>(this, ViewerProcedureChanged, state.EditorProcedureFilePath, state.ProcedureShortName,
                        _managerState.ProcedureEditMode, state.BackendReference, state.Ghosted);
                    if (_languageChooser != null)
                    {
                        // The language chooser is pointed at the new viewer's player only when the
                        // viewer changes.
                        _languageChooser.Init(newViewer.GetProcedurePlayer());
                    }
                }
            }

            if (newViewer != null)
            {
                var state = newViewer.GetState();
                var name = state.ProcedureShortName.Value;
                // Example: switching from procedure A to B, whose folder is empty, shows the
                // warning once; later callbacks while B stays loaded match the stored name and
                // show nothing.
                if (name != _loadedProcedureName)
                {
                    _loadedProcedureName = name;
                    if (String.IsNullOrEmpty(state.EditorProcedureFolder.Value))
                    {
                        // inform user, this procedure is not stored on device in the procedure path
                        PopupManager.Instance.CallFadePopup(new RequestPopupSettings
                        {
                            Header = "Loaded procedure not on disk", Message = _loadedProcedureName + " not on disk", MessageType = PopupManager.MessageType.Warning
                        });
                    }
                }
            }
            else
            {
                // Clearing the name means the same procedure, loaded again later, is checked and
                // warned about again.
                _loadedProcedureName = null;
            }

            Refresh();
        }

        /// <summary>
        /// Hides the dock while the content space is below Loaded, the user loading box is open, or
        /// there is no manager state or viewer; otherwise it shows the dock and sets up the
        /// play/stop buttons.
        /// </summary>
        private void Refresh()
        {
            if (_contentSpaceState.LoadState < ContentSpaceManagerState.SpaceLoadState.Loaded || _userState.UserLoadingBoxState?.Value == SynergyUserState.LoadingBoxState.Opened ||
                _managerState == null || _managerState.CurrentProcedureViewer == null)
            {
                gameObject.SetActive(false);

                _generalText.gameObject.SetActive(true);
                _generalText.text = "";
                _inSessionGroup.SetActive(false);
                _leftGroup.SetActive(false);
                
                // The hidden branch also resets the edit mode to None.
                _managerState?.ProcedureEditMode.Set(ProcedureManagerState.EditMode.None, false);

                SetButtonInteractable(_playButton, false);
                SetButtonInteractable(_stopButton, false);
                SetButtonInteractable(_buttonCloseAndExit, false);

                return;
            }

            gameObject.SetActive(true);

            _generalText.gameObject.SetActive(false);
            _inSessionGroup.SetActive(true);
            _leftGroup.SetActive(true);
            // BlockMenuUI is read directly as a bool here to hide the menu group and disable the
            // menu button and its tooltip.
            _menuGroup.SetActive(!_managerState.BlockMenuUI);
            if (_menuButton != null)
            {
                _menuButton.interactable = !_managerState.BlockMenuUI;
                var tooltip = _menuButton.GetComponent<SynergyTooltipTrigger>();
                if (tooltip != null)
                {
                    tooltip.enabled = !_managerState.BlockMenuUI;
                }
            }

            var hasProcedure = _managerState.CurrentProcedureViewer != null;

            var hasEditRights = false;
            bool editorLoaded = _editorLoaded;
            _procedureNameText.text = "";

            // A ghosted viewer is treated as having no procedure, which disables play and stop.
            if (hasProcedure)
            {
                if (_managerState.CurrentProcedureViewer.State.Ghosted)
                {
                    hasProcedure = false;
                }
            }

            if (hasProcedure)
            {
                hasEditRights = _managerState.ProcedureEditMode.Value == ProcedureManagerState.EditMode.EditOnly;
            }

            // && binds tighter than ||, so play is shown when editing with rights or while the
            // editor is not loaded. Example: loaded and in TestPlay gives hasEditRights false, so
            // stop is shown; not loaded shows play but leaves it non-interactable.
            var showPlayNotStop = hasProcedure && hasEditRights || !editorLoaded;

            ShowButton(_playButton, showPlayNotStop);
            ShowButton(_stopButton, !showPlayNotStop);

            SetButtonInteractable(_playButton, hasProcedure && hasEditRights && editorLoaded);
            // Stop does not depend on edit mode, only on a non-ghosted procedure and a loaded
            // editor.
            SetButtonInteractable(_stopButton, hasProcedure && editorLoaded);
            // Close-and-exit is enabled whenever the dock is visible, even before the editor has
            // loaded.
            SetButtonInteractable(_buttonCloseAndExit, true);

            QuickRefresh();
        }

        private void OnEnvironmentSoundToggled(bool state)
        {
            // The toggle's isOn value is written as the muted flag, so on means muted.
            MonoSingleton<EnvironmentSettingsManager>.Instance.EnvironmentAudioMuted = state;
        }

        private void OnEnvironmentSettingsChanged(EnvironmentSettings settings)
        {
            UpdateOnEnvironmentSoundToggle();
        }

        /// <summary>
        /// SetIsOnWithoutNotify keeps OnEnvironmentSoundToggled from firing, which would write the
        /// setting back and raise OnSettingsChanged again.
        /// </summary>
        private void UpdateOnEnvironmentSoundToggle()
        {
            var state = MonoSingleton<EnvironmentSettingsManager>.Instance.EnvironmentAudioMuted;
            _environmentSoundToggle.SetIsOnWithoutNotify(state);
            _environmentSoundOnGraphic.SetActive(state);
        }

        private void SetButtonInteractable(Button button, bool interactable)
        {
            if (button == null)
            {
                return;
            }

            button.interactable = interactable;
        }
        /// <summary>
        /// Unlike SetButtonInteractable, this expects an assigned button.
        /// </summary>
        private void ShowButton(Button button, bool show)
        {
            button.gameObject.SetActive(show);
        }

        /// <summary>
        /// Public so other code can update undo/redo, the title and the mode groups without
        /// Refresh's visibility checks; it returns early while no procedure is loaded.
        /// </summary>
        public void QuickRefresh()
        {
            if (_managerState.CurrentProcedureViewer == null || _managerState.CurrentProcedureViewer.GetProcedure()==null)
            {
                return;
            }

            if (_editor?.UndoStack != null)
            {
                if (_undoButton != null)
                {
                    // Undo and redo are disabled during TestPlay even when the stack has entries.
                    _undoButton.interactable = _managerState.ProcedureEditMode.Value != ProcedureManagerState.EditMode.TestPlay &&
                                               _editor.UndoStack.CanUndo;
                }
                if (_redoButton != null)
                {
                    _redoButton.interactable = _managerState.ProcedureEditMode.Value != ProcedureManagerState.EditMode.TestPlay &&
                                               _editor.UndoStack.CanRedo;
                }
            }

            if (_buttonUpgradeProcedure != null)
            {
                // The upgrade entry shows only when the editor reports an upgradable runtime
                // version; with no editor it is hidden.
                _buttonUpgradeProcedure.gameObject.SetActive(_editor?.IsProcedureRuntimeVersionUpgradable() ?? false);
            }
            
            _procedureNameText.text =
                _managerState.CurrentProcedureViewer.GetProcedure()
                    ?.Title;

            // Rebuilds the title's grandparent layout at once, so a changed title width reflows
            // the bar in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_procedureNameText.transform.parent.parent.transform as RectTransform);

            // These two lines override Refresh's unconditional _leftGroup activation: the left
            // group shows only in EditOnly and the play-mode group only in TestPlay.
            _playmodeGroup?.gameObject.SetActive(_managerState.ProcedureEditMode.Value == ProcedureManagerState.EditMode.TestPlay);
            _leftGroup?.gameObject.SetActive(_managerState.ProcedureEditMode.Value == ProcedureManagerState.EditMode.EditOnly);
        }

        /// <summary>
        /// Errors take precedence: with both flags true only the error icon shows.
        /// </summary>
        public void SetReportTabState(bool hasWarnings, bool hasErrors)
        {
            _reportWarningIcon.gameObject.SetActive(hasWarnings && !hasErrors);
            _reportErrorIcon.gameObject.SetActive(hasErrors);
        }
    }
}
