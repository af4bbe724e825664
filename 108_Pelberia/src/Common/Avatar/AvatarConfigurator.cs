/*
 * Runs the avatar customization menu. Init first subscribes to shared state holders. From then on
 * the menu opens or closes as the user flow state changes, and it fetches the list of avatar
 * visual content once login is far enough along. That list goes to four sub menus, which check the
 * current avatar settings against it. While the menu is open, a preview avatar is shown, either as
 * a rendered texture on 2D platforms or in a scene holder in VR, and it turns when dragged. Saving
 * sends any new display name and stores the settings, while closing without a saved backend name
 * shows a warning popup instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Avatar.Scripts;
using Pelberia.Common.Multiplayer.Avatars;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Modules.SynergyXR_SynergyAppState;
using Pelberia.Common;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Setup;
using Synergy.SynergyAppState;
using Synergy.SynergyAppState.Avatars;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.UiKeyboard;
using BelvoTo.Utilities;

namespace Common.Avatar
{
    /// <summary>
    /// Works as a CanvasGroupMenu and as the callback handler of the AvatarConfiguratorState it
    /// creates and publishes in InitStateHolders.
    /// </summary>
    public class AvatarConfigurator : CanvasGroupMenu, AvatarConfiguratorState.ICallbackHandler
    {
        /// <summary>
        /// PopulateSubMenuList gathers these four in the order face, hair, clothes, accessories.
        /// They and their SubMenuCanvas are used without null checks, so each must be assigned.
        /// </summary>
        [Header("Sub Menus")]
        [SerializeField] private AvatarConfiguratorSubMenu _faceMenu = null;
        [SerializeField] private AvatarConfiguratorSubMenu _hairMenu = null;
        [SerializeField] private AvatarConfiguratorSubMenu _clothesMenu = null;
        [SerializeField] private AvatarConfiguratorSubMenu _accesoriesMenu = null;
        [Header("Sub Menu Open Buttons")]
        [SerializeField] private AvatarSideMenuButton _faceButton = null;
        [SerializeField] private AvatarSideMenuButton _hairButton = null;
        [SerializeField] private AvatarSideMenuButton _clothesButton = null;
        [SerializeField] private AvatarSideMenuButton _accessoriesButton = null;
        [Header("Avatar Preview VR")]
        [SerializeField] private AvatarScroller _avatarScroller = null;
        [SerializeField] private Transform _localAvatarHolder = null;
        [Header("Avatar Preview 2D")]
        [SerializeField] private float _avatarDragAngle2D = 210;
        [SerializeField] private RawImage _avatarImage = null;
        [SerializeField] private DragSensor _avatarDragHandler = null;
        /// <summary>
        /// VR counterpart of _avatarDragAngle2D, copied into _avatarDragAngle by
        /// ShowVrPreviewAvatar.
        /// </summary>
        [SerializeField] private float _avatarDragAngleVr = 30;
        /// <summary>
        /// Resting yaw of the preview. A drag is shown as an offset from it, and OnAvatarDragEnd
        /// folds the offset in and wraps the result into [0, 360).
        /// </summary>
        private float _avatarDragAngle;
        [SerializeField] private TMP_InputField _avatarDisplayName = null; 
        [Header("Other")]
        [SerializeField] private Button _saveButton = null;
        [SerializeField] private Button _closeButton = null;
        [SerializeField] private Button _closeCrossButton = null;
        [SerializeField] private Sprite _fallbackThumbnail = null;
        /// <summary>
        /// Set by ShowPreviewAvatar and cleared when the preview is hidden. Show and hide both
        /// check it, so neither runs twice in a row.
        /// </summary>
        private SynergyAvatar _previewAvatar;

        private SynergyAvatarManager _avatarManager;
        private AvatarCameraBox _avatarCameraBox;
        private StorageManager _storageManager;

        private readonly List<AvatarConfiguratorSubMenu> _configuratorSubMenus = new List<AvatarConfiguratorSubMenu>();

        private SynergyUserState _userState;
        private SynergyBackendUserSettings _userBackendSettings;
        private AvatarState _avatarState;
        private PlatformState _platformState;
        
        private AvatarConfiguratorState _configuratorState;

        private AvatarSideMenuButton _activeSideMenuButton;

        /// <summary>
        /// Declared async void, so callers cannot await it. Until the awaits inside finish, the
        /// buttons, the preview and _keyboardManager are not set up, which is why the later code
        /// checks _keyboardManager for null.
        /// </summary>
        public async void Init(SynergyAvatarManager avatarManager, StorageManager storageManager)
        {
            _storageManager = storageManager;
            _avatarManager = avatarManager;

            // Filled before the first await, so a content reply that comes in through a state
            // subscription already finds the sub menus.
            PopulateSubMenuList();

            await InitStateHolders();

            CloseAllCanvasGroups();
            SetButtonCallbacks();
            // Reads _avatarState, which is assigned only inside InitStateHolders, so this call
            // must stay after that await.
            InitPreviewAvatars();

            CommonSetupScript commonSetup = CommonSetupScript.StaticReference;
            _keyboardManager = commonSetup.KeyboardManager;
        }

        /// <summary>
        /// Raised by one for each content request, and each callback carries the value it started
        /// with. Example: request 1 then request 2 go out, and the reply to 1 arrives last; its 1
        /// differs from 2, so it is dropped.
        /// </summary>
        private int _requestCounter;

        /// <summary>
        /// True once the backend holds a non-empty display name. This decides whether the cross
        /// button shows and whether closing without saving is allowed.
        /// </summary>
        private bool HasBackendSavedName()
        {
            return !string.IsNullOrEmpty(_userBackendSettings.UserDisplayName.Value);
        }

        /// <summary>
        /// Uses the override or the backend name, trimmed. A blank result shows the placeholder: "
        /// Ann " becomes "Ann", and "   " becomes PleaseEnterNameText. SetTextWithoutNotify keeps
        /// OnAvatarInputFieldChanged from firing, so _renamedAvatarName is not overwritten.
        /// </summary>
        private void SetAvatarName(string overrideName = null)
        {
            var nameStr = (overrideName ?? _userBackendSettings.UserDisplayName.Value).Trim();
            _avatarDisplayName.SetTextWithoutNotify(string.IsNullOrEmpty(nameStr) ? PleaseEnterNameText : nameStr);
        }

        private void PopulateSubMenuList()
        {
            _configuratorSubMenus.AddRange(new []
            {
                _faceMenu,
                _hairMenu, 
                _clothesMenu, 
                _accesoriesMenu
            });
        }

        /// <summary>
        /// Last accepted content list. It becomes an empty list after a logout.
        /// </summary>
        private List<BackendFileInfo> _avatarVisuals;

        /// <summary>
        /// Tag filter that goes with every avatar visual listing request.
        /// </summary>
        private static readonly List<string> _requiredTags = new List<string> { "|sxr|avatarvisual" };
        /// <summary>
        /// Captures the new counter value in both callbacks so OnAllContentListed and
        /// ErrorListingAllContent can detect replies that are out of date.
        /// </summary>
        private void GetUnfilteredModels()
        {
            _requestCounter += 1;
            var callCount = _requestCounter;
            
            MonoSingleton<ContentSpaceManager>.Instance.ListAllContentOfType(
                ContentType.AvatarVisual,
                (list) => { OnAllContentListed(list, callCount); },
                _requiredTags,
                (msg) => { ErrorListingAllContent(msg.ErrorText, callCount); });
        }

        /// <summary>
        /// True while a listing request is current: set when login reaches PartialLoggedIn, cleared
        /// on a listing error or a logout. While it is false, successful replies are thrown away.
        /// </summary>
        private bool _visualsRequestValid;
        /// <summary>
        /// Accepts a reply only if it is the latest request and the request is still valid. A null
        /// list counts as empty, and the sub menus are rebuilt before settings are validated
        /// against the new content.
        /// </summary>
        private void OnAllContentListed(List<BackendFileInfo> foundModels, int callCount)
        {
            if (callCount != _requestCounter)
            {
                return;
            }

            if (!_visualsRequestValid)
            {
                return;
            }

            if (foundModels == null)
            {
                foundModels = new List<BackendFileInfo>();
            }

            _avatarVisuals = foundModels;
            InitializeSubMenus();
            ValidateSettings();
        }

        void InitializeSubMenus()
        {
            Debug.Log("Initializing menus with " + _avatarVisuals.Count + " assets");
            foreach (var subMenu in _configuratorSubMenus)
            {
                subMenu.Initialize(_avatarManager, _avatarVisuals);
            }
        }
        
        /// <summary>
        /// Lets each sub menu adjust the current settings. It compares the object ids before and
        /// after in order, and fires the shared change callback only when they differ. With no
        /// current settings it does nothing.
        /// </summary>
        void ValidateSettings()
        {
            var settings = _avatarManager.CurrentSettings;
            if (settings == null)
            {
                return;
            }

            // Snapshot taken before any sub menu gets the chance to change the settings.
            var prevIds = settings.GetObjectIds();
            
            foreach(var subMenu in _configuratorSubMenus)
            {
                subMenu.ValidateSettings(settings);
            }

            if (!prevIds.SequenceEqual(settings.GetObjectIds()))
            {
                MonoSingleton<CurrentPlayerSettings>.Instance.AvatarSettings.TriggerChangeCallback();
            }
        }

        /// <summary>
        /// Stale errors are ignored. Clearing the flag lets the next login state change at or above
        /// PartialLoggedIn start a fresh request.
        /// </summary>
        void ErrorListingAllContent(string errorMessage, int callCount)
        {
            if (callCount != _requestCounter)
            {
                return;
            }

            Debug.LogError("AvatarConfigurator: Could not list avatar content. " + errorMessage);
            _visualsRequestValid = false;
        }

        private void InitPreviewAvatars()
        {
            Init2dAvatarPreview();
            InitVrAvatarPreview();
        }

        /// <summary>
        /// Replaces the manager passed to Init with the one held in AvatarState, and takes the
        /// camera box from it. The drag handlers are hooked up on every platform.
        /// </summary>
        private void Init2dAvatarPreview()
        {
            _avatarManager = _avatarState.Manager.Value;
            _avatarCameraBox = _avatarManager.CameraBox;
            Init2dAvatarDragHandler();
        }

        private void Init2dAvatarDragHandler()
        {
            _avatarDragHandler.OnDragStart += OnAvatarDragStart;
            _avatarDragHandler.OnDragEnd += OnAvatarDragEnd;
            _avatarDragHandler.OnUpdateDrag += OnAvatarDrag;
        }

        /// <summary>
        /// The VR scroller stays hidden until ShowVrPreviewAvatar turns it on.
        /// </summary>
        void InitVrAvatarPreview()
        {
            _avatarScroller.gameObject.SetActive(false);
            _avatarScroller.Initialize();
        }

        /// <summary>
        /// Removes every state subscription registered with this object as owner, including the
        /// AvatarSettings one made in ShowPreviewAvatar.
        /// </summary>
        private void OnDestroy()
        {
            if (_keyboardManager != null)
            {
                _keyboardManager.ReleaseFocus();
            }

            SynergyStateManager.ClearAllSubscriptions<AvatarConfigurator>(this);
        }

        /// <summary>
        /// Publishes the configurator state and subscribes to it before any singleton is awaited.
        /// Each singleton is then fetched in turn, and its subscriptions are added right after it
        /// arrives.
        /// </summary>
        private async Task InitStateHolders()
        {
            _configuratorState = new AvatarConfiguratorState() { CallbackHandler = this };
            _configuratorState.Publish(true);

            SynergyStateManager.Subscribe<AvatarConfigurator>(this, OnMenuOpenStateChanged, _configuratorState.MenuOpenState);
            SynergyStateManager.Subscribe<AvatarConfigurator>(this, OnMenuTypeChanged, _configuratorState.MenuType);
            
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
            SynergyStateManager.Subscribe<AvatarConfigurator>(this, OnFlowStateChanged, _userState.UserFlowState, _userState.UserIntroSubState);
            SynergyStateManager.Subscribe<AvatarConfigurator>(this, OnLoginStateChanged, _userState.UserLoginState);
            
            _userBackendSettings = await SynergyStateManager.GetSingletonAsync<SynergyBackendUserSettings>(this);
            SynergyStateManager.Subscribe<AvatarConfigurator>(this, OnUserDisplayNameChanged, _userBackendSettings.UserDisplayName);

            _avatarState = await SynergyStateManager.GetSingletonAsync<AvatarState>(this);
            
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);

            // The cross button shows only once a backend name exists. OnUserDisplayNameChanged
            // updates it later.
            EditCloseButtonStates();
        }
        
        private void EditCloseButtonStates()
        {
            _closeCrossButton.gameObject.SetActive(HasBackendSavedName());
        }

        private void OnUserDisplayNameChanged()
        {
            SetAvatarName();
            EditCloseButtonStates();
        }

        /// <summary>
        /// MenuType is subscribed before _userState is fetched, hence the null-conditional checks:
        /// while _userState is null the test fails and the method returns. Outside the configurator
        /// flow, or the intro configurator sub-state, nothing changes.
        /// </summary>
        private void OnMenuTypeChanged()
        {
            if (!(_userState?.UserFlowState.Value == SynergyUserState.FlowState.AvatarConfigurator
                || (_userState?.UserFlowState.Value == SynergyUserState.FlowState.Intro 
                && _userState?.UserIntroSubState.Value == SynergyUserState.IntroSubState.AvatarConfigurator)))
            {
                return;
            }

            switch (_configuratorState.MenuType.Value)
            {
                case AvatarMenuType.Face:
                    OpenCanvasGroup(_faceMenu.SubMenuCanvas);
                    SetActiveMenuButton(_faceButton);
                    break;
                case AvatarMenuType.Hair:
                    OpenCanvasGroup(_hairMenu.SubMenuCanvas);
                    SetActiveMenuButton(_hairButton);
                    break;
                case AvatarMenuType.Clothes:
                    OpenCanvasGroup(_clothesMenu.SubMenuCanvas);
                    SetActiveMenuButton(_clothesButton);
                    break;
                case AvatarMenuType.Accessories:
                    OpenCanvasGroup(_accesoriesMenu.SubMenuCanvas);
                    SetActiveMenuButton(_accessoriesButton);
                    break;
            }
        }

        /// <summary>
        /// Subscribed, but takes no action.
        /// </summary>
        private void OnMenuOpenStateChanged()
        {
        }

        /// <summary>
        /// Compares against PartialLoggedIn, so it depends on the order of the LoginState enum. A
        /// request starts only on the way up, and content is cleared only on the way down.
        /// </summary>
        private void OnLoginStateChanged()
        {
            Debug.Log("AvatarConfig LoginStateChanged " + _userState.UserLoginState.Value);
            if (_userState.UserLoginState.Value >= SynergyUserState.LoginState.PartialLoggedIn && !_visualsRequestValid)
            {
                Debug.Log("AvatarConfig requestbranch");
                Debug.Log("AvatarConfig Actually requesting");
                // Set before the request, or its reply would fail the _visualsRequestValid check
                // and be dropped.
                _visualsRequestValid = true;
                GetUnfilteredModels();
            }
            else if (_userState.UserLoginState < SynergyUserState.LoginState.PartialLoggedIn && _visualsRequestValid)
            {
                Debug.Log("AvatarConfig Actually clearing");
                // Passes the current counter so the staleness check passes, and runs while the
                // flag is still true. Only afterwards is the flag cleared, which also drops any
                // reply still on its way.
                OnAllContentListed(new List<BackendFileInfo>(), _requestCounter);
                _visualsRequestValid = false;
            }
        }

        /// <summary>
        /// Wires each UI control once. The side buttons only change the shared MenuType state.
        /// </summary>
        private void SetButtonCallbacks()
        {
            _saveButton.onClick.AddListener(OnSaveButtonPressed);
            _closeButton.onClick.AddListener(OnCloseButtonPressed);
            _closeCrossButton.onClick.AddListener(OnCloseButtonPressed);

            _faceButton.GetButton().onClick.AddListener(OnFaceButtonPressed);
            _hairButton.GetButton().onClick.AddListener(OnHairButtonPressed);
            _clothesButton.GetButton().onClick.AddListener(OnClothesButtonPressed);
            _accessoriesButton.GetButton().onClick.AddListener(OnAccessoriesButtonPressed);

            _avatarDisplayName.onValueChanged.AddListener(OnAvatarInputFieldChanged);
            _avatarDisplayName.onSelect.AddListener(ONAvatarInputFieldSelected);
        }

        private void OnFlowStateChanged()
        {
            HandleMenuActiveState();
        }

        /// <summary>
        /// Opens on the AvatarConfigurator flow. It also opens in the intro configurator sub-state,
        /// but only with no autolaunch and outside auto test mode; every other case closes the menu
        /// immediately without awaiting.
        /// </summary>
        private void HandleMenuActiveState()
        {
            if (_userState.UserFlowState.Value == SynergyUserState.FlowState.AvatarConfigurator ||
                (_userState.UserFlowState.Value == SynergyUserState.FlowState.Intro &&
                _userState.UserIntroSubState.Value == SynergyUserState.IntroSubState.AvatarConfigurator &&
                _userState.AutolaunchState.Value == SynergyUserState.EAutolaunchState.None &&
                !_userState.AutoTestMode.Value))
            {
                OpenMenu();
            }
            else
            {
                CloseMenu(true);
            }
        }

        /// <summary>
        /// Guard that lets OpenMenu and CloseMenu run only on a real change of state.
        /// </summary>
        private bool _menuIsOpen;
        /// <summary>
        /// Order matters here. Settings are validated against the loaded visuals before the preview
        /// spawns from them, and the pending rename is cleared before the field is refilled.
        /// </summary>
        public override void OpenMenu(bool immediately = false)
        {
            if (_menuIsOpen)
            {
                return;
            }
            _menuIsOpen = true;

            base.OpenMenu(immediately);
            ValidateSettings();
            ShowPreviewAvatar();
            // Goes through shared state, so the face canvas and button appear through
            // OnMenuTypeChanged, and only when the flow state allows it.
            SetAvatarMenuType(AvatarMenuType.Face);
            _renamedAvatarName = null;
            SetAvatarName();
            SetButtonInteractableStates();
        }

        /// <summary>
        /// Save is enabled only for text that is non-empty and is not the placeholder.
        /// Whitespace-only text passes here, but OnSaveButtonPressed does not send a blank name.
        /// </summary>
        private void SetButtonInteractableStates()
        {
            var okName = !string.IsNullOrEmpty(_avatarDisplayName.text)
                         && _avatarDisplayName.text != PleaseEnterNameText;

            _saveButton.interactable = okName;
        }

        /// <summary>
        /// Hides the preview before awaiting the base close animation, then clears UI selection. It
        /// resets the flow state and the intro sub-state together and releases the keyboard.
        /// </summary>
        public override async Task CloseMenu(bool immediately = false)
        {
            if (!_menuIsOpen)
            {
                return;
            }
            _menuIsOpen = false;
            
            if (_activeSideMenuButton != null)
            {
                DeselectActiveButton();
            }

            _activeSideMenuButton = null;

            HidePreviewAvatar();
            await base.CloseMenu(immediately);

            EventSystem.current.SetSelectedGameObject(null);

            // CallbackAsOne groups the two state writes into one callback pass.
            SynergyStateManager.CallbackAsOne(() =>
            {
                _userState.UserFlowState.Set(SynergyUserState.FlowState.None, false);
                _userState.UserIntroSubState.Set(SynergyUserState.IntroSubState.None, false);
            });

            if (_keyboardManager != null)
            {
                _keyboardManager.ReleaseFocus();
            }
        }

        /// <summary>
        /// Closes the four sub menu canvases immediately on top of the base groups.
        /// </summary>
        protected override void CloseAllCanvasGroups()
        {
            base.CloseAllCanvasGroups();
            CloseCanvasGroup(_faceMenu.SubMenuCanvas, true, true);
            CloseCanvasGroup(_hairMenu.SubMenuCanvas, true, true);
            CloseCanvasGroup(_clothesMenu.SubMenuCanvas, true, true);
            CloseCanvasGroup(_accesoriesMenu.SubMenuCanvas, true, true);
        }
        
        /// <summary>
        /// Spawns the preview from the backend AvatarSettings and stops if spawning fails. It
        /// subscribes to settings changes, sets up the platform view, and then applies the yaw that
        /// the platform branch has just reset.
        /// </summary>
        private void ShowPreviewAvatar()
        {
            if (_previewAvatar != null)
            {
                Debug.LogWarning("AvatarConfigurator: Preview Avatar is already set up.");
                return;
            }

            Debug.Log("Got AvatarSettings from backendData");
            var settings = _userBackendSettings.AvatarSettings.Value;
            if (!_avatarManager.TrySpawnAvatarModel(settings, out _previewAvatar))
            {
                Debug.LogError("AvatarConfigurator: Could not spawn Preview Avatar model. Aborting.");
                return;
            }

            SynergyStateManager.Subscribe<AvatarConfigurator>(this, OnAvatarSettingsChanged, _userBackendSettings.AvatarSettings);

            if (_platformState.Is2dPlatform.Value)
            {
                Setup2dPreviewAvatar();
            }
            else
            {
                ShowVrPreviewAvatar();
            }
            _avatarCameraBox.SetAvatarAngle(_avatarDragAngle);
        }

        /// <summary>
        /// Renders the avatar into a 1050x1050 texture with a transparent background, shown in the
        /// RawImage; no scene holder is used.
        /// </summary>
        private void Setup2dPreviewAvatar()
        {
            _avatarCameraBox.OpenAvatarCamera(_previewAvatar,
                new CameraBoxSettings
                {
                    CameraSize = 0.4f,
                    HaloSize = new Vector2(90, 90),
                    ShowHalo = true,
                    AvatarTexture = AvatarCameraBox.GetTexture(1050, 1050),
                    LocalHolderParent = null,
                    ShowHands = false,
                    TransparentBackground = true,
                    LocalScaleFactor = 1
                });

            _avatarImage.texture = _avatarCameraBox.GetAvatarTexture();
            _avatarDragAngle = _avatarDragAngle2D;
        }

        /// <summary>
        /// Places the camera box avatar under _localAvatarHolder and shows the scroller, with the
        /// VR starting yaw.
        /// </summary>
        private void ShowVrPreviewAvatar()
        {
            _avatarCameraBox.OpenAvatarCamera(_previewAvatar, new CameraBoxSettings()
            {
                LocalHolderParent = _localAvatarHolder,
                ShowHands = false,
                ShowHalo = true,
                TransparentBackground = true,
                LocalScaleFactor = 1,
                AvatarTexture = AvatarCameraBox.GetTexture(1050, 1050),
                HaloSize = new Vector2(90, 90)
            });
            _avatarScroller.gameObject.SetActive(true);
            _avatarDragAngle = _avatarDragAngleVr;
        }

        /// <summary>
        /// The settings object whose events are currently subscribed, kept so it can be
        /// unsubscribed when the backend value changes.
        /// </summary>
        private AvatarSettings _avatarSettings;

        /// <summary>
        /// The same instance is ignored. For a new one, the handlers move from the old instance to
        /// the new one, so edits and color changes reach the preview avatar.
        /// </summary>
        private void OnAvatarSettingsChanged()
        {
            Debug.Log("Conf OnAvatarSettingsChanged");
            var newSettings = _userBackendSettings.AvatarSettings.Value;
            if (_avatarSettings == newSettings)
            {
                return;
            }

            if (_avatarSettings != null)
            {
                _avatarSettings.OnSettingsChanged -= OnSettingsChanged;
                _avatarSettings.OnColorsChanged -= OnColorsChanged;
            }

            _avatarSettings = newSettings;

            Debug.Log("Subscribing to avatarSettings");
            _avatarSettings.OnSettingsChanged += OnSettingsChanged;
            _avatarSettings.OnColorsChanged += OnColorsChanged;
        }
        
        /// <summary>
        /// Color updates are dropped while no preview exists.
        /// </summary>
        private void OnColorsChanged(AvatarSettings settings)
        {
            if (_previewAvatar != null)
            {
                _previewAvatar.UpdateColors(settings);
            }
        }

        void OnSettingsChanged(AvatarSettings settings)
        {
            if (_previewAvatar != null)
            {
                _previewAvatar.SetAvatarSettings(settings);
            }
        }

        /// <summary>
        /// Clears the 2D texture or hides the VR scroller, drops the preview reference, then closes
        /// the avatar camera.
        /// </summary>
        private void HidePreviewAvatar()
        {
            if (_previewAvatar == null)
            {
                Debug.LogWarning("AvatarConfigurator: Preview Avatar does not exist / has already been destroyed.");
                return;
            }

            if (_platformState.Is2dPlatform.Value)
            {
                Destroy2dPreviewAvatar();
            }
            else
            {
                HideVrPreviewAvatar();
            }

            _avatarCameraBox.CloseAvatarCamera();
        }

        void Destroy2dPreviewAvatar()
        {
            _avatarImage.texture = null;
            _previewAvatar = null;
        }

        void HideVrPreviewAvatar()
        {
            _avatarScroller.gameObject.SetActive(false);
            _previewAvatar = null;
        }

        /// <summary>
        /// Selecting the button that is already active does nothing. Otherwise the previous button
        /// is deselected first, so only one stays selected.
        /// </summary>
        private void SetActiveMenuButton(AvatarSideMenuButton button)
        {
            if (_activeSideMenuButton != null)
            {
                if (_activeSideMenuButton == button)
                {
                    return;
                }

                DeselectActiveButton();
            }

            button.Select();
            _activeSideMenuButton = button;
        }

        private void DeselectActiveButton()
        {
            _activeSideMenuButton.Deselect();
        }
        
        private void SetAvatarMenuType(AvatarMenuType characteristic)
        {
            _configuratorState.MenuType.Set(characteristic, true);
        }

        /// <summary>
        /// Also fires when ONAvatarInputFieldSelected clears the placeholder. That sets
        /// _renamedAvatarName to "" and disables save until a name is typed.
        /// </summary>
        private void OnAvatarInputFieldChanged(string text)
        {
            _renamedAvatarName = _avatarDisplayName.text;
            SetButtonInteractableStates();
        }

        /// <summary>
        /// Clears the placeholder when the field gets focus so the user starts from an empty field.
        /// </summary>
        private void ONAvatarInputFieldSelected(string arg0)
        {
            if (_avatarDisplayName.text == PleaseEnterNameText)
            {
                _avatarDisplayName.text = "";
            }
        }

        /// <summary>
        /// Sends the name only when it is non-blank and differs from the backend name. Settings are
        /// saved either way, the intro ends if it is running, and the menu closes without awaiting.
        /// </summary>
        private void OnSaveButtonPressed()
        {
            if (!string.IsNullOrWhiteSpace(_renamedAvatarName)
                && _renamedAvatarName != _userBackendSettings.UserDisplayName.Value)
            {
                _userBackendSettings.CallbackHandler.UserSetDisplayName(_renamedAvatarName);
            }

            _avatarManager.SaveCurrentSettings();

            if (_userState.UserFlowState.Value == SynergyUserState.FlowState.Intro)
            {
                _userState.CallbackHandler.UserEndIntro();
            }
            
            CloseMenu(true);
        }


        /// <summary>
        /// Kept so a repeated close press dismisses the earlier warning before opening a new one,
        /// leaving only one on screen.
        /// </summary>
        private PelberiaPopup _closeNotAllowedPopup;
        private string _renamedAvatarName;
        private KeyboardManager _keyboardManager;

        /// <summary>
        /// With a saved name, unsaved avatar edits are reverted and the menu closes. Without one, a
        /// warning popup appears and the menu stays open.
        /// </summary>
        private void OnCloseButtonPressed()
        {
            if (HasBackendSavedName())
            {
                _avatarManager.RevertCurrentSettings();
                CloseMenu(true);
                return;
            }

            if (_closeNotAllowedPopup != null)
            {
                _closeNotAllowedPopup.ClosePopup();
            }

            const string header = "Name required";
            const string message = "Set a name and press the save button";

            _closeNotAllowedPopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(
                new RequestPopupSettings
                {
                    Header = header,
                    Message = message,
                    MessageType = PopupManager.MessageType.Warning,
                    Buttons = new List<PopupButton>
                    {
                        new PopupButton("Ok", null, Common.CVI.StylableButton.ColorTheme.cancel),
                    }
                });
        }
        
        #region Button Presses

        /// <summary>
        /// Shown in the name field and compared against it as a marker for no name. Text that
        /// exactly matches it counts as no name.
        /// </summary>
        private const string PleaseEnterNameText = "(Please enter a name)";

        private void OnFaceButtonPressed()
        {
            SetAvatarMenuType(AvatarMenuType.Face);
        }

        private void OnHairButtonPressed()
        {
            SetAvatarMenuType(AvatarMenuType.Hair);
        }

        private void OnClothesButtonPressed()
        {
            SetAvatarMenuType(AvatarMenuType.Clothes);
        }

        private void OnAccessoriesButtonPressed()
        {
            SetAvatarMenuType(AvatarMenuType.Accessories);
        }

        /// <summary>
        /// Horizontal offset of the current drag. It is shown live but added to _avatarDragAngle
        /// only when the drag ends.
        /// </summary>
        private float _dragOffset;
        /// <summary>
        /// The delta is assigned, not added up, so it is taken as the total since the drag began.
        /// Example: a resting yaw of 210 with delta.x 30 shows the avatar at 180.
        /// </summary>
        void OnAvatarDrag(Vector2 delta)
        {
            _dragOffset = delta.x;
            _avatarCameraBox.SetAvatarAngle(_avatarDragAngle - _dragOffset);
        }

        /// <summary>
        /// Folds in the offset and wraps the yaw. Example: 20 minus 50 gives -30, which
        /// Mathf.Repeat turns into 330.
        /// </summary>
        void OnAvatarDragEnd()
        {
            _avatarDragAngle -= _dragOffset;
            _dragOffset = 0;
            _avatarDragAngle = Mathf.Repeat(_avatarDragAngle, 360);
        }

        void OnAvatarDragStart()
        {
            _dragOffset = 0;
        }

        #endregion
        
        /// <summary>
        /// Gets the latest file info, then its thumbnail. It returns the bytes with no error, or
        /// null with the error of the step that failed. That error can itself be null when a step
        /// gives back nothing and no error.
        /// </summary>
        public async Task<(byte[], SynergyHttpError)> GetThumbnail(string fileInfoId)
        {
            var (fileInfo, infoError) = await GetBackendFileInfo(fileInfoId);
            if (fileInfo == null || infoError != null)
            {
                Debug.LogError($"Could not get BackendFileInfo. " + infoError?.ErrorText);
                return (null, infoError);
            }

            var (thumbnail, thumbnailError) = await GetThumbnail(fileInfo);
            if (!thumbnail.IsNullOrEmpty() && thumbnailError == null)
            {
                return (thumbnail, null);
            }

            Debug.LogError("Could not get thumbnail for avatar characteristic.");
            return (null, thumbnailError);
        }

        /// <summary>
        /// Thin wrapper over StorageManager.GetLatestInfo.
        /// </summary>
        private async Task<(BackendFileInfo, SynergyHttpError)>GetBackendFileInfo(string infoId)
        {
            return await _storageManager.GetLatestInfo(infoId);
        }

        /// <summary>
        /// Thin wrapper over StorageManager.GetThumbnailAsync for an already resolved file info.
        /// </summary>
        private async Task<(byte[], SynergyHttpError)> GetThumbnail(BackendFileInfo fileInfo)
        {
            return await _storageManager.GetThumbnailAsync(fileInfo);
        }
    }
}
